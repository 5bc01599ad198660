using UnityEngine;

/// <summary>
/// Data-side description of a stage modifier. Construct creates the runtime object that applies it.
/// </summary>
public abstract class StageModifier {
	public string ID = string.Empty;
	public abstract GameObject Construct();
}
