/*
 * A button that shows the heart price and quantity at Start. A click stops unless account data is
 * loaded, reloads it, checks that the price is buyable, buys it, then saves.
 */
using UnityEngine;
using System.Collections;

public class AddEnergyBtn : MonoBehaviour {
	
	public UILabel priceLabel;
	public UILabel energyLabel;
	
	void OnClick() {
		StartCoroutine(ExchangeEnergy());
		
		AudioController.GetInstance().PlaySE("generic");
	}
	
	void Start() {
		PriceSingle price = PriceController.Heart();
		priceLabel.text = price.gems.ToString();
		energyLabel.text = price.quantity.ToString();
	}
	
	IEnumerator ExchangeEnergy() {

		if (!AccountController.GetInstance().DataLoaded) {
			yield break;
		}
		
		yield return StartCoroutine(AccountController.GetInstance().loadData());
		
		PriceSingle price = PriceController.Heart();
		
		if (!PriceController.Instance.Buyable(price, true))
			yield break;
		
		yield return StartCoroutine(PriceController.Instance.Buy(price));

		
		// Here the quantity is handed to saveData, not added to account data in this method as the
		// coin buttons do with gold.
		yield return StartCoroutine(AccountController.GetInstance().saveData(price.quantity));
		
	}
	
}
