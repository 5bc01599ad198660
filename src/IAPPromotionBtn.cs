/*
 * A promotion button for one in-app package chosen by a weighted random draw. The static drawId
 * picks packageID from the promotion weights and reports whether the product map holds it. Each
 * instance fills its labels from that package at Start and each time the promotion view is added,
 * and closes the view if the package is absent. A click starts the purchase and reports an event
 * carrying the package ID.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Muneris.VirtualStore;
using System;

public class IAPPromotionBtn : MonoBehaviour {

	/// <summary>
	/// Shared across every instance and written by drawId.
	/// </summary>
	public static string packageID;
	
	public UILabel priceLabel;	
	public UILabel gemLabel;
	
	/// <summary>
	/// Scratch lists refilled on each draw; ids[i] pairs with chances[i].
	/// </summary>
	private static List<string> ids = new List<string>();
	private static List<float> chances = new List<float>();
	
	void Awake() {
		MenuController.OnViewAdded += ev_addView;		//check labels each time gem menu is added
	}
	
	void OnDestroy() {
		MenuController.OnViewAdded -= ev_addView;
	}
	
	void ev_addView(UIViewType type) {
		if (type == UIViewType.Gem_promote) {
			setElement();
		}
	}
	
	public static bool drawId() {
		packageID = string.Empty;
		ids.Clear();
		chances.Clear();
		
		foreach (var i in MunerisController.GetInstance().PromotionPackageChances) {
			ids.Add(i.Key); 
			chances.Add(i.Value);
		}
		
		float sum = 0f;
		for (int i = 0; i < chances.Count; i ++) sum += chances[i];
		
		// Example: with chances 1 and 3 the sum is 4, and a dice of 2.5 passes the running total 1
		// but falls under 4, so the second ID is chosen. If no entry is picked, as with an empty
		// table, packageID stays empty.
		float dice = UnityEngine.Random.Range(0f, sum);
		float sum_temp = 0f;
		for (int i = 0; i < chances.Count; i ++) {
			sum_temp += chances[i];
			if (dice < sum_temp) {
				packageID = ids[i];
				break;
			}
		}
		
		
		return MunerisController.GetInstance().ProductPackageMap.ContainsKey(packageID);
	}
	
	private void setElement() {
		if (MunerisController.GetInstance().ProductPackageMap.ContainsKey(packageID)) {
			//the price and the quantity might be different from what is stated onto GUI. we will rewrite the label to reflect this
			
			ProductPackage productPackage = MunerisController.GetInstance().ProductPackageMap[packageID];
			Debug.Log(productPackage);
			string mPrice = productPackage.Price;
			int mQuantity = productPackage.ProductPackageBundles[0].Quantity.Value;
			
			gemLabel.text = mQuantity.ToString();
			priceLabel.text = mPrice;
		} else {
			// With no matching package the promotion view is closed instead of filled.
			MenuController.GetInstance().RemoveView(UIViewType.Gem_promote, false);
		}
	}
	
	void OnClick() {
		StartCoroutine(StartIAP());
		
		AudioController.GetInstance().PlaySE("generic");
		Hashtable param = new Hashtable();
		param.Add("packageID", packageID);
		
		Muneris.AppEvent.AppEvents.Report("IAP Promotion clicked", param);
	}
	
	void Start() {
		setElement();
		
	}
	
	IEnumerator StartIAP() {

		if (!AccountController.GetInstance().DataLoaded) {
			yield break;
		}
		
		yield return StartCoroutine(AccountController.GetInstance().loadData());
		
		// The purchase goes by package ID, and the save runs only after it finishes.
		yield return StartCoroutine(PriceController.Instance.IAP(packageID));
		

		
		yield return StartCoroutine(AccountController.GetInstance().saveData());
		
	}
	
	
}
