using UnityEngine;
using System.IO;

/// <summary>
/// Where local saves go and the password that RAD appends to every value it hashes. AccountController
/// sets the password to the Muneris install id in its Awake, before any data is loaded.
/// </summary>
public static class LocalSaveConfig {

	private static string _encryptionPW;

	/// <summary>
	/// Settings passed to every Easy Save call on the save files.
	/// </summary>
	public static ES2Settings ES2Config = new ES2Settings();

	public static void SetEncryptionPW(string pw) {
		_encryptionPW = pw;
	}

	public static string GetEncryptionPW() {
		return _encryptionPW;
	}

	/// <summary>
	/// The save file of this name in the persistent folder.
	/// </summary>
	public static string GetSavePath(string fileName) {
		return Path.Combine(Application.persistentDataPath, fileName);
	}
}
