/*
 * Holds a price index and two labels; it defines no behavior.
 */
using UnityEngine;

public class AddGemsBtn : MonoBehaviour {
	
	public int index;
	
	public UILabel priceLabel;
	public UILabel gemLabel;
}
