using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Muneris;
using Muneris.VirtualStore;

/// <summary>
/// Front of the Muneris SDK: registers the game's MunerisCallback (ads and text messages), keeps the store's
/// product packages by id, and buys packages, adding a package's gems when the store answers paid.
/// </summary>
public class MunerisController : MonoBehaviour, IMunerisCallback, IProductMessageCallback {

	private static MunerisController _instance;

	private Dictionary<string, ProductPackage> productPackageMap = new Dictionary<string, ProductPackage>();

	/// <summary>
	/// The store's product packages by id, as the store lists them when asked: they may come after Awake.
	/// </summary>
	public Dictionary<string, ProductPackage> ProductPackageMap {
		get {
			foreach (ProductPackage productPackage in VirtualStore.GetProductPackages())
				productPackageMap[productPackage.PackageId] = productPackage;
			return productPackageMap;
		}
	}

	/// <summary>
	/// Promotion package id -> weight, for IAPPromotionBtn's draw. Empty unless set.
	/// </summary>
	public Dictionary<string, float> PromotionPackageChances = new Dictionary<string, float>();

	public bool IsShowingAD { get; set; }

	private MunerisCallback munerisCallback = new MunerisCallback();
	private bool purchasing = false;

	public static MunerisController GetInstance() {
		return _instance;
	}

	void Awake() {
		_instance = this;
		DontDestroyOnLoad(this);
		Muneris.Muneris.AddCallback(munerisCallback);
		Muneris.Muneris.AddCallback(this);
	}

	void OnDestroy() {
		Muneris.Muneris.RemoveCallback(munerisCallback);
		Muneris.Muneris.RemoveCallback(this);
	}

	/// <summary>
	/// Asks the store to buy the package and waits for its answer (OnProductPackagePurchase), at most
	/// timeoutSeconds, after which the timeout popup shows. The second argument is not used.
	/// </summary>
	public IEnumerator RequestPurchase(string packageID, bool option, int timeoutSeconds) {
		purchasing = true;
		VirtualStore.Purchase(packageID);

		float timer = 0f;
		while (purchasing) {
			timer += Time.deltaTime;
			if (timer >= timeoutSeconds) {
				purchasing = false;
				MenuController.GetInstance().ShowTimeoutPopup();
			}
			yield return null;
		}
	}

	#region IProductMessageCallback implementation
	/// <summary>
	/// The answer to the purchase being waited for: a paid package adds its first bundle's quantity to the
	/// gems, and the buyer saves afterwards; a failed one is shown with the store's message.
	/// </summary>
	public void OnProductPackagePurchase(ProductPackage productPackage, VirtualStoreException exception) {
		if (!purchasing)
			return;
		purchasing = false;
		if (exception == null && productPackage != null)
			AccountController.GetInstance().Data.gems += productPackage.ProductPackageBundles[0].Quantity.Value;
		else if (exception != null)
			MenuController.GetInstance().ShowPopUp(exception.Message);
	}

	public void OnProductPackageRestore(List<ProductPackage> productPackages, VirtualStoreException exception) {
	}

	public void OnPurchaseRestoreFail(VirtualStoreException e) {
	}

	public void OnProductMessageReceive(ProductMessage productMessage) {
	}
	#endregion
}
