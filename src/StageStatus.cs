using UnityEngine;

/// <summary>
/// Stage status.
/// Descriptopn
/// -----------------
/// Stage's status; whether or not it's cleared/unlocked etc.
/// </summary>
public class StageStatus {
	/// <summary>
	/// Whether or not stage is unlocked. Unlocked stages can be played at.
	/// </summary>
  public bool unlocked;
	/// <summary>
	/// Whether or not stage is cleared. Cleared stages can be played again.
	/// </summary>
  public bool cleared;
}
