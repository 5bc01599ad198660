/*
 * Keeps the player's three daily missions and pays out their rewards. On Awake, the single
 * surviving instance loads mission profiles from an XML text resource into a dictionary keyed by
 * id. It then rerolls the account's mission list when the stored mission date is flagged by
 * TimeController or the list is empty. The counting itself lives in the account's daily session
 * totals. On every flush of session data to permanent save, each unfinished mission's target is
 * checked against those totals, finished ones get a reward mail and are marked done, and the
 * account is saved. Facebook heart sends bump a session counter and force such a flush.
 */
using UnityEngine ;
using System.Collections ;
using System.Collections.Generic ;
using System;

/// <summary>
/// Owns the three daily missions: loads mission profiles from a bundled XML resource, rerolls the
/// missions each new day and mails the reward once a mission's count of the day reaches its target.
/// </summary>
public class DailyMissionController : MonoBehaviour {	
	
	public static DailyMissionController getInstance() {
		return _Instance;
	}
	
	/// <summary>
	/// Set only by the first instance to pass Awake; getInstance returns null until then.
	/// </summary>
	private static DailyMissionController _Instance ;
	
	/// <summary>
	/// Profiles keyed by id, filled once by Load; Dictionary.Add throws if the XML holds the same
	/// id twice.
	/// </summary>
	private Dictionary<string, DailyMissionProfile > dailyMissionProfileDict = new Dictionary<string, DailyMissionProfile>();
	/// <summary>
	/// Resources path of the TextAsset holding the serialized list of DailyMissionProfile.
	/// </summary>
	private string infoFile = "settings.unity3d/daily_mission_info" ;
	
	void Awake () {
		//to destroy clone object
		if (FindObjectsOfType(typeof(DailyMissionController)).Length > 1) {
			// Removes only this component, not its GameObject, and returning skips Load and the
			// refresh check for the duplicate.
			DestroyImmediate (this);
			return;
		}
		_Instance = this ;
		// Profiles must be loaded before checkRefreshMission, because a reroll draws from the
		// dictionary.
		Load () ;
		checkRefreshMission();
	}
	
	/// <summary>
	/// Subscriptions follow enable state, so a disabled controller neither checks missions on flush
	/// nor counts heart sends.
	/// </summary>
	void OnEnable () {
		addListener () ;	
	}
	
	void OnDisable () {
		removeListener () ;		
	}
	
	void addListener () {
		GameSessionDataController.OnGameSessionDataFlushedToPermanentSave += onGameSessionFlushed;
		FacebookController.OnFacebookEnergySent += increaseHeartSentTime ;
	}
	
	void removeListener () {
		GameSessionDataController.OnGameSessionDataFlushedToPermanentSave -= onGameSessionFlushed;
		FacebookController.OnFacebookEnergySent -= increaseHeartSentTime ;
		
	}
	
	void onGameSessionFlushed () {
		bool isGameSessionChanged = false;
		List<KeyValuePair<string, bool>> missionProgresses = getDailyMissionProgress();
		// A finished mission is moved to the end of the list with its flag set to true. The i--
		// makes the next pass look at index i again, which now holds the following entry, and the
		// moved entry is skipped later because its flag is true. Example:
		// [A,false],[B,false],[C,false] with A done becomes [B,false],[C,false],[A,true], and the
		// loop goes on at B.
		for (int i = 0; i < missionProgresses.Count; i++){
			if (missionProgresses[i].Value == false) { //not completed yet
				string missionID = missionProgresses[i].Key;
				if (isDailyMissionCompleted(missionID)) {
					sendRewardMail(getDailyMissionProfileByID(missionID));
					missionProgresses.Remove(missionProgresses[i]);
					missionProgresses.Add(new KeyValuePair<string, bool>(missionID, true));
					isGameSessionChanged = true;
					i--;
				}
			}
		}
		// The account is saved after every flush, whether or not a mission finished, so changed
		// flags are written along with it.
		StartCoroutine(AccountController.GetInstance().saveData());
	}
	
