/*
 * A serializable pair of strings: a name and a value.
 */
using UnityEngine;

[System.Serializable]
public class UIPropertyWatch {
	public	string	name;
	public	string	value;
}
