/*
 * Loads component definitions from an XML text resource at startup and indexes them by ID and by
 * the prerequisite ID that unlocks each entry. Menu button events start one of two coroutines:
 * buying a level-up, which checks gold against a grade-based price, deducts it, raises the level
 * and may grant a new component; or choosing the current component. Both coroutines reload account
 * data before changing it and save afterwards. After a level-up or selection, the current
 * component's ID replaces any "c_" entry in the game's activated items, and listeners are told
 * through static events. A static instance set in Awake gives other scripts access.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ComponentsController : MonoBehaviour
{
	/// <summary>
	/// Raised with the component number and the level it has just reached; for example, (3, 5) when
	/// component 3 goes from level 4 to level 5.
	/// </summary>
	public static System.Action<int,int> OnCompLvlUp;

	public static System.Action<string> OnCompUnlock;

	/// <summary>
	/// Raised by setCompActiveItem with the current component ID, and only when that ID is
	/// non-empty.
	/// </summary>
	public static System.Action<string> OnCompSelected;

	/// <summary>
	/// Holds the deserialized definitions in file order. It is also the buffer that saveData fills
	/// and writes back.
	/// </summary>
	private List<ComponentInfo> _compInfosList = new List<ComponentInfo>();

	/// <summary>
	/// Lookup by ID, built from the list. loadData fills it with Add, so a repeated ID in the data
	/// throws.
	/// </summary>
	private Dictionary<string, ComponentInfo> _compInfos = new Dictionary<string, ComponentInfo>();

	/// <summary>
	/// Reverse map from a prerequisite ID to every ID that names it in unlockFromID. With the table
	/// saveData writes, "c_01_08" maps to a list holding "c_12_01".
	/// </summary>
	private Dictionary<string, List<string>> _unlockInfos = new Dictionary<string, List<string>>();

	/// <summary>
	/// Set in Awake. GetInstance returns null until a controller has awoken, and if several exist
	/// it points to the last one to awake.
	/// </summary>
	private static ComponentsController _instance;

	public ComponentsControllerConfig _config;

	public static ComponentsController GetInstance()
	{
		return _instance;
	}

	/// <summary>
	/// param must be a boxed int for both button types. Any other type makes the unboxing cast
	/// throw.
	/// </summary>
	void ev_onMenuBtn(MenuBtnType type,object param)
	{
		// For lv_comp the number goes straight to the purchase coroutine. For select_comp,
		// AccountController first turns it into the owned component's ID. Any other button type is
		// ignored.
		if(type==MenuBtnType.lv_comp) StartCoroutine(tryPurchaseLvlUpComp((int)param));
		else if(type==MenuBtnType.select_comp) StartCoroutine(setCurrentComp(AccountController.GetInstance().getOwnedCompFromNum((int)param)));
	}

	// Use this for initialization
	void Awake()
	{
		// The instance is set and the definitions are loaded in Awake, so other scripts' Start
		// methods can already use GetInstance and getCompDesc. The subscription here is paired
		// with the removal in OnDestroy.
		_instance = this;
		loadData();
		MenuBtn.OnMenuBtn += ev_onMenuBtn;
	}
	
	// Use this for initialization
	void Start()
	{
		// Reads both GameController's activated items and AccountController's Data, so those
		// instances and the account data must exist by now.
		setCompActiveItem();
	}

	void OnDestroy()
	{
		// The delegate is static and outlives this object. Assigning null removes every
		// subscriber, not just handlers added by this object.
		OnCompLvlUp = null;
		// OnMenuBtn is reached through the type, so it is static. Without this removal, a later
		// button press would still call this handler on the destroyed controller.
		MenuBtn.OnMenuBtn -= ev_onMenuBtn;
	}

	/// <summary>
	/// Looks up the definition by ID, so an ID absent from the loaded data throws
	/// KeyNotFoundException. The definition's descVal and the highlight options are passed to
	/// Strings.CompDesc, whose string is returned.
	/// </summary>
	public string getCompDesc(string id,bool highlight=false,string highlightPrm=null)
	{
		return Strings.CompDesc(id,_compInfos[id].descVal,highlight,highlightPrm);
	}

	/// <summary>
	/// Also offered in the Inspector context menu for reloading in the editor. Both indexes are
	/// cleared first so a second run rebuilds them instead of failing on duplicate keys.
	/// </summary>
	[ContextMenu("Load Data and Display")]
	void loadData()
	{
		// The resource is loaded as a TextAsset and its text deserialized as a list. If the
		// resource is missing, Load returns null and reading text throws.
		_compInfosList = ESXMLSerializer.Deserialize2< List<ComponentInfo> >(((TextAsset)Resources.Load("settings.unity3d/comp_info",typeof(TextAsset))).text);
		
		_compInfos.Clear();
		_unlockInfos.Clear();

		for (int i=0; i<_compInfosList.Count; i++) {
			_compInfos.Add(_compInfosList[i].ID,_compInfosList[i]);
			// A null unlockFromID means the entry has no prerequisite, and it is left out of the
			// reverse map.
			if (_compInfosList[i].unlockFromID != null) {
				// The list is created the first time a prerequisite is seen, so several IDs can
				// share one prerequisite.
				if (!_unlockInfos.ContainsKey(_compInfosList[i].unlockFromID)) _unlockInfos.Add(_compInfosList[i].unlockFromID,new List<string>());
				_unlockInfos[_compInfosList[i].unlockFromID].Add(_compInfosList[i].ID);
			}
		}
	}

	/// <summary>
	/// Context menu action that replaces the in-memory list with a hard-coded table and serializes
	/// it to the same path loadData reads. It does not rebuild the two indexes, so run Load Data
	/// afterwards to use the new table.
	/// </summary>
	[ContextMenu("Save Data")]
	void saveData()
	{
		// Clearing first means the written table holds exactly the entries below: 22 series, c_01
		// to c_22, of 8 entries each, 176 in all.
		_compInfosList.Clear();
		
		// The second argument is a numeric string that rises by a fixed step within each series,
		// for example 3, 5, 7 … 17 for c_02 and 10, 15 … 45 for c_06.
		_compInfosList.Add(new ComponentInfo("c_01_01","3"));
		_compInfosList.Add(new ComponentInfo("c_01_02","4"));
		_compInfosList.Add(new ComponentInfo("c_01_03","5"));
		_compInfosList.Add(new ComponentInfo("c_01_04","6"));
		_compInfosList.Add(new ComponentInfo("c_01_05","7"));
		_compInfosList.Add(new ComponentInfo("c_01_06","8"));
		_compInfosList.Add(new ComponentInfo("c_01_07","9"));
		_compInfosList.Add(new ComponentInfo("c_01_08","10"));

		_compInfosList.Add(new ComponentInfo("c_02_01","3"));
		_compInfosList.Add(new ComponentInfo("c_02_02","5"));
		_compInfosList.Add(new ComponentInfo("c_02_03","7"));
		_compInfosList.Add(new ComponentInfo("c_02_04","9"));
		_compInfosList.Add(new ComponentInfo("c_02_05","11"));
		_compInfosList.Add(new ComponentInfo("c_02_06","13"));
		_compInfosList.Add(new ComponentInfo("c_02_07","15"));
		_compInfosList.Add(new ComponentInfo("c_02_08","17"));

		_compInfosList.Add(new ComponentInfo("c_03_01","3"));
		_compInfosList.Add(new ComponentInfo("c_03_02","5"));
		_compInfosList.Add(new ComponentInfo("c_03_03","7"));
		_compInfosList.Add(new ComponentInfo("c_03_04","9"));
		_compInfosList.Add(new ComponentInfo("c_03_05","11"));
		_compInfosList.Add(new ComponentInfo("c_03_06","13"));
		_compInfosList.Add(new ComponentInfo("c_03_07","15"));
		_compInfosList.Add(new ComponentInfo("c_03_08","17"));

		_compInfosList.Add(new ComponentInfo("c_04_01","5"));
		_compInfosList.Add(new ComponentInfo("c_04_02","7"));
		_compInfosList.Add(new ComponentInfo("c_04_03","9"));
		_compInfosList.Add(new ComponentInfo("c_04_04","11"));
		_compInfosList.Add(new ComponentInfo("c_04_05","13"));
		_compInfosList.Add(new ComponentInfo("c_04_06","15"));
		_compInfosList.Add(new ComponentInfo("c_04_07","17"));
		_compInfosList.Add(new ComponentInfo("c_04_08","19"));

		_compInfosList.Add(new ComponentInfo("c_05_01","5"));
		_compInfosList.Add(new ComponentInfo("c_05_02","7"));
		_compInfosList.Add(new ComponentInfo("c_05_03","9"));
		_compInfosList.Add(new ComponentInfo("c_05_04","11"));
		_compInfosList.Add(new ComponentInfo("c_05_05","13"));
		_compInfosList.Add(new ComponentInfo("c_05_06","15"));
		_compInfosList.Add(new ComponentInfo("c_05_07","17"));
		_compInfosList.Add(new ComponentInfo("c_05_08","19"));

		_compInfosList.Add(new ComponentInfo("c_06_01","10"));
		_compInfosList.Add(new ComponentInfo("c_06_02","15"));
		_compInfosList.Add(new ComponentInfo("c_06_03","20"));
		_compInfosList.Add(new ComponentInfo("c_06_04","25"));
		_compInfosList.Add(new ComponentInfo("c_06_05","30"));
		_compInfosList.Add(new ComponentInfo("c_06_06","35"));
		_compInfosList.Add(new ComponentInfo("c_06_07","40"));
		_compInfosList.Add(new ComponentInfo("c_06_08","45"));

		_compInfosList.Add(new ComponentInfo("c_07_01","5"));
		_compInfosList.Add(new ComponentInfo("c_07_02","7"));
		_compInfosList.Add(new ComponentInfo("c_07_03","9"));
		_compInfosList.Add(new ComponentInfo("c_07_04","11"));
		_compInfosList.Add(new ComponentInfo("c_07_05","13"));
		_compInfosList.Add(new ComponentInfo("c_07_06","15"));
		_compInfosList.Add(new ComponentInfo("c_07_07","17"));
		_compInfosList.Add(new ComponentInfo("c_07_08","19"));

		_compInfosList.Add(new ComponentInfo("c_08_01","5"));
		_compInfosList.Add(new ComponentInfo("c_08_02","7"));
		_compInfosList.Add(new ComponentInfo("c_08_03","9"));
		_compInfosList.Add(new ComponentInfo("c_08_04","11"));
		_compInfosList.Add(new ComponentInfo("c_08_05","13"));
		_compInfosList.Add(new ComponentInfo("c_08_06","15"));
		_compInfosList.Add(new ComponentInfo("c_08_07","17"));
		_compInfosList.Add(new ComponentInfo("c_08_08","19"));

		_compInfosList.Add(new ComponentInfo("c_09_01","5"));
		_compInfosList.Add(new ComponentInfo("c_09_02","7"));
		_compInfosList.Add(new ComponentInfo("c_09_03","9"));
		_compInfosList.Add(new ComponentInfo("c_09_04","11"));
		_compInfosList.Add(new ComponentInfo("c_09_05","13"));
		_compInfosList.Add(new ComponentInfo("c_09_06","15"));
		_compInfosList.Add(new ComponentInfo("c_09_07","17"));
		_compInfosList.Add(new ComponentInfo("c_09_08","19"));

		_compInfosList.Add(new ComponentInfo("c_10_01","5"));
		_compInfosList.Add(new ComponentInfo("c_10_02","7"));
		_compInfosList.Add(new ComponentInfo("c_10_03","9"));
		_compInfosList.Add(new ComponentInfo("c_10_04","11"));
		_compInfosList.Add(new ComponentInfo("c_10_05","13"));
		_compInfosList.Add(new ComponentInfo("c_10_06","15"));
		_compInfosList.Add(new ComponentInfo("c_10_07","17"));
		_compInfosList.Add(new ComponentInfo("c_10_08","19"));

		_compInfosList.Add(new ComponentInfo("c_11_01","20"));
		_compInfosList.Add(new ComponentInfo("c_11_02","25"));
		_compInfosList.Add(new ComponentInfo("c_11_03","30"));
		_compInfosList.Add(new ComponentInfo("c_11_04","35"));
		_compInfosList.Add(new ComponentInfo("c_11_05","40"));
		_compInfosList.Add(new ComponentInfo("c_11_06","45"));
		_compInfosList.Add(new ComponentInfo("c_11_07","50"));
		_compInfosList.Add(new ComponentInfo("c_11_08","55"));

		// In series 12 to 22, the first entry takes a third argument naming the eighth entry of
		// series 01 to 11 in order. This matches the numbers lvlUpComp unlocks when components 1
		// to 11 reach level 8.
		_compInfosList.Add(new ComponentInfo("c_12_01","3","c_01_08"));
		_compInfosList.Add(new ComponentInfo("c_12_02","6"));
		_compInfosList.Add(new ComponentInfo("c_12_03","9"));
		_compInfosList.Add(new ComponentInfo("c_12_04","12"));
		_compInfosList.Add(new ComponentInfo("c_12_05","15"));
		_compInfosList.Add(new ComponentInfo("c_12_06","18"));
		_compInfosList.Add(new ComponentInfo("c_12_07","21"));
		_compInfosList.Add(new ComponentInfo("c_12_08","24"));

		_compInfosList.Add(new ComponentInfo("c_13_01","3","c_02_08"));
		_compInfosList.Add(new ComponentInfo("c_13_02","6"));
		_compInfosList.Add(new ComponentInfo("c_13_03","9"));
		_compInfosList.Add(new ComponentInfo("c_13_04","12"));
		_compInfosList.Add(new ComponentInfo("c_13_05","15"));
		_compInfosList.Add(new ComponentInfo("c_13_06","18"));
		_compInfosList.Add(new ComponentInfo("c_13_07","21"));
		_compInfosList.Add(new ComponentInfo("c_13_08","24"));

		_compInfosList.Add(new ComponentInfo("c_14_01","3","c_03_08"));
		_compInfosList.Add(new ComponentInfo("c_14_02","6"));
		_compInfosList.Add(new ComponentInfo("c_14_03","9"));
		_compInfosList.Add(new ComponentInfo("c_14_04","12"));
		_compInfosList.Add(new ComponentInfo("c_14_05","15"));
		_compInfosList.Add(new ComponentInfo("c_14_06","18"));
		_compInfosList.Add(new ComponentInfo("c_14_07","21"));
		_compInfosList.Add(new ComponentInfo("c_14_08","24"));

		_compInfosList.Add(new ComponentInfo("c_15_01","5","c_04_08"));
		_compInfosList.Add(new ComponentInfo("c_15_02","7"));
		_compInfosList.Add(new ComponentInfo("c_15_03","9"));
		_compInfosList.Add(new ComponentInfo("c_15_04","11"));
		_compInfosList.Add(new ComponentInfo("c_15_05","13"));
		_compInfosList.Add(new ComponentInfo("c_15_06","15"));
		_compInfosList.Add(new ComponentInfo("c_15_07","17"));
		_compInfosList.Add(new ComponentInfo("c_15_08","19"));

		_compInfosList.Add(new ComponentInfo("c_16_01","5","c_05_08"));
		_compInfosList.Add(new ComponentInfo("c_16_02","7"));
		_compInfosList.Add(new ComponentInfo("c_16_03","9"));
		_compInfosList.Add(new ComponentInfo("c_16_04","11"));
		_compInfosList.Add(new ComponentInfo("c_16_05","13"));
		_compInfosList.Add(new ComponentInfo("c_16_06","15"));
		_compInfosList.Add(new ComponentInfo("c_16_07","17"));
		_compInfosList.Add(new ComponentInfo("c_16_08","19"));

		_compInfosList.Add(new ComponentInfo("c_17_01","5","c_06_08"));
		_compInfosList.Add(new ComponentInfo("c_17_02","7"));
		_compInfosList.Add(new ComponentInfo("c_17_03","9"));
		_compInfosList.Add(new ComponentInfo("c_17_04","11"));
		_compInfosList.Add(new ComponentInfo("c_17_05","13"));
		_compInfosList.Add(new ComponentInfo("c_17_06","15"));
		_compInfosList.Add(new ComponentInfo("c_17_07","17"));
		_compInfosList.Add(new ComponentInfo("c_17_08","19"));

		_compInfosList.Add(new ComponentInfo("c_18_01","5","c_07_08"));
		_compInfosList.Add(new ComponentInfo("c_18_02","7"));
		_compInfosList.Add(new ComponentInfo("c_18_03","9"));
		_compInfosList.Add(new ComponentInfo("c_18_04","11"));
		_compInfosList.Add(new ComponentInfo("c_18_05","13"));
		_compInfosList.Add(new ComponentInfo("c_18_06","15"));
		_compInfosList.Add(new ComponentInfo("c_18_07","17"));
		_compInfosList.Add(new ComponentInfo("c_18_08","19"));

		_compInfosList.Add(new ComponentInfo("c_19_01","3","c_08_08"));
		_compInfosList.Add(new ComponentInfo("c_19_02","6"));
		_compInfosList.Add(new ComponentInfo("c_19_03","9"));
		_compInfosList.Add(new ComponentInfo("c_19_04","12"));
		_compInfosList.Add(new ComponentInfo("c_19_05","15"));
		_compInfosList.Add(new ComponentInfo("c_19_06","18"));
		_compInfosList.Add(new ComponentInfo("c_19_07","21"));
		_compInfosList.Add(new ComponentInfo("c_19_08","24"));

		_compInfosList.Add(new ComponentInfo("c_20_01","10","c_09_08"));
		_compInfosList.Add(new ComponentInfo("c_20_02","13"));
		_compInfosList.Add(new ComponentInfo("c_20_03","16"));
		_compInfosList.Add(new ComponentInfo("c_20_04","19"));
		_compInfosList.Add(new ComponentInfo("c_20_05","22"));
		_compInfosList.Add(new ComponentInfo("c_20_06","25"));
		_compInfosList.Add(new ComponentInfo("c_20_07","28"));
		_compInfosList.Add(new ComponentInfo("c_20_08","31"));

		_compInfosList.Add(new ComponentInfo("c_21_01","5","c_10_08"));
		_compInfosList.Add(new ComponentInfo("c_21_02","7"));
		_compInfosList.Add(new ComponentInfo("c_21_03","9"));
		_compInfosList.Add(new ComponentInfo("c_21_04","11"));
		_compInfosList.Add(new ComponentInfo("c_21_05","13"));
		_compInfosList.Add(new ComponentInfo("c_21_06","15"));
		_compInfosList.Add(new ComponentInfo("c_21_07","17"));
		_compInfosList.Add(new ComponentInfo("c_21_08","19"));

		_compInfosList.Add(new ComponentInfo("c_22_01","5","c_11_08"));
		_compInfosList.Add(new ComponentInfo("c_22_02","7"));
		_compInfosList.Add(new ComponentInfo("c_22_03","9"));
		_compInfosList.Add(new ComponentInfo("c_22_04","11"));
		_compInfosList.Add(new ComponentInfo("c_22_05","13"));
		_compInfosList.Add(new ComponentInfo("c_22_06","15"));
		_compInfosList.Add(new ComponentInfo("c_22_07","17"));
		_compInfosList.Add(new ComponentInfo("c_22_08","19"));

		ESXMLSerializer.Serialize<List<ComponentInfo>>("settings.unity3d/comp_info",_compInfosList);
	}

	/// <summary>
	/// Coroutine behind the lv_comp button. It stops quietly if account data has not loaded yet.
	/// Otherwise it reloads the data so the price check uses the current gold balance.
	/// </summary>
	IEnumerator tryPurchaseLvlUpComp(int num)
	{
		if (!AccountController.GetInstance().DataLoaded) yield break;
		// Yielding on the started coroutine waits for the reload to finish before gold is read.
		yield return StartCoroutine(AccountController.GetInstance().loadData());

		int lvl = Values.CompLvl(AccountController.GetInstance().getOwnedCompFromNum(num));
		int coins = AccountController.GetInstance().Data.gold;

		int price = getLvlCompPrice(num,lvl);
		
		// For example, with 600 gold and a grade C component at level 2 (price 700), the popup
		// shows and nothing is changed or saved.
		if (coins<price) {
			MenuController.GetInstance().ShowPopUp("Not Enough Coins",string.Empty);
			yield break;
		}
		
		// Gold is deducted before the level-up, and both changes are stored by the single save
		// below.
		AccountController.GetInstance().Data.gold -= price;
		int unlockNum = lvlUpComp(num);
		yield return StartCoroutine(AccountController.GetInstance().saveData(0));
		// unlockNum is non-zero only when the new level is 8 and the component number was 1 to 11.
		// The popup text is localized, and the name comes from the unlocked number.
		if (unlockNum!= 0) MenuController.GetInstance().ShowPopUp(string.Format(Localization.instance.Get("You have unlocked \n{0}"),Strings.CompNameFromNum(unlockNum)),Localization.instance.Get("Congratulations!").ToUpper());
	}

	/// <summary>
	/// Returns the price of the next level from the component's grade and its current level. For
	/// example, grade B at level 5 costs 4000+5*3000=19000, and grade A at level 3 costs
	/// 17000+2*3000=23000.
	/// </summary>
	public int getLvlCompPrice(int num,int lvl)
	{
		string grade = Values.CompGradeFromNum(num);
		// Grade C uses a fixed table for levels 1 to 7. Any other level falls through to return 0.
		if (grade == "C") 
		{
			if (lvl == 1) return 500;
			else if (lvl == 2) return 700;
			else if (lvl == 3) return 1000;
			else if (lvl == 4) return 1300;
			else if (lvl == 5) return 1600;
			else if (lvl == 6) return 1900;
			else if (lvl == 7) return 2100;
		}
		else if (grade == "B") 
		{
			// The two B branches jump at the boundary: level 5 costs 19000, level 6 costs 21000
			// and level 7 costs 24000.
			if (lvl <= 5) return 4000+((lvl)*3000);
			else return 21000+((lvl-6)*3000);
		}
		else if (grade == "A") 
		{
			return 17000+((lvl-1)*3000);
		}
		else if (grade == "S") 
		{
			// For grade S, levels 1 and 2 cost 27000 and 29000, level 3 jumps to 32000, and level
			// 4 costs 34000.
			if (lvl <= 2) return 27000+((lvl-1)*2000);
			else return 32000+((lvl-3)*2000);
		}
		// Reached for an unknown grade or an untabled C level. A price of 0 passes the coins<price
		// check for any non-negative balance, so the level-up goes ahead without charge.
		return 0;
	}

	/// <summary>
	/// Raises component num's stored level by one, reapplies the active item and raises
	/// OnCompLvlUp. Returns the number of a component granted by this level-up, or 0. It does not
	/// save; tryPurchaseLvlUpComp saves after calling it.
	/// </summary>
	public int lvlUpComp(int num)
	{
		int lvl = Values.CompLvl(AccountController.GetInstance().getOwnedCompFromNum(num));
		AccountController.GetInstance().setCompLvl(num,lvl+1);
		setCompActiveItem();
		if (OnCompLvlUp!=null) OnCompLvlUp(num,lvl+1);
		//unlock
		int unlockNum = 0;
		// Reaching level 8 grants a new component: numbers 1 to 11 unlock 12 to 22, which is
		// num+11, so component 4 reaching level 8 unlocks 15. Other numbers unlock nothing.
		if (lvl+1==8) {
			switch (num) 
			{
				case 1: unlockNum = 12; unlockComp(unlockNum,true); break;
				case 2: unlockNum = 13; unlockComp(unlockNum,true); break;
				case 3: unlockNum = 14; unlockComp(unlockNum,true); break;
				case 4: unlockNum = 15; unlockComp(unlockNum,true); break;
				case 5: unlockNum = 16; unlockComp(unlockNum,true); break;
				case 6: unlockNum = 17; unlockComp(unlockNum,true); break;
				case 7: unlockNum = 18; unlockComp(unlockNum,true); break;
				case 8: unlockNum = 19; unlockComp(unlockNum,true); break;
				case 9: unlockNum = 20; unlockComp(unlockNum,true); break;
				case 10: unlockNum = 21; unlockComp(unlockNum,true); break;
				case 11: unlockNum = 22; unlockComp(unlockNum,true); break;
			}
		}
		return unlockNum;
	}

	public void unlockComp(int num,bool showPopup=true)
	{
		// Marks component num as owned by writing 1 under kind "c" in the account. It does not
		// save by itself.
		AccountController.GetInstance().setOwnedId("c",num,1);
	}

	/// <summary>
	/// Coroutine behind select_comp; id is the owned component's ID resolved in ev_onMenuBtn. It
	/// waits for a reload, stores the ID as the current component, waits for the save, and only
	/// then updates the activated items.
	/// </summary>
	IEnumerator setCurrentComp(string id)
	{
		if (!AccountController.GetInstance().DataLoaded) yield break;
		yield return StartCoroutine(AccountController.GetInstance().loadData());
		AccountController.GetInstance().Data.compID = id;
		yield return StartCoroutine(AccountController.GetInstance().saveData(0));
		setCompActiveItem();
	}

	/// <summary>
	/// Swaps the component entry in the activated items: every item whose ID begins with "c_" is
	/// removed, and the current component ID is added. For example, ["x","c_03_02"] with compID
	/// "c_05_01" becomes ["x","c_05_01"]. The changes are made to the list getActivatedItems
	/// returns.
	/// </summary>
	void setCompActiveItem()
	{
		List<string> itemList = GameController.GetInstance().getActivatedItems();
		itemList.RemoveAll((string _id)=>{ return _id.StartsWith("c_"); } );
		string currCompId = AccountController.GetInstance().Data.compID;
	
		// Removal has already happened, so an empty current ID leaves the list with no component
		// entry and raises no event.
		if (string.IsNullOrEmpty(currCompId)) return;

		itemList.Add(currCompId);

		if (OnCompSelected!=null) OnCompSelected(currCompId);
	}
}
