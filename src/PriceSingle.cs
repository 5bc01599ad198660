using UnityEngine;

/// <summary>
/// One price: coins, gems and hearts to pay, or a dollar price with a store package id; quantity
/// is what the price buys (coins, gems, hearts) and tag names an alternative price (PricePri.Find).
/// The fluent setters return the same instance.
/// </summary>
[System.Serializable]
public class PriceSingle {
	public int gold;
	public int gems;
	public int heart;
	public float usd;
	public string packageID;
	public int quantity;
	public string tag;

	public PriceSingle() {
	}
	public PriceSingle(int _gold, int _gems) {
		gold = _gold;
		gems = _gems;
	}
	public PriceSingle(float _usd, string _packageID) {
		usd = _usd;
		packageID = _packageID;
	}

	public PriceSingle Tag(string _tag) { tag = _tag; return this; }
	public PriceSingle Gems(int _gems) { gems = _gems; return this; }
	public PriceSingle Quantity(int _quantity) { quantity = _quantity; return this; }
	public PriceSingle Heart(int _heart) { heart = _heart; return this; }
}
