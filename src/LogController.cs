using UnityEngine;

/// <summary>
/// The game's log: debug console and SDK messages.
/// </summary>
public static class LogController {

	public static void Log(string message) {
		Debug.Log(message);
	}
}
