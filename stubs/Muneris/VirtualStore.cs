// A plain stand-in for the Muneris SDK's virtual store (billing): no payment here, so every purchase answers unpaid
// through the callbacks; only a test's own call (TestPayNextPurchase) may make the next one paid.
using System.Collections.Generic;

namespace Muneris.VirtualStore
{
	public class ProductPackageBundle
	{
		public int? Quantity { get; set; }
	}

	public class ProductPackage
	{
		public string PackageId { get; set; }
		public string Price { get; set; }
		public List<ProductPackageBundle> ProductPackageBundles { get; set; }

		public ProductPackage()
		{
			ProductPackageBundles = new List<ProductPackageBundle>();
		}

		public ProductPackage(string packageId, string price, int quantity) : this()
		{
			PackageId = packageId;
			Price = price;
			ProductPackageBundles.Add(new ProductPackageBundle { Quantity = quantity });
		}
	}

	public class ProductMessage { }

	public class VirtualStoreException : MunerisException
	{
		public VirtualStoreException(string message) : base(message) { }
	}

	public interface IProductMessageCallback : IMunerisCallback
	{
		void OnProductPackagePurchase(ProductPackage productPackage, VirtualStoreException exception);
		void OnProductPackageRestore(List<ProductPackage> productPackages, VirtualStoreException exception);
		void OnPurchaseRestoreFail(VirtualStoreException e);
		void OnProductMessageReceive(ProductMessage productMessage);
	}

	public static class VirtualStore
	{
		/// <summary>The packages on sale: none unless a test or the host adds some.</summary>
		public static readonly List<ProductPackage> ProductPackages = new List<ProductPackage>();

		private static bool payNextPurchase;

		public static List<ProductPackage> GetProductPackages()
		{
			return new List<ProductPackage>(ProductPackages);
		}

		/// <summary>Asks to buy a package; the answer goes to every IProductMessageCallback.</summary>
		public static void Purchase(string packageId)
		{
			ProductPackage package = ProductPackages.Find(p => p.PackageId == packageId);
			VirtualStoreException exception = null;
			if (package == null)
				exception = new VirtualStoreException("Product package " + packageId + " not found.");
			else if (!payNextPurchase)
				exception = new VirtualStoreException("Purchase of " + packageId + " not paid: no billing service.");
			else
				payNextPurchase = false;
			foreach (IProductMessageCallback cb in global::Muneris.Muneris.Callbacks<IProductMessageCallback>())
				cb.OnProductPackagePurchase(package, exception);
		}

		/// <summary>Nothing was ever bought, so nothing is restored.</summary>
		public static void Restore()
		{
			foreach (IProductMessageCallback cb in global::Muneris.Muneris.Callbacks<IProductMessageCallback>())
				cb.OnProductPackageRestore(new List<ProductPackage>(), null);
		}

		/// <summary>For tests only: the next purchase of a known package answers paid.</summary>
		public static void TestPayNextPurchase()
		{
			payNextPurchase = true;
		}

		internal static void Reset()
		{
			ProductPackages.Clear();
			payNextPurchase = false;
		}
	}
}
