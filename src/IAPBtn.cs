using UnityEngine;
using System.Collections;
using Muneris.VirtualStore;

public class IAPBtn : MonoBehaviour {
	
	public int index;
	
	public UILabel priceLabel;	
	public UILabel gemLabel;
	
	private ProductPackage productPackage;
	
	void Awake() {
		MenuController.OnViewAdded += ev_addView;		//check labels each time gem menu is added
	}
	
	void OnDestroy() {
		MenuController.OnViewAdded -= ev_addView;
	}
	
	void ev_addView(UIViewType type) {
		if (type == UIViewType.Gem) {
			setElement();
		}
	}
	
	/// <summary>
	/// Shows the local USD price first, then replaces it with the store's package price and
	/// quantity once that package is loaded.
	/// </summary>
	private void setElement() {
		PriceSingle price = PriceController.Gem()[index];

		//still in initializing phase. we will use the original string.
		priceLabel.text = "US$" + price.usd.ToString("F");
		gemLabel.text = price.quantity.ToString();
		
		//already loaded. we will use this one.
		if (MunerisController.GetInstance().ProductPackageMap.ContainsKey(price.packageID)) {
			//the price and the quantity might be different from what is stated onto GUI. we will rewrite the label to reflect this
			
			this.productPackage = MunerisController.GetInstance().ProductPackageMap[price.packageID];
			Debug.Log(this.productPackage);
			string mPrice = this.productPackage.Price;
			// Only the first bundle's quantity is shown.
			int mQuantity = this.productPackage.ProductPackageBundles[0].Quantity.Value;
			
			gemLabel.text = mQuantity.ToString();
			priceLabel.text = mPrice;
		}
	}
	
	void OnClick() {
		StartCoroutine(AddGems());
		
		AudioController.GetInstance().PlaySE("generic");
	}
	
	void Start() {
		setElement();
		
	}
	
	IEnumerator AddGems() {

		if (!AccountController.GetInstance().DataLoaded) {
			yield break;
		}
		
		yield return StartCoroutine(AccountController.GetInstance().loadData());
		
		PriceSingle price = PriceController.Gem()[index];
		
		// Unlike the coin and energy buttons there is no Buyable check here.
		yield return StartCoroutine(PriceController.Instance.Buy(price));
		

		
		yield return StartCoroutine(AccountController.GetInstance().saveData());
		
	}
	
}
