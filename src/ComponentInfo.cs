using UnityEngine;

/// <summary>
/// Data for one upgradeable part on the part selection menu. Fields left unset by the shorter
/// constructors stay null.
/// </summary>
[System.Serializable]
public class ComponentInfo {

	public string ID;
	public string name;
	public string desc;
	public string descVal; //The description formatted to be placed into the desc text on the component select menu when the component is selected by the user
	/// <summary>
	/// ID of the part that unlocks this one, when one is given.
	/// </summary>
	public string unlockFromID;
	public string grade;

	public ComponentInfo(string _ID, string _name, string _desc, string _descVal, string _unlockFromID, string _grade) {
		ID = _ID;
		name = _name;
		desc = _desc;
		descVal = _descVal;
		unlockFromID = _unlockFromID;
		grade = _grade;
	}

	public ComponentInfo(string _ID, string _descVal) {
		ID = _ID;
		descVal = _descVal;
	}

	public ComponentInfo(string _ID, string _descVal, string _unlockFromID) {
		ID = _ID;
		descVal = _descVal;
		unlockFromID = _unlockFromID;
	}

	public ComponentInfo() {}

}