	/// <summary>
	/// Called per Facebook energy send; flushing right away lets onGameSessionFlushed check
	/// heart-sent missions at once.
	/// </summary>
	public void increaseHeartSentTime (string name) {
		GameSessionDataController.GetInstance().incrementData(GameSessionDataType.HeartSent);
		GameSessionDataController.GetInstance().flushSessionDataToPermanentSave();
	}
	
	void sendRewardMail(DailyMissionProfile missionProfile) {
		// Reward type and amount come from the profile, as set by getRewardInfo from its class
		// level.
		MailData mail = new MailData(MailType.DailyMission, missionProfile.rewardType, missionProfile.rewardValue);
		MailController.GetInstance().addMail(mail, true);
	}
	
	void checkRefreshMission() {
		DateTime mDate = AccountController.GetInstance().Data.dailyMissionDate;
		
		// Rerolls when TimeController's comparison of the stored mission date with today returns
		// true; refreshDailyMission stamps today's date afterwards.
		if (TimeController.Instance.compareEarlyDateTime(mDate, DateTime.Today)) {
			StartCoroutine(refreshDailyMission());
		}
		
		// An empty mission list also forces a reroll, whatever the stored date.
		if (getDailyMissionProgress().Count == 0) {
			StartCoroutine(refreshDailyMission());
		}
	}
	
	void Load () {		
		List<DailyMissionProfile> dailyMProfiles = ESXMLSerializer.Deserialize2<List<DailyMissionProfile>>((Resources.Load(infoFile, typeof(TextAsset)) as TextAsset).text);
		for (int i = 0; i < dailyMProfiles.Count; i++) {
			// Sets rewardType to GiftPoint and, for class levels 1 to 3, rewardValue from a fixed
			// table, overriding what the XML held for those fields.
			dailyMProfiles[i].getRewardInfo();
			this.dailyMissionProfileDict.Add(dailyMProfiles[i].id, dailyMProfiles[i]);
		}		
	}
	
	/// <summary>
	/// refreshDailyMission and onGameSessionFlushed change the returned list in place and then call
	/// saveData.
	/// </summary>
	public List<KeyValuePair<string,bool>> getDailyMissionProgress() {
		return AccountController.GetInstance().Data.dailyMissionProgress;
	}
	
	/// <summary>
	/// Returns null for an id that is not among the loaded profiles.
	/// </summary>
	public DailyMissionProfile getDailyMissionProfileByID(string id) {
		if (dailyMissionProfileDict.ContainsKey(id)) {
			return dailyMissionProfileDict[id];
		}  else {
			return null;
		}
	}
	
	/// <summary>
	/// Waits for loadData to finish before touching the list, then fills exactly three missions,
	/// one per class level in the order 1, 2, 3. A random profile is kept only when its classLv
	/// equals the level being filled. Example: draws with levels 2, 1, 1, 3, 2, 3 keep the second,
	/// fifth and sixth draws.
	/// </summary>
	IEnumerator refreshDailyMission() {
		yield return StartCoroutine(AccountController.GetInstance().loadData());
		int currentLv = 1;
		List<KeyValuePair<string, bool>> dmp = getDailyMissionProgress();
		// Old missions, finished or not, are dropped, and every new entry starts with its flag
		// false.
		dmp.Clear();
		while (dmp.Count < 3) {
			DailyMissionProfile randomProfile = getRandomDailyMissionProfile();
		
			if (randomProfile.classLv == currentLv){
				dmp.Add(new KeyValuePair<string, bool>(randomProfile.id, false));
				currentLv ++;
			}
				
		}
		// Stamps today's date into the account data before the save below writes it.
		updateDailyMissionStatus();
		yield return StartCoroutine(AccountController.GetInstance().saveData());
	}
	
	void updateDailyMissionStatus () {
		AccountController.GetInstance().Data.dailyMissionDate = DateTime.Today;
	}
	
