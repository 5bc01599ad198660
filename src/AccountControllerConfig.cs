using System;
using UnityEngine;

[Serializable]
public class AccountControllerConfig {
	/// <summary>
	/// Save file names (under LocalSaveConfig.GetSavePath): local account data, RAD and RADP.
	/// </summary>
	public string fileName = "account";
	public string radFileName = "rad";
	public string radpFileName = "radp";
	public int fileSize = 1024;
	/// <summary>
	/// Seconds allowed for a server data reload.
	/// </summary>
	public float timeout = 10f;
}
