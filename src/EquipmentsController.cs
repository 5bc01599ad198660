/*
 * Manages equipment. At Awake it loads per-ID description values from an XML text asset, and it
 * handles menu buttons that buy an upgrade, equip an item or unequip it. Upgrades and equip
 * changes share one coroutine pattern: require loaded account data, reload it, change it, save it.
 * setEquActiveItem runs at Start, after level ups and equip changes, and on character selection.
 * It replaces the "e_" entries in the game's activated items with the equipped ID, plus a pairing
 * ID when equipment and character match, and then raises OnEquSelected or OnEquUnselected.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pairs an equipment ID with its description value, held as text.
/// </summary>
[System.Serializable]
public class EquipmentInfo
{
	public string ID;
	public string descVal;

	public EquipmentInfo(string _ID, string _descVal)
	{
		ID = _ID;
		descVal = _descVal;
	}

	public EquipmentInfo()
	{
		
	}
}

[System.Serializable]
public class EquipmentsControllerConfig
{
	/// <summary>
	/// Path passed to Resources.Load by loadData, and also the target path that saveData serializes
	/// to.
	/// </summary>
	public string infoFile = "settings.unity3d/equ_info";
}


public class EquipmentsController : MonoBehaviour 
{
	/// <summary>
	/// OnEquLvlUp carries the equipment number and its new level; OnDestroy clears only this event.
	/// </summary>
	public static Action<int, int> OnEquLvlUp;
	public static Action<string> OnEquSelected;
	public static Action OnEquUnselected;

	static EquipmentsController _instance = null;
	public EquipmentsControllerConfig _config;
	Dictionary<string, EquipmentInfo> _equInfos = new Dictionary<string, EquipmentInfo>();

	public static EquipmentsController GetInstance()
	{
		return _instance;
	}

	/// <summary>
	/// For lv_equ and select_equ the parameter is an equipment number; selecting resolves it to the
	/// owned ID before equipping.
	/// </summary>
	void ev_onMenuBtn(MenuBtnType type, object param)
	{
		if (type == MenuBtnType.lv_equ) {
			StartCoroutine (tryPurchaseLvlUpEqu ((int)param));
		} else if (type == MenuBtnType.select_equ) {
			StartCoroutine (setCurrentEqu (AccountController.GetInstance ().getOwnedEquFromNum ((int)param)));
		} else if (type == MenuBtnType.unselect_equ) {
			StartCoroutine (unsetEqu ());
		}
	}
	void ev_onCharSelected(string obj)
	{
		setEquActiveItem ();
	}

	/// <summary>
	/// loadData runs before the menu handlers are subscribed, and
	/// AchievementController.GetInstance() must already return an instance here.
	/// </summary>
	void Awake()
	{
		// Singleton
		_instance = this;
		// load data from files
		loadData ();
		MenuBtn.OnMenuBtn += ev_onMenuBtn;
		CharactersController.OnCharSelected += ev_onCharSelected;

		AchievementController.GetInstance ().storeEquipmentData ();
	}
	void OnDestroy()
	{
		// clean things up when the controller is destroyed.
		OnEquLvlUp = null;
		MenuBtn.OnMenuBtn -= ev_onMenuBtn;
		CharactersController.OnCharSelected -= ev_onCharSelected;
	}

	public string getEquDesc(string id, bool highlight = false, string highlightPrm = null)
	{
		return Strings.EquDesc (id, highlight, highlightPrm);
	}

	[ContextMenu ("Load Data and Display")]
	void loadData()
	{
		// _equInfos is cleared first so that running this again from the context menu replaces the
		// entries. Dictionary.Add throws on a repeated ID, so the asset must list each ID once.
		string filedata = (Resources.Load (_config.infoFile, typeof(TextAsset)) as TextAsset).text;
		List<EquipmentInfo> temp = ESXMLSerializer.Deserialize2<List<EquipmentInfo>>(filedata);
		_equInfos.Clear ();
		for (int i = 0; i < temp.Count; ++i) {
			_equInfos.Add (temp[i].ID, temp[i]);
		}
	}

	[ContextMenu ("Save Data")]
	void saveData()
	{
		// Builds the table as IDs e_GG_NN, with NN running from level 1 to EquMaxLvl in two
		// digits. Values are linear in the level; for example, e_01_03 gives 15 and e_11_01 gives
		// 10. Groups 02 and 03 are written out as ten fixed entries, and groups 04 and 05 use
		// fixed-point "F" text.
		List<EquipmentInfo> temp = new List<EquipmentInfo> ();

		for (int i = 1; i <= Values.EquMaxLvl (); ++i) {
			temp.Add (new EquipmentInfo ("e_01_" + (i).ToString ("00"), (5.0f * i).ToString()));
		}

		temp.Add (new EquipmentInfo ("e_02_01", (3).ToString()));
		temp.Add (new EquipmentInfo ("e_02_02", (5).ToString()));
		temp.Add (new EquipmentInfo ("e_02_03", (7).ToString()));
		temp.Add (new EquipmentInfo ("e_02_04", (9).ToString()));
		temp.Add (new EquipmentInfo ("e_02_05", (11).ToString()));
		temp.Add (new EquipmentInfo ("e_02_06", (13).ToString()));
		temp.Add (new EquipmentInfo ("e_02_07", (16).ToString()));
		temp.Add (new EquipmentInfo ("e_02_08", (19).ToString()));
		temp.Add (new EquipmentInfo ("e_02_09", (22).ToString()));
		temp.Add (new EquipmentInfo ("e_02_10", (25).ToString()));

		temp.Add (new EquipmentInfo ("e_03_01", (200).ToString()));
		temp.Add (new EquipmentInfo ("e_03_02", (230).ToString()));
		temp.Add (new EquipmentInfo ("e_03_03", (260).ToString()));
		temp.Add (new EquipmentInfo ("e_03_04", (290).ToString()));
		temp.Add (new EquipmentInfo ("e_03_05", (320).ToString()));
		temp.Add (new EquipmentInfo ("e_03_06", (350).ToString()));
		temp.Add (new EquipmentInfo ("e_03_07", (380).ToString()));
		temp.Add (new EquipmentInfo ("e_03_08", (410).ToString()));
		temp.Add (new EquipmentInfo ("e_03_09", (440).ToString()));
		temp.Add (new EquipmentInfo ("e_03_10", (480).ToString()));

		for (int i = 1; i <= Values.EquMaxLvl (); ++i) {
			temp.Add (new EquipmentInfo ("e_04_" + (i).ToString ("00"), (0.5f * i).ToString("F")));
		}

		for (int i = 1; i <= Values.EquMaxLvl (); ++i) {
			temp.Add (new EquipmentInfo ("e_05_" + (i).ToString ("00"), (1f * i).ToString("F")));
		}

		for (int i = 1; i <= Values.EquMaxLvl (); ++i) {
			temp.Add (new EquipmentInfo ("e_06_" + (i).ToString ("00"), (0.5f * i).ToString()));
		}

		for (int i = 1; i <= Values.EquMaxLvl (); ++i) {
			temp.Add (new EquipmentInfo ("e_07_" + (i).ToString ("00"), (1 * i).ToString()));
		}

		for (int i = 1; i <= Values.EquMaxLvl (); ++i) {
			temp.Add (new EquipmentInfo ("e_08_" + (i).ToString ("00"), (1 * i).ToString()));
		}

		for (int i = 1; i <= Values.EquMaxLvl (); ++i) {
			temp.Add (new EquipmentInfo ("e_09_" + (i).ToString ("00"), (3 * i).ToString()));
		}

		for (int i = 1; i <= Values.EquMaxLvl (); ++i) {
			temp.Add (new EquipmentInfo ("e_10_" + (i).ToString ("00"), (1 * i).ToString()));
		}

		for (int i = 1; i <= Values.EquMaxLvl (); ++i) {
			temp.Add (new EquipmentInfo ("e_11_" + (i).ToString ("00"), (9 + i).ToString()));
		}
		
		ESXMLSerializer.Serialize<List<EquipmentInfo>>(_config.infoFile, temp);
	}

	/// <summary>
	/// Prices the next level, lvl+1, for the owned equipment, stops if that price is not buyable,
	/// and otherwise buys, levels up and saves.
	/// </summary>
	IEnumerator tryPurchaseLvlUpEqu(int num)
	{
		if (AccountController.GetInstance ().DataLoaded == false) {
			yield break;
		}
		
		yield return StartCoroutine (AccountController.GetInstance ().loadData ());

		int lvl = Values.EquLvl (AccountController.GetInstance ().getOwnedEquFromNum (num));
		PriceSingle price = PriceController.EquUpgrade (num, lvl + 1); 
		if (!PriceController.Instance.Buyable (price, true)) {
			yield break;
		}
		yield return StartCoroutine (PriceController.Instance.Buy (price));
		
		lvlUpEqu (num);
		
		yield return StartCoroutine (AccountController.GetInstance ().saveData ());
	}

	/// <summary>
	/// Reads the current level from the owned ID, stores lvl+1 and refreshes the active items
	/// before raising OnEquLvlUp. Saving is left to the caller.
	/// </summary>
	public void lvlUpEqu(int num)
	{
		int lvl = Values.EquLvl (AccountController.GetInstance ().getOwnedEquFromNum (num));
		AccountController.GetInstance ().setEquLvl (num, lvl + 1);
		setEquActiveItem ();
		if (OnEquLvlUp != null) {
			OnEquLvlUp (num, lvl + 1);
		}
	}

	public void unlockEqu(int num)
	{
		AccountController.GetInstance ().setOwnedId ("e", num, 1);
	}

	public bool isEquMaxLvl(string id)
	{
		return Values.EquLvl (id) >= Values.EquMaxLvl ();
	}

	// Use this for initialization
	void Start () {
		setEquActiveItem ();
	}

	IEnumerator setCurrentEqu(string id)
	{
		if (AccountController.GetInstance ().DataLoaded == false) {
			yield break;
		}
		
		yield return StartCoroutine (AccountController.GetInstance ().loadData ());
		// The equipped ID goes into the account data and its number into the public data before
		// saving, and the active items are refreshed only after the save completes.
		AccountController.GetInstance ().Data.equID = id;
		AccountController.GetInstance ().PublicData.setEquNum (Values.EquNum(id));
		
		yield return StartCoroutine (AccountController.GetInstance ().saveData ());
		setEquActiveItem ();
	}

	IEnumerator unsetEqu()
	{
		if (AccountController.GetInstance ().DataLoaded == false) {
			yield break;
		}
		
		yield return StartCoroutine (AccountController.GetInstance ().loadData ());
		// Unequipping clears both records: the ID becomes empty and the public number becomes 0.
		AccountController.GetInstance ().Data.equID = string.Empty;
		AccountController.GetInstance ().PublicData.setEquNum (0);

		yield return StartCoroutine (AccountController.GetInstance ().saveData ());
		setEquActiveItem ();
	}

	void setEquActiveItem()
	{
		// remove all previous active items
		GameController.GetInstance ().getActivatedItems ().RemoveAll ((_id)=> {
			return _id.StartsWith("e_");
		});
		// set current equipped item as active
		string id = AccountController.GetInstance ().Data.equID;
		// An empty or null equipped ID means nothing is equipped; only OnEquUnselected is raised
		// and no IDs are added.
		if (string.IsNullOrEmpty (id)) {
			if (OnEquUnselected != null) {
				OnEquUnselected ();
			}
			return;
		}
		GameController.GetInstance ().getActivatedItems ().Add (id);
		{
			// check equipment and character matching
			int equNum = Values.EquNum (id);
			int charNum = Values.CharNum (AccountController.GetInstance ().Data.charID);
			// The pair ID is added next to the equipment ID only when getPairingId finds a match
			// for the current character.
			string pairID = getPairingId (equNum, charNum);
			if (pairID != null) {
				GameController.GetInstance ().getActivatedItems ().Add (pairID);
			}
		}

		if (OnEquSelected != null) {
			OnEquSelected (id);
		}
	}

	// if the equipment list and character grade moves, should change this too.
	public string getPairingId(int equNum, int charNum)
	{
		string pairID = null;
		switch (equNum) {
		case 1:
			if ("C" == Values.CharGradeFromNum (charNum)) {
				pairID = Values.EquPairID(equNum);
			}
			break;
		case 2:
			if ("B" == Values.CharGradeFromNum (charNum)) {
				pairID = Values.EquPairID(equNum);
			}
			break;
		case 3:
			if (4 == charNum) {
				pairID = Values.EquPairID(equNum);
			}
			break;
		case 4:
			if (5 == charNum) {
				pairID = Values.EquPairID(equNum);
			}
			break;
		case 5:
			if (6 == charNum) {
				pairID = Values.EquPairID(equNum);
			}
			break;
		case 7:
			if (7 == charNum) {
				pairID = Values.EquPairID(equNum);
			}
			break;
		}
		return pairID;
	}
}