	DailyMissionProfile getRandomDailyMissionProfile() {
		// Random.Range with int arguments excludes the upper bound, so with 4 profiles the index
		// is 0, 1, 2 or 3; the values are copied into a fresh array on every call so they can be
		// indexed.
		int randomID = UnityEngine.Random.Range(0, dailyMissionProfileDict.Count);
		DailyMissionProfile[] profiles = new DailyMissionProfile[dailyMissionProfileDict.Count];
		this.dailyMissionProfileDict.Values.CopyTo(profiles, 0);
		
		return profiles[randomID];
	}
	
	/// <summary>
	/// Maps a mission type to the matching session counter of the day; unknown types count as 0
	/// and never complete.
	/// </summary>
	public int getCurrentMissionValue (DailyMissionDataType type) {
		RAD data = AccountController.GetInstance().Data;
		
		switch (type) {
		case DailyMissionDataType.Distance :
			return data.getDailyTotalGameSessionData(GameSessionDataType.Distance); 			
		case DailyMissionDataType.GoldPicked :
			return data.getDailyTotalGameSessionData(GameSessionDataType.GoldPicked);
		case DailyMissionDataType.MagnetPicked :
			return data.getDailyTotalGameSessionData(GameSessionDataType.MagnetPicked);
		case DailyMissionDataType.FlyingBoosterPicked :
			return data.getDailyTotalGameSessionData(GameSessionDataType.FlyingBoosterPicked);
		case DailyMissionDataType.ConsumableUsed :
			return data.getDailyTotalGameSessionData(GameSessionDataType.ConsumableUsed);
		case DailyMissionDataType.StartDash :
			return data.getDailyTotalGameSessionData(GameSessionDataType.StartDash);
		case DailyMissionDataType.ActivateWing :
			return data.getDailyTotalGameSessionData(GameSessionDataType.ActivateWing);
		case DailyMissionDataType.Draw :
			return data.getDailyTotalGameSessionData(GameSessionDataType.Draw);
		case DailyMissionDataType.HeartSent :
			return data.getDailyTotalGameSessionData(GameSessionDataType.HeartSent);
		default:
			return 0;
		}		
	}
	
	/// <summary>
	/// Compares against the target truncated to int, so a target of 10.5 is met at 10.
	/// </summary>
	public bool isDailyMissionCompleted (string missionID) {
		DailyMissionProfile profile = getDailyMissionProfileByID(missionID);
		int currentValue = getCurrentMissionValue(profile.missionType);
		
		return (currentValue >= (int)profile.missionMaxValue);
	} 
	
	/// <summary>
	/// Checks info for the substrings in a fixed order and returns the key of the first match. An
	/// info containing both "Gold" and "Run" therefore maps to daily_missions_total_run. Contains
	/// is case-sensitive, and an info with none of the substrings yields an empty key.
	/// </summary>
	public string getDailyMissionLocalizationKey (DailyMissionProfile missionProfile) {
		if (missionProfile.info.Contains("Run")) {
			return "daily_missions_total_run";
		}
		if (missionProfile.info.Contains("Gold")) {
			return "daily_missions_total_gold";
		}
		
		if (missionProfile.info.Contains("Magnet")) {
			return "daily_missions_total_magnet";
		}
		
		if (missionProfile.info.Contains("Flying")) {
			return "daily_missions_total_flying";
		}
		
		if (missionProfile.info.Contains("Consumable")) {
			return "daily_missions_total_consumable";
		}
		
		if (missionProfile.info.Contains("Dash")) {
			return "daily_missions_start_dash";
		}
		
		if (missionProfile.info.Contains("Wing")) {
			return "daily_missions_active_wings";
		}
		
		if (missionProfile.info.Contains("Draw")) {
			return "daily_missions_draw_time";
		}
		
		if (missionProfile.info.Contains("Heart")) {
			return "daily_missions_heart_sent_time";
		}
		return string.Empty;
	}
}
