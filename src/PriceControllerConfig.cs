using UnityEngine;

[System.Serializable]
public class PriceControllerConfig {
	/// <summary>
	/// Resources path of the price table, read by Load and written by Save.
	/// </summary>
	public string infoFile = "settings.unity3d/price_info";
}
