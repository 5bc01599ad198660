/*
 * A button that trades gems for gold at the price picked by index. Start writes that price's gem
 * cost and gold amount to the labels. A click reloads account data, checks and pays the price,
 * adds the gold and saves.
 */
using UnityEngine;
using System.Collections;

public class ExchangeCoinsBtn : MonoBehaviour {
	
	public int index;							//index no. of price as defined in PriceController
	
	public UILabel priceLabel;	
	public UILabel goldLabel;
	
	void OnClick() {
		StartCoroutine(ExchangeCoins());
		
		AudioController.GetInstance().PlaySE("generic");
	}
	
	void Start() {
		PriceSingle price = PriceController.Gold()[index];
		priceLabel.text = price.gems.ToString();
		goldLabel.text = price.quantity.ToString();
	}
	
	IEnumerator ExchangeCoins() {

		if (!AccountController.GetInstance().DataLoaded) {
			yield break;
		}
		
		yield return StartCoroutine(AccountController.GetInstance().loadData());
		
		// The price is looked up again after the reload, not reused from Start.
		PriceSingle price = PriceController.Gold()[index];
		
		if (!PriceController.Instance.Buyable(price, true))
			yield break;
		
		yield return StartCoroutine(PriceController.Instance.Buy(price));
		
		// Gold is added only after Buy has finished, so a purchase stopped by Buyable adds
		// nothing.
		AccountController.GetInstance().Data.gold += price.quantity;
		
		yield return StartCoroutine(AccountController.GetInstance().saveData());
		
	}
	
}
