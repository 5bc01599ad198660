using UnityEngine;

/// <summary>
/// The prices of one item id: index 0 is the primary price, 1.. the secondary ones in order.
/// </summary>
[System.Serializable]
public class PricePri {
	public string ID;
	public PriceSingle primary = new PriceSingle();
	public PriceSingle[] secondary = new PriceSingle[0];

	public PricePri() {
	}
	public PricePri(string _ID) {
		ID = _ID;
	}
	public PricePri(string _ID, int gold, int heart) {
		ID = _ID;
		primary = new PriceSingle(gold, 0).Heart(heart);
	}
	public PricePri(string _ID, int gold, int heart, PriceSingle[] _secondary) : this(_ID, gold, heart) {
		secondary = _secondary;
	}

	public PricePri PriPrice(PriceSingle price) { primary = price; return this; }
	public PricePri SecPrice(PriceSingle[] prices) { secondary = prices; return this; }

	public PriceSingle this[int i] {
		get { return i == 0 ? primary : secondary[i - 1]; }
	}

	public int Size {
		get { return 1 + secondary.Length; }
	}

	/// <summary>
	/// The first price carrying tag, primary first; null when none does.
	/// </summary>
	public PriceSingle Find(string tag) {
		for (int i = 0; i < Size; i++) {
			if (this[i].tag == tag) return this[i];
		}
		return null;
	}
}
