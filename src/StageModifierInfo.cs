/*
 * Serializable record of a modifier's ID, name and string parameters, with a params constructor.
 */
using UnityEngine;

[System.Serializable]
public class StageModifierInfo {
	public string ID;
	public string name;
	public string[] prms;

	public StageModifierInfo() {
	}
	public StageModifierInfo(string _ID, string _name, params string[] _prms) {
		ID = _ID;
		name = _name;
		prms = _prms;
	}
}
