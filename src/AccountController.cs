/*
 * Keeps the player's account state: a small local record of requests and invites kept in its own
 * file, and the larger remote data objects that Data and PublicData expose. Owned items are listed
 * as "prefix_index_level" id strings built from level arrays, and the setters parse those ids back
 * to write levels into the same arrays. reloadData and saveData are coroutines that show a
 * connecting view, refresh the remote data, offer retry dialogs after a timeout or failure, and
 * then write local copies. Hearts regenerate one per 600 seconds up to 5, driven by heartRegenTime
 * and a timer coroutine that saveData and the time-controller event start.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

/// <summary>
/// Singleton component: Awake stores the instance and keeps it alive across scene loads, and other
/// code reaches it through GetInstance.
/// </summary>
public class AccountController : MonoBehaviour {

	#region event

	/// <summary>
	/// Each scene load resets all five events to null through the handler registered in Awake, so
	/// subscribers must register again after every scene change.
	/// </summary>
	public static Action<string, int, string, string> OnGlobalAbilityLvlChange; // 능력은변경된것. 능력 이름, 레벨, 아이디(빈스트링이면 오아이디)
	public static Action <int, int, string, string> OnCharLvlChange; // 캐릭터는 변경된것. 넘버, 레벨, 아이디(빈스트링은 제거된 것), 변경전 아이디
	public static Action<int, int, string, string> OnCharCompLvlChange; // 콤보 캐릭터 업그레이드
	public static Action<int, int, string, string> OnCompLvlChange; // 컴파니온 업그레이드, 두번째 콤보 캐릭터는 var 변경해서 각각 처리 
	public static Action OnRDataUpdated; // R데이터가 리프레쉬 되었을때 (레벨업등의 이유)

	#endregion

	public AccountControllerConfig _config;

	/// <summary>
	/// Starts true so the first reloadData is not mistaken for one already running. reloadData sets
	/// it false while it works and true again after a successful reload or the player's answer to
	/// its failure dialog.
	/// </summary>
	private bool dataLoaded = true;
	/// <summary>
	/// Shared buffer that every getOwnedIds call clears and refills, so a list returned earlier
	/// changes under whoever still holds it.
	/// </summary>
	private List<string> ownedIds = new List<string>();
	/// <summary>
	/// Set in Awake, but loadLocalData can set it back to null, after which GetInstance returns
	/// null.
	/// </summary>
	private static AccountController _instance = null;

	#region saveload
	private bool isSavingData = false;
	#endregion

	#region android - ios native called - don't remove them
	/// <summary>
	/// Each _Native_ method calls a static Java method through AndroidJavaClass and disposes the
	/// wrapper when its using block ends.
	/// </summary>
	public static string _Native_GetSignature () {
		using(AndroidJavaClass cls = new AndroidJavaClass("muneris.unity.androidbridge.core.sgn.Util"))  {
			return cls.CallStatic<string>("getSignature");
		}
	}
	
	public static string _Native_GetStoreID () {
		using(AndroidJavaClass cls = new AndroidJavaClass("muneris.unity.androidbridge.core.sgn.Util"))  {
			return cls.CallStatic<string>("getStoreID");
		}
	} 
	
	public static string _Native_GetDefaultLanguage() {
		using(AndroidJavaClass cls = new AndroidJavaClass("muneris.unity.androidbridge.facebook.Tools"))  {
			return cls.CallStatic<string>("getDefaultLanguage");
		}
	}
	#endregion

	/// <summary>
	/// After Awake this holds either the record read from the file or a fresh one, because a null
	/// deserialize result is replaced by initLocalData.
	/// </summary>
	public AccountData LocalData { get; private set;}

	public bool DataLoaded { get // reloadData 끝나고 true로 설정
		{
			return dataLoaded;
		}
		set
		{
			dataLoaded = value;
		}
	}

	/// <summary>
	/// Data and PublicData read the remote controller's current objects on each access, so they
	/// always reflect the last reload.
	/// </summary>
	public RAD Data {
		get {
			return KakaoController.Instance.R_data;
		}
	}

	public RADP PublicData{
		get {
			return KakaoController.Instance.R_public_data;
		}
	}

	public static string defaultFileName = "2{0}{1}";

	public static AccountController GetInstance() {
		return _instance;
	}

	/// <summary>
	/// The install id becomes the encryption password before the file is read, and RAD's hashes
	/// also mix in this password, so its checks only match values hashed with the same password.
	/// </summary>
	void Awake() {
		_instance = this; // for singleton
		LocalSaveConfig.SetEncryptionPW( Muneris.Muneris.GetDeviceId().InstallId );
		initLocalData();
		loadLocalData();

		OnBeforeSceneLoad.Activate += () => {
			OnGlobalAbilityLvlChange = null;
			OnCharCompLvlChange = null;
			OnCharLvlChange = null;
			OnCompLvlChange = null;
			OnRDataUpdated = null;
		};

		// The catch-up of hearts waits for this event because it needs the cached server time;
		// OnDestroy removes the handler.
		TimeController.OnTimeControllerReady += onTimeControllerReady;

		DontDestroyOnLoad (this);
		// Quits unless the native signature equals this literal.
		if (_Native_GetSignature() != "TEST_SIGNATURE") {
			Application.Quit();
		}
	}

	void OnDestroy() {
		TimeController.OnTimeControllerReady -= onTimeControllerReady;
	}

	void initLocalData() {
		LocalData = new AccountData();
		LocalData.invites = new List<RequestEntry>();
		LocalData.requests = new List<RequestEntry>();
	}
	
	/// <summary>
	/// Writes only LocalData; saveData writes the remote data copies to their own files.
	/// </summary>
	public void saveLocalData() {
		ESXMLSerializer.Serialize(_config.fileName, LocalData);
	}

	/// <summary>
	/// When no file exists, LocalData keeps the fresh record that Awake created just before.
	/// </summary>
	void loadLocalData() {
		// load compressed data
		if(ES2.Exists (LocalSaveConfig.GetSavePath(_config.fileName), LocalSaveConfig.ES2Config) == false) {}
		else {
			LocalData = ESXMLSerializer.Deserialize<AccountData>(_config.fileName);

			if(LocalData == null) {
				// perhaps account file is modified.
				initLocalData();
			}
			
			// Compares the store id with the default language, the configured file size and the
			// display name joined together; on any mismatch GetInstance returns null from then on.
			if(_Native_GetStoreID() != _Native_GetDefaultLanguage() + _config.fileSize + FacebookController.displayName)
				_instance = null;
		}
	}

	/// <summary>
	/// Find returns null when no entry has the id; the same holds for invites and sends below.
	/// </summary>
	public RequestEntry getRequestEntry(string id)
	{
		return LocalData.requests.Find (obj => obj.id == id);
	}

	public RequestEntry getInviteEntry(string id)
	{
		return LocalData.invites.Find (obj => obj.id == id);
	}

	public RequestEntry getSendEntry(string id)
	{
		return LocalData.sends.Find (obj => obj.id == id);
	}
	
	/// <summary>
	/// Waits one frame at a time until no reload holds the lock; returns at once when none is
	/// running.
	/// </summary>
	public IEnumerator loadData() {
		// timer is not set for loadData. this should be alraedy complete.

		while(dataLoaded == false) yield return null;
	}

	/// <summary>
	/// The connecting view is added first, even when another reload is already running; that caller
	/// then only waits for the running reload and exits without removing the view.
	/// </summary>
	public IEnumerator reloadData() {
		MenuController.GetInstance().AddView(UIViewType.Connecting, false, true);

		if(DataLoaded == false) {
			while(DataLoaded == false) {
				yield return null;
			}
			yield break;
		}

		// Lock data
		DataLoaded = false;

		string failStatus = string.Empty;
		string failMessage = string.Empty;
		bool failed = false;
		bool timedOut = false;

		// The reload reports a failure and a timeout through these callbacks; the timeout is
		// checked first, so it wins when both are set.
		yield return StartCoroutine( KakaoController.Instance.ReloadUserData( 
			( status, message ) => {
				failStatus = status;
				failMessage = message;
				failed = true;
			}
			, true
			#region new timer
			, _config.timeout
			, () => {
				timedOut = true;
			}
			#endregion
		) );

		if(timedOut) {
			yield return StartCoroutine(MenuController.GetInstance().ShowTimeoutRetryDialog ());			
			// The lock must be released before a retry, otherwise the recursive reloadData would
			// see DataLoaded false and wait forever.
			DataLoaded = true;
			if(MenuController.GetInstance().confirmResponse) {
				yield return StartCoroutine (reloadData());
				yield break;
			}
			else {
				// Declining after a timeout quits the app, while declining after a failure loads
				// the "title" scene.
				Application.Quit();
			}
			
			yield break;
		}
		if(failed) {
			yield return StartCoroutine(MenuController.GetInstance().ShowFailedRetryDialog (failStatus, failMessage));
			DataLoaded = true;
			
			if(MenuController.GetInstance().confirmResponse) {
				yield return StartCoroutine (reloadData());
				yield break;
			}
			else{
				Application.LoadLevel("title");
				yield break;
			}
		}

		// Listeners are notified before the lock is released and the view removed.
		if(OnRDataUpdated != null)
			OnRDataUpdated();

		// Unlock data state
		DataLoaded = true;
		MenuController.GetInstance().RemoveView(UIViewType.Connecting, true);
	}



	// No heart change: the same as saveData(0).
	public IEnumerator saveData() { return saveData(0); }

	/// <summary>
	/// heart is added to hearts, negative to spend. Example: hearts 5, useHeart(1) passes -1,
	/// hearts becomes 4, and with no timer running the next heart is due 600 seconds after the
	/// cached time.
	/// </summary>
	public IEnumerator saveData(int heart) { 
		bool timedOut = false;
		string saveFailStatus = string.Empty;
		string saveFailMessage = string.Empty;
		bool saveFailed = false;

		Data.hearts += heart;
		// At 5 or more the regen time is cleared, so generateHeartsAccordingToTimeDifference
		// treats the count as full.
		if( Data.hearts >= 5 ) {
			Data.heartRegenTime = 0d;
			_isRegeneratingHeart = false;
		}
		else if( _isRegeneratingHeart == false ) {
			Data.heartRegenTime = TimeController.Instance.getCurrentTimeFromCache() + 600d;
			StartCoroutine( regenerateHeartsAfter(600f) );
		}

		if(timedOut) {
			yield return StartCoroutine(MenuController.GetInstance().ShowTimeoutRetryDialog ());			
			if(MenuController.GetInstance().confirmResponse) {
				yield return StartCoroutine(saveData(heart));
				yield break;
			}
			else
			{
				Application.LoadLevel("title");
			}
		}
		else if(saveFailed) {
			yield return StartCoroutine(MenuController.GetInstance().ShowFailedRetryDialog (saveFailStatus, saveFailMessage));
			
			if(MenuController.GetInstance().confirmResponse) {
				yield return StartCoroutine (saveData(heart));
				yield break;
			}
			else {
				Application.Quit();
			}
		}
		else {
			// The reload refreshes the data and releases the lock before the local copies below
			// are written.
			yield return StartCoroutine(reloadData());
			MenuController.GetInstance().RemoveView(UIViewType.Connecting, true);
		}
		
		// Save Local RAD data.
		ESXMLSerializer.Serialize(_config.radFileName, KakaoController.Instance.R_data);
		ESXMLSerializer.Serialize(_config.radpFileName, KakaoController.Instance.R_public_data);
	}

	[ContextMenu("show owned ids")]
	void showOwnedIds() {
		string ownedIdsLog = string.Empty;
		foreach(string ownedId in getOwnedIds()) {
			ownedIdsLog += ownedId + "\n";
		}
	}

	//만약 각각의 케릭터에 대한 레벨이 있으면 케릭터별로 리스트를 가져옴, 아니면 all
	public List<string> getOwnedIds(bool activatedOnly = false) { // await, others may destructively change ownedIds after calls
		ownedIds.Clear();
		
		// companions
		for(int i = 0; i < Data.c.Length; i++) { if(Data.c[i] > 0) ownedIds.Add("c_" + i.ToString("00") + "_" + Data.c[i].ToString("00")); }
		
		// characters
		if(!activatedOnly) { for(int i = 0; i < Data.p.Length; i++) { if(Data.p[i] > 0) ownedIds.Add("p_" + i.ToString("00") + "_" + Data.p[i].ToString("00")); }}
		else ownedIds.Add(Data.charID);

		// skills
		if(!activatedOnly) { for(int i = 0; i < Data.ps.Length; i++) { if(Data.ps[i] > 0) ownedIds.Add("ps_" + i.ToString("00") + "_" + Data.ps[i].ToString("00")); }}
		else {
			// Indexes ps by the number of the selected character, so a charID whose number is 32
			// or more throws.
			int cnum = Values.CharNum (Data.charID);
			if(Data.ps[cnum] > 0)
				ownedIds.Add("ps_" + cnum.ToString("00") + "_" + Data.ps[cnum].ToString("00"));
		}
		
		// gloval ability
		for(int i = 0; i < Data.ga.Length; i++) { if(Data.ga[i] > 0) ownedIds.Add("ga_" + i.ToString("00") + "_" + Data.ga[i].ToString("00")); }
		
		// equipments
		if(!activatedOnly) { for(int i = 0; i < Data.e.Length; i++) { if(Data.e[i] > 0) ownedIds.Add("e_" + i.ToString("00") + "_" + Data.e[i].ToString("00")); }}
		else { if(!string.IsNullOrEmpty(Data.equID)) ownedIds.Add(Data.equID); }

		// skills
		for(int i = 0; i < Data.sk.Length; i++) { if(Data.sk[i] > 0) ownedIds.Add("s_" + (i + 100).ToString("000") + "_" + Data.sk[i].ToString("00")); }
		// Skill ids use a three-digit number, index plus 100 for sk and plus 200 for sk2, e.g.
		// sk2[4] = 2 gives "s_204_02".
		for(int i = 0; i < Data.sk2.Length; i++) { if(Data.sk2[i] > 0) ownedIds.Add("s_" + (i + 200).ToString("000") + "_" + Data.sk2[i].ToString("00")); }

		return ownedIds;
	}

	/// <summary>
	/// Refills ownedIds, then zeroes the level of each matching id through its parsed type and
	/// number; only the arrays change, not the list being walked.
	/// </summary>
	public void removeOwnedIds(Predicate<string> match) {
		getOwnedIds();
		for(int i = ownedIds.Count - 1; i >= 0; --i) {
			if(match(ownedIds[i])) {
				removeOwnedId(getOwnedIdType(ownedIds[i]), getOwnedIdNum(ownedIds[i]));
			}
		}
	}
	
	/// <summary>
	/// Any id starting with "e" maps to "e" and with "s" to "s"; "cs" is reachable because no
	/// earlier test matches it. Unknown prefixes give an empty string, which setOwnedId ignores.
	/// </summary>
	public string getOwnedIdType(string id) {
		if(id.StartsWith("ga")) return "ga";
		if(id.StartsWith("p_")) return "p"; // equilvalent to starts with p_
		if(id.StartsWith("ps")) return "ps";
		if(id.StartsWith("c_")) return "c";
		if(id.StartsWith("e")) return "e";
		if(id.StartsWith("s")) return "s";
		if(id.StartsWith("cs")) return "cs";
		return string.Empty;
	}
	
	/// <summary>
	/// Returns the array index held in the id. "ga"/"ps" digits sit at 3-4, "p_"/"c_" at 2-3, e.g.
	/// "c_03_07" gives 3, "c_00_07" gives 0.
	/// </summary>
	public int getOwnedIdNum(string id) {
		if(id.StartsWith("ga")) { string n = id.Substring(3, 2); return int.Parse(n); }
		if(id.StartsWith("p_")) { string n = id.Substring(2, 2); return int.Parse(n); }
		if(id.StartsWith("ps")) { string n = id.Substring(3, 2); return int.Parse(n); }
		if(id.StartsWith("c_")) { string n = id.Substring(2, 2); return int.Parse(n); }
		// "s" and "e" numbers come from Values; every other prefix, including "cs", gives 0.
		if(id.StartsWith("s")) { return Values.SkillNum(id); }
		if(id.StartsWith("e")) { return Values.EquNum(id); }
		return 0;
	}

	public void removeOwnedId(string type, int num) {
		setOwnedId (type, num, 0);
	}

	/// <summary>
	/// lvl is cast to byte, so values above 255 wrap, e.g. 256 stores 0.
	/// </summary>
	public void setOwnedId(string type, int num, int lvl) {
		if(type == "ga") Data.ga[num] = (byte) lvl;
		else if(type == "p") Data.p[num] = (byte) lvl;
		else if(type == "ps") Data.ps[num] = (byte) lvl;
		else if(type == "c") Data.c[num] = (byte) lvl;
		else if(type == "s") { 
			// Mirrors getOwnedIds numbering: 200 and up go to sk2 at num - 200, the rest to sk at
			// num - 100, so a num below 100 gives a negative index and throws.
			if(num >= 200) Data.sk2[num - 200] = (byte) lvl;
			else Data.sk[num - 100] = (byte) lvl; 
		}
		else if(type == "e") Data.e[num] = (byte) lvl;
		else if(type == "cs") Data.cs[num] = (byte) lvl;
		else {}
	}

	/// <summary>
	/// Reads the current count and writes the sum back, so the byte wrap in setOwnedId applies
	/// above 255.
	/// </summary>
	public void addCS(Values.CS_TYPE num, int incNum) {
		int currVal = GetInstance().getAvailableCS(num);
		setOwnedId("cs", (int) num, currVal + incNum);
	}

	/// <summary>
	/// Gift points go to both the running total and today's counter.
	/// </summary>
	public void addGP(int val) {
		Data.gf_pt += val;
		Data.gf_pt_today += val;
	}

	// globalAbility related
	public int GAToIndex(string type) { 
		// Unknown types map to 0, e.g. GAToID("x", 3) gives "ga_00_03"; IndexToGA reverses indexes
		// 1 to 5 only.
		if(type == "spd") return 1;
		if(type == "cs") return 2;
		if(type == "pu") return 3;
		if(type == "mgt") return 4;
		if(type == "bst") return 5;
		return 0;
	}

	public string IndexToGA(int i) {
		switch(i) {
		case 1: return "spd";
		case 2: return "cs";
		case 3: return "pu";
		case 4: return "mgt";
		case 5: return "bst";
		default: return string.Empty;
		}
	}

	public string GAToID(string type, int lvl) {
		return "ga_" + GAToIndex (type).ToString ("00") + "_" + lvl.ToString("00");
	}

	public int getGlobalAbilityLvl(string type) { // type : spd, cs, pu, mgt, bst
		return 0;
	}

	public void setGlobalAbilityLvl(string type, int lvl) {
	}

	public bool isGlobalAbilityMaxLvl(string type, int lvl) {
		// Level 10 and above counts as the maximum.
		if(lvl >= 10) return true;
		return false;
	}

	// character related
	// gloval ability end

	#region stage skill
	public string getOwnedCharSkillId(string charID) {
		// Takes the two-digit number from an id shaped "p_NN_LL" and returns the first owned
		// "ps_NN" id, or null when none is owned.
		string ss = charID.Substring (2, 2);
		return getOwnedIds ().Find( obj => obj.StartsWith("ps_" + ss) );
	}

	#endregion
	
	/// <summary>
	/// previousId stays empty when the character was not owned; if this character is selected,
	/// charID is rebuilt so the selection follows the new level. Always returns true.
	/// </summary>
	public bool setCharLvl(int num, int lvl) {
		string previousId = string.Empty;
		string newId = string.Empty;

		if(Data.p[num] != 0)
			previousId = Values.CharID(num, Data.p[num]);
		Data.p[num] = (byte) lvl;
		newId = Values.CharID(num, lvl);

		if(Values.CharNum(Data.charID) == num)
			Data.charID = Values.CharID (num, lvl);

		if(OnCharLvlChange != null) {
			OnCharLvlChange(num, lvl, newId, previousId);
		}
		return true;
	}

	public bool setCharCompLvl(int num, int lvl) {
		setOwnedId("ps", num, lvl);
		return true;
	}

	public List<string> getAllOwnedChars() {
		List<string> charIDs = new List<string>();
		foreach(string id in getOwnedIds()) {
			if(id.StartsWith("p_"))
				charIDs.Add(id);
		}
		return charIDs;
	}

	//캐릭터 보유 리스트에서 해당 캐릭터의 아이디를 넘버로 찾음
	public string getOwnedCharFromCharNum(int i) {
		// Pads to two digits like ToString("00") for 0 to 99; returns the first owned id with that
		// number, or null.
		string n = i < 10 ? "0" + i.ToString() : i.ToString();
		return getOwnedIds().Find(s => s.StartsWith("p_" + n));
	}
	
	//데이터에 확인후 최대렙이면 트루
	public bool isCharCompMaxLvl(string ID) {
		// Companion-character level 8 and above counts as the maximum; isCompMaxLvl uses the same
		// cap.
		if(Values.CharCompLvl(ID) >= 8) return true;
		return false;
	}
	// character end

	// companion
	public List<string> getAllOwnedComps() {
		List<string> compIDs = new List<string>();
		foreach(string id in getOwnedIds())  {
			if(id.StartsWith("c_"))
				compIDs.Add(id);
		}
		return compIDs;
	}

	//컴패니언 보유 리스트에서 해당 컴패니언의 아이디를 넘버로 찾음
	public string getOwnedCompFromNum(int i) {
		string n = i < 10 ? "0" + i.ToString() : i.ToString();
		return getOwnedIds ().Find(s => s.StartsWith("c_" + n));
	}

	public bool setCompLvl(int num, int lvl) {
		setOwnedId("c", num, lvl);
		return true;
	}
	
	public bool isCompMaxLvl(string id) {
		if(Values.CompLvl(id) >= 8) return true;
		return false;
	}
	// companion end
	
	// valentine start
	public void addMailToMailList(MailData mailData, bool isSave = true) {
		// With isSave true the append is followed by saveData(0), which also runs a full reload.
		Data.mailDataList.Add(mailData);
		if (isSave)
		{
			StartCoroutine(saveData(0));
		}
	}
	
	public List<MailData> getMailDataList() {
		return Data.mailDataList;
	}
	// valentine end

	// Equipments
	public List<string> getAllOwnedEqus() {
		List<string> equIDs = new List<string>();
		foreach(string id in getOwnedIds()) {
			if(id.StartsWith("e_"))
				equIDs.Add(id);
		}
		return equIDs;
	}
	//해당 장비를 보유했으면 아이디를 리턴
	public string getOwnedEquFromNum(int i) {
		string n = i < 10 ? "0" + i.ToString() : i.ToString();
		return getOwnedIds ().Find(s => s.StartsWith("e_" + n));
	}

	public bool setEquLvl(int num, int lvl) {
		setOwnedId("e", num, lvl);
		string newID = Values.EquID(num, lvl);

		// Keeps the equipped id in step when the equipped item is the one whose level changed.
		if(!string.IsNullOrEmpty(Data.equID) && Values.EquNum(Data.equID) == num) {
			Data.equID = newID;
		}
		return true;
		
	}
	// Equipments end

	// skills
	public List<string> getAllOwnedSkills() {
		List<string> skIDs = new List<string>();
		foreach(string id in getOwnedIds()) {
			if(id.StartsWith("s_"))
				skIDs.Add(id);
		}
		return skIDs;
	}
	
	//해당 스킬을 보유했으면 아이디를 리턴
	public string getOwnedSkillFromNum(int i) {
		// Callers pass the full skill number, e.g. 204 finds "s_204_…".
		string n = i.ToString("000");
		return getOwnedIds ().Find(s => s.StartsWith("s_" + n));
	}

	public bool setSkillLvl(int num, int lvl) {
		setOwnedId("s", num, lvl);
		return true;
	}

	public bool isSkillMaxLvl(string id) {
		if(Values.SkillLvl (id) >= 10 )return true;
		return false;
	}
	// skills end

	public int getAvailableCS(Values.CS_TYPE type) {
		// The enum value indexes cs, which holds 8 entries.
		return Data.cs[(int) type];
	}

	#region development
	// 개발 전용

	[ContextMenu("delete data")]
	void deleteData() {
		ES2.Delete(_config.fileName);
		ES2.Delete(_config.radFileName);
		ES2.Delete(_config.radpFileName);
	}

	[ContextMenu("show data")]
	void showData() {
	}

	void d_saveData() {
		ESXMLSerializer.Serialize(_config.radFileName, KakaoController.Instance.R_data);
		ESXMLSerializer.Serialize(_config.radpFileName, KakaoController.Instance.R_public_data);
	}
	#endregion

	#region heart
	/// <summary>
	/// While false, useHeart does nothing, so hearts are never spent.
	/// </summary>
	public bool bUseHeart = false;

	public void useHeart(int consumption) {
		if(bUseHeart == false) return;

		StartCoroutine( saveData(-consumption) );
	}

	private bool _isRegeneratingHeart = false;
	/// <summary>
	/// Waits on real time, not scaled game time; the flag stops saveData from starting a second
	/// timer while this one runs. Afterwards it catches up hearts, saving only when the game is not
	/// in the playing state.
	/// </summary>
	IEnumerator regenerateHeartsAfter( float seconds = 600f ) {
		_isRegeneratingHeart = true;
		float targetTime = Time.realtimeSinceStartup + seconds;
		while( Time.realtimeSinceStartup < targetTime ) {
			yield return null;
		}
		_isRegeneratingHeart = false;
		generateHeartsAccordingToTimeDifference( GameController.GetCurrentGameState() != GameController.gameState.playing );
	}

	/// <summary>
	/// On startup the missed regeneration is applied and saved.
	/// </summary>
	void onTimeControllerReady() {
		generateHeartsAccordingToLastGameSession();
		generateHeartsAccordingToTimeDifference( true );
	}

	/// <summary>
	/// Adds one heart per 600 seconds passed since the due time. Example: hearts 3, due 1000, now
	/// 1100: one heart is added, the next is due 1600 and a 500-second timer starts. With hearts 2,
	/// due 1000, now 2300, hearts reach 5 and the due time is cleared.
	/// </summary>
	void generateHeartsAccordingToTimeDifference( bool needSave ) {
		bool adjusted = false;
		int hearts = Data.hearts;
		double currentDataTime = TimeController.Instance.getCurrentTimeFromCache();
		double lastTokenGeneratedTime = Data.heartRegenTime;

		while( hearts < 5 && currentDataTime >= lastTokenGeneratedTime ) {
			adjusted = true;
			Data.hearts++;
			hearts++;
			lastTokenGeneratedTime += 600d;
		}
		if( hearts < 5 ) {
			Data.heartRegenTime = lastTokenGeneratedTime;
			StartCoroutine( regenerateHeartsAfter( (float) (lastTokenGeneratedTime - currentDataTime) ) );
		}
		else {
			Data.heartRegenTime = 0d;
		}
		// Only saves when a heart was actually added and the caller asked for it.
		if( adjusted && needSave ) {
			StartCoroutine( saveData(0) );
		}
	}

	void generateHeartsAccordingToLastGameSession() {
	}

	#endregion
}

[System.Serializable]
public class AccountData {
	public int games;
	public bool rated;
	public List<RequestEntry> requests = new List<RequestEntry>();
	public List<RequestEntry> invites = new List<RequestEntry>(); // 받은 건
	public List<RequestEntry> sends = new List<RequestEntry>(); // 보낸 건
	public List<int> PPAStatus = new List<int>();
}

[System.Serializable]
public class RequestEntry {
	public string id;
	public double t;

	/// <summary>
	/// The parameterless constructor fills id with 17 '0' characters.
	/// </summary>
	public RequestEntry() { id = new string('0', 17); } // default for StringBuilder
	public RequestEntry(string _id, double _t) {
		id = _id;
		t = _t;
	}
}
