/*
 * Loads the stage table from a resource file, applies the per-stage progress stored in account
 * data, and tracks one mission per run. Awake connects it to game, menu, coin, powerup and
 * consumable events: the menu sets the mission, and preparing a run resets the counters and, for
 * an uncleared stage whose loadout prerequisites hold, starts a once-per-second check of its goal.
 * A met goal sets a pending-clear flag, which updateStageInfoSetRData later turns into a cleared
 * status, follow-up unlocks and rewritten account arrays. Some goals are judged instead when the
 * stage result is about to be shown.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

#region other classes
/// <summary>
/// Inspector settings: the resource name of the stage table and the base value that getMultiplier
/// adds to.
/// </summary>
[System.Serializable]
public class StageInfoControllerConfig {
  public string fileName = "stage_info";
  public int startMultiplier = 0;
}
#endregion other classes

public static class EXT {
  /// <summary>
  /// Returns a copy with one character replaced; an index outside the string throws from the array
  /// write.
  /// </summary>
  public static string ReplaceAt(this string input, int index, char newChar) {
    if (input == null) {
      throw new System.ArgumentNullException("input");
    }
    char[] chars = input.ToCharArray();
    chars[index] = newChar;
    return new string(chars);
  }
}

/// <summary>
/// Stage info controller.
/// 
/// Description
/// -----------
/// The brain for stages.
/// </summary>
public class StageInfoController : MonoBehaviour {
	/// <summary>
	/// Raised with the mission ID when the in-run poll finds the goal met.
	/// </summary>
	public static System.Action<string> OnStageClear;
	/// <summary>
	/// Raised with the mission ID when a goal is judged met as the stage result is prepared.
	/// </summary>
	public static System.Action<string> OnPostStageClear;

  /// <summary>
  /// Set by the latest Awake; GetInstance returns null until an instance has woken.
  /// </summary>
  private static StageInfoController _instance;

  #region Fields
  public StageInfoControllerConfig _config;
  /// <summary>
  /// Both dictionaries are keyed by stage ID and filled together by loadStageInfo, so every table
  /// entry has a status object.
  /// </summary>
  private Dictionary<string, StageInfo> _stageInfos = new Dictionary<string, StageInfo>();
  private Dictionary<string, StageStatus> _stageStatus = new Dictionary<string, StageStatus>();

  // current playing mission
  string _currentMission;
  /// <summary>
  /// True only when this run's mission was uncleared and passed its prerequisites; every mission
  /// check returns early or false otherwise.
  /// </summary>
  bool _missionActive;
  /// <summary>
  /// Set once the goal is met this run; updateStageInfoSetRData turns it into a stored clear.
  /// </summary>
  bool _pendingClear;
  /// <summary>
  /// Keeps the poll coroutine looping; endRun clears it.
  /// </summary>
  bool _stageNotEnded;

  // stats
  int _coins_picked;
  int _mgt_picked;
  int _bst_picked;
  /// <summary>
  /// Count consumables named cbst and wing that were used this run.
  /// </summary>
  int _boost_used;
  int _wing_used;
  /// <summary>
  /// Auto-resurrections this run; stage 11.02 needs at least one.
  /// </summary>
  int _autoRes;
  #endregion Fields

  #region Static methods
  public static StageInfoController GetInstance() {
    return _instance;
  }
  #endregion Static methods

  #region Properties
  public string CurrentMission {
    get {
      return _currentMission;
    }
  }
  public int CurrentCoinsPicked {
    get {
      return _coins_picked;
    }
  }
  public int CurrentMagnetPicked {
    get {
      return _mgt_picked;
    }
  }
  public int CurrentBstPicked {
    get {
      return _bst_picked;
    }
  }
  #endregion Properties

  #region ev cb
  // stats
  void ev_coinEvent(CoinController.CoinValue coinValue, Vector3 worldPos) {
    // Every coin pickup counts once whatever its value; stages 4.01 and 4.02 need this to stay
    // zero.
    _coins_picked++;
  }
  void ev_powerupEvent(PowerupsController.PowerupType powerupType, Vector3 worldPos) {
    // Only magnet and boost pickups are counted; other powerup types change nothing.
    switch (powerupType) {
      case PowerupsController.PowerupType.Magnet:
        _mgt_picked++;
        break;
      case PowerupsController.PowerupType.Boost:
        _bst_picked++;
        break;
    }
  }
  void ev_consumableUsed(string name) {
    // Names other than cbst and wing are ignored.
    switch (name) {
      case "cbst":
        _boost_used++;
        break;
      case "wing":
        _wing_used++;
        break;
    }
  }
  void ev_autoRes() {
    _autoRes++;
  }
  #endregion ev cb

  #region MonoBehaviour methods
  public void Awake() {
    // loadStageInfo reads AccountController data, so that controller must already be set up when
    // this Awake runs.
    _instance = this;
    loadStageInfo();
    GameController.OnPrepareRun += prepareRun;
    MenuController.OnStageSelected += setMission;
    GameController.OnEndRun += endRun;
    CoinController.CoinEvent += ev_coinEvent;
    PowerupsController.PowerupEvent += ev_powerupEvent;
    StageController.OnConsumableUsed += ev_consumableUsed;
    GameController.OnRestartRun += initStatsOnRestart;
    GameController.OnPrepareShowStageResult += checkMissionEndStage;
    GameController.OnAutoRes += ev_autoRes;

    AchievementController.GetInstance().storeMissionData();
    AchievementController.GetInstance().storeRewardedAchievementIds();

    _stageNotEnded = false;
  }
  /// <summary>
  /// Removes every handler Awake added, so the static events keep no reference to a destroyed
  /// controller.
  /// </summary>
  void OnDestroy() {
    GameController.OnPrepareRun -= prepareRun;
    MenuController.OnStageSelected -= setMission;
    GameController.OnEndRun -= endRun;
    CoinController.CoinEvent -= ev_coinEvent;
    PowerupsController.PowerupEvent -= ev_powerupEvent;
    StageController.OnConsumableUsed -= ev_consumableUsed;
    GameController.OnRestartRun -= initStatsOnRestart;
    GameController.OnPrepareShowStageResult -= checkMissionEndStage;
    GameController.OnAutoRes -= ev_autoRes;
  }
  #endregion MonoBehaviour methods

  #region load save
  /// <summary>
  /// Editor context-menu action that writes this built-in list to the configured file; nothing in
  /// this class calls it. Every multiplier in the list is 1, so each cleared stage from it adds one
  /// to getMultiplier.
  /// </summary>
  [ContextMenu("save stage info")]
  private void initStageInfo() {
    List<StageInfo> infoList = new List<StageInfo> {
      new StageInfo("1", 1f, 1, 1),
      new StageInfo("2", 1.1f, 1, 1),
      new StageInfo("3", 1.2f, 1, 1),
      new StageInfo("4", 1.3f, 1, 1),
      new StageInfo("4.01", 1.3f, 1, 2),
      new StageInfo("4.02", 1.3f, 1, 3),
      new StageInfo("5", 1.4f, 1, 1),
      new StageInfo("5.01", 1.4f, 1, 2),
      new StageInfo("6", 1.5f, 1, 1),
      new StageInfo("6.01", 1.5f, 1, 2),
      new StageInfo("7", 1.6f, 1, 1),
      new StageInfo("7.01", 1.6f, 1, 2),
      new StageInfo("7.02", 1.6f, 1, 3),
      new StageInfo("8", 1.7f, 1, 1),
      new StageInfo("8.01", 1.7f, 1, 1),
      new StageInfo("8.02", 1.7f, 1, 1),
      new StageInfo("9", 1.8f, 1, 1),
      new StageInfo("9.01", 1.8f, 1, 2),
      new StageInfo("9.02", 1.8f, 1, 3),
      new StageInfo("10", 1.9f, 1, 1),
      new StageInfo("10.01", 1.9f, 1, 2),
      new StageInfo("10.02", 1.9f, 1, 3),
      new StageInfo("EX1", 2.5f, 1, 20),
      new StageInfo("11", 2.0f, 1, 1),
      new StageInfo("11.01", 2.0f, 1, 2),
      new StageInfo("11.02", 2.0f, 1, 3),
      new StageInfo("12", 2.1f, 1, 1),
      new StageInfo("12.01", 2.1f, 1, 2),
      new StageInfo("12.02", 2.1f, 1, 3),
      new StageInfo("13", 2.2f, 1, 1),
      new StageInfo("13.01", 2.2f, 1, 2),
      new StageInfo("13.02", 2.2f, 1, 3),
      new StageInfo("14", 2.3f, 1, 1),
      new StageInfo("14.01", 2.3f, 1, 2),
      new StageInfo("14.02", 2.3f, 1, 3),
      new StageInfo("15", 2.4f, 1, 1),
      new StageInfo("16", 2.5f, 1, 1),
      new StageInfo("17", 2.6f, 1, 1),
      new StageInfo("18", 2.7f, 1, 1),
      new StageInfo("19", 2.8f, 1, 1)
    };

    ESXMLSerializer.Serialize<List<StageInfo>>(_config.fileName, infoList);
  }
  private void loadStageInfo() {
    // A missing resource makes the cast yield null and the .text access throw.
    List<StageInfo> infoList = ESXMLSerializer.Deserialize2<List<StageInfo>>(((TextAsset)Resources.Load(_config.fileName, typeof(TextAsset))).text);
    
    // cleanup
    _stageInfos.Clear();
    _stageStatus.Clear();

    foreach (StageInfo info in infoList) {
      // Add throws on a duplicate ID, so IDs in the file must be unique; each stage starts locked
      // and uncleared until the stored values below are applied.
      _stageInfos.Add(info.ID, info);
      _stageStatus.Add(info.ID, new StageStatus());
    }

    //set status
    for (int i=0; i < AccountController.GetInstance().Data.s.Length; i++) {
      // Index 0 of each stored array stands for EX1 and index i for stage i, so s_1[4] maps to
      // 4.01 and s_2[0] to EX1.02, which has no table entry and is skipped.
      string stageKey = i != 0 ? (i).ToString() : "EX1";
      setStageInfo(stageKey, AccountController.GetInstance().Data.s[i]);
    }
    for (int i=0; i < AccountController.GetInstance().Data.s_1.Length; i++) {
      string stageKey = (i != 0 ? (i).ToString() : "EX1") + ".01";
      setStageInfo(stageKey, AccountController.GetInstance().Data.s_1[i]);
    }
    for (int i=0; i < AccountController.GetInstance().Data.s_2.Length; i++) {
      string stageKey = (i != 0 ? (i).ToString() : "EX1") + ".02";
      setStageInfo(stageKey, AccountController.GetInstance().Data.s_2[i]);
    }
  }
  /// <summary>
  /// Decodes one stored value: 2 means cleared and unlocked, 1 unlocked only, anything else locked;
  /// keys not in the table are ignored.
  /// </summary>
  private void setStageInfo(string key, int val) {
    if (_stageInfos.ContainsKey(key)) {
      if(val == 2) {
        _stageStatus[key].cleared = true;
        _stageStatus[key].unlocked = true;
      }
      else if(val == 1) {
        _stageStatus[key].cleared = false;
        _stageStatus[key].unlocked = true;
      }
      else {
        _stageStatus[key].cleared = false;
        _stageStatus[key].unlocked = false;
      }
    }
  }
  #endregion load save

  // functions
  #region proper functions
  public StageInfo getStageInfo(string id) {
    if (!_stageInfos.ContainsKey(id)) {
      return null;
    }
    return _stageInfos[id];
  }
  /// <summary>
  /// Returns the live dictionary, so a caller's changes alter this controller's data.
  /// </summary>
  public Dictionary<string, StageInfo> getAllStageInfos() {
    return _stageInfos;
  }
  public StageStatus getStageStatus(string id) {
    if (!_stageStatus.ContainsKey(id)) {
      return null;
    }
    return _stageStatus[id];
  }
  public Dictionary<string, StageStatus> getAllStageStatus() {
    return _stageStatus;
  }

	///<summary>
	/// Sets the Stage to play
	/// </summary>
  public void setMission(string missionId) {
    _currentMission = missionId;
  }

  private void initStats() {
    _coins_picked = _mgt_picked = _bst_picked = _boost_used = _wing_used = _autoRes = 0;
  }

  /// <summary>
  /// Unlike initStats this leaves _boost_used as it is, so boosts used before a restart still count
  /// toward 9.01 and 14.02.
  /// </summary>
  private void initStatsOnRestart() {
    // already initialized with override values anyway
    _coins_picked = _mgt_picked = _bst_picked = _wing_used = _autoRes = 0;
  }

  /// <summary>
  /// Tutorial and propellor modes return right after the counters are reset, without touching the
  /// mission flags.
  /// </summary>
  private void prepareRun() {
    initStats();

    if (GameController.GetInstance().mode == GameMode.Tutorial ||
    GameController.GetInstance().mode == GameMode.Propellor) {
      return;
    }

    // _currentMission must be a key in the status table; an unset or unknown ID throws here.
    if (_stageStatus[_currentMission].cleared) {
      _missionActive = false;
    }
    else {
      _missionActive = true;
      if (checkMissionPrerequisite()) {
        _stageNotEnded = true;
        // Stopping earlier coroutines first means only one poll runs, even if a loop from a
        // previous run is still waiting.
        StopAllCoroutines();
        StartCoroutine(pollCheckMission(1f));
      }
      else {
        _missionActive = false;
      }
    }

    // init other variables
    _pendingClear = false;
  }

  private void endRun() {
    // The poll loop sees this at its next wake-up and exits; a goal reached after its last check
    // is still caught by completedMissionThisRun.
    _stageNotEnded = false;
  }

  /// <summary>
  /// Gives the run's result: false without an active mission, true once a clear is pending,
  /// otherwise a fresh check of the goal.
  /// </summary>
  public bool completedMissionThisRun() {
    if (!_missionActive) {
      return false;
    }
    if (_pendingClear) {
      return true;
    }
    return checkMission();
  }

  /// <summary>
  /// Judges the current stage's goal from live run data: distance and other stats from
  /// StageController, score from getOriginalScore, and this class's counters. IDs without a case,
  /// such as 13.01, 13.02 and 14.01, return false here and are judged only in checkMissionEndStage.
  /// </summary>
  private bool checkMission() {
    switch (_currentMission) {
      case "1":
        if (StageController.GetInstance().QueryAndUpdateStat(StageStatType.Dist) >= 1500f) {
          return true;
        }
        break;
      case "2":
        if (GameController.GetInstance().getOriginalScore() >= 5000) {
          return true;
        }
        break;
      case "3":
        if (StageController.GetInstance().QueryAndUpdateStat(StageStatType.Dist) >= 3000f) {
          return true;
        }
        break;
      case "4":
        if (GameController.GetInstance().getOriginalScore() >= 3000) {
          return true;
        }
        break;
      case "4.01":
        if (StageController.GetInstance().QueryAndUpdateStat(StageStatType.Dist) >= 1500f &&
            _coins_picked == 0) {
          return true;
        }
        break;
      case "4.02":
        if (StageController.GetInstance().QueryAndUpdateStat(StageStatType.Dist) >= 4500f &&
            _coins_picked == 0) {
          return true;
        }
        break;
      case "5":
        if (StageController.GetInstance().QueryAndUpdateStat(StageStatType.Dist) >= 4500f) {
          return true;
        }
        break;
      case "5.01":
        if (_wing_used >= 2) {
          return true;
        }
        break;
      case "6":
        if (GameController.GetInstance().getOriginalScore() >= 120000) {
          return true;
        }
        break;
      case "6.01":
        if (_mgt_picked >= 2) {
          return true;
        }
        break;
      case "7":
        if (StageController.GetInstance().QueryAndUpdateStat(StageStatType.Dist) >= 6000f) {
          return true;
        }
        break;
      case "7.01":
        if (_bst_picked >= 2) {
          return true;
        }
        break;
      case "7.02":
        if (StageController.GetInstance().QueryAndUpdateStat(StageStatType.Dist) >= 7500f) {
          return true;
        }
        break;
      case "8":
        if (GameController.GetInstance().getOriginalScore() >= 250000) {
          return true;
        }
        break;
      case "8.01":
        if (StageController.GetInstance().QueryAndUpdateStat(StageStatType.Dist) >= 7500f) {
          return true;
        }
        break;
      case "8.02":
        if (_mgt_picked >= 5) {
          return true;
        }
        break;
      case "9":
        if (StageController.GetInstance().QueryAndUpdateStat(StageStatType.Dist) >= 9000f) {
          return true;
        }
        break;
      case "9.01":
        // All three must hold at once: at least one boost consumable used, 700 or more in the
        // CS_Bst stat, and 700 or more distance.
        if (_boost_used >= 1 && 
            StageController.GetInstance().QueryAndUpdateStat(StageStatType.CS_Bst) >= 700f &&
            StageController.GetInstance().QueryAndUpdateStat(StageStatType.Dist) >= 700f) {
          return true;
        }
        break;
      case "9.02":
        if (GameController.GetInstance().getOriginalScore() >= 400000) {
          return true;
        }
        break;
      case "10":
        if (GameController.GetInstance().getOriginalScore() >= 680000) {
          return true;
        }
        break;
      case "10.01":
        if (_wing_used >= 4 &&
            StageController.GetInstance().QueryAndUpdateStat(StageStatType.Dist) >= 9000f) {
          return true;
        }
        break;
      case "10.02":
        if (_bst_picked >= 5) {
          return true;
        }
        break;
      case "EX1":
        if (StageController.GetInstance().QueryAndUpdateStat(StageStatType.Dist) >= 18000f) {
          return true;
        }
        break;
      case "11":
        if (StageController.GetInstance().QueryAndUpdateStat(StageStatType.Dist) >= 12000f) {
          return true;
        }
        break;
      case "11.01":
        if (StageController.GetInstance().QueryAndUpdateStat(StageStatType.Dist) >= 12000f) {
          return true;
        }
        break;
      case "11.02":
        if (StageController.GetInstance().QueryAndUpdateStat(StageStatType.Dist) >= 12000f &&
            _autoRes >= 1) {
          return true;
        }
        break;
      case "12":
        if (GameController.GetInstance().getOriginalScore() >= 1320000) {
          return true;
        }
        break;
      case "12.01":
        if (StageController.GetInstance().QueryAndUpdateStat(StageStatType.Dist) >= 13500f) {
          return true;
        }
        break;
      case "12.02":
        if (StageController.GetInstance().QueryAndUpdateStat(StageStatType.Dist) >= 13500f) {
          return true;
        }
        break;
      case "13":
        if (StageController.GetInstance().QueryAndUpdateStat(StageStatType.Dist) >= 15000f) {
          return true;
        }
        break;
      case "14":
        if (GameController.GetInstance().getOriginalScore() >= 2000000) {
          return true;
        }
        break;
      case "14.02":
        if (StageController.GetInstance().QueryAndUpdateStat(StageStatType.CS_Bst) >= 1300f &&
            StageController.GetInstance().QueryAndUpdateStat(StageStatType.Dist) >= 14000f &&
            _boost_used >= 1) {
          return true;
        }
        break;
      case "15":
        if (StageController.GetInstance().QueryAndUpdateStat(StageStatType.Dist) >= 18000f) {
          return true;
        }
        break;
      case "16":
        if (GameController.GetInstance().getOriginalScore() >= 3000000) {
          return true;
        }
        break;
      case "17":
        if (StageController.GetInstance().QueryAndUpdateStat(StageStatType.Dist) >= 24000f) {
          return true;
        }
        break;
      case "18":
        if (GameController.GetInstance().getOriginalScore() >= 5000000) {
          return true;
        }
        break;
      case "19":
        if (StageController.GetInstance().QueryAndUpdateStat(StageStatType.Dist) >= 10000f) {
          return true;
        }
        break;
    }

    return false;
  }

  /// <summary>
  /// Checks the loadout when the run starts; stages without a case pass. For example 12.01 fails
  /// with two activated consumables and passes with three, while 9.02, 12.02 and EX1 fail if any
  /// consumable is active or any equipment is set, and EX1 also needs character number 1.
  /// </summary>
  private bool checkMissionPrerequisite() {
    switch (_currentMission) {
      case "7.02":
        if (string.IsNullOrEmpty(AccountController.GetInstance().Data.equID)) {
          return false;
        }
        break;
      case "8.01":
        if (GameController.GetInstance().getActivatedConsumables().Count < 1) {
          return false;
        }
        break;
      case "9.02":
        if (GameController.GetInstance().getActivatedConsumables().Count > 0 ||
            !string.IsNullOrEmpty(AccountController.GetInstance().Data.equID)) {
          return false;
        }
        break;
      case "EX1":
        if (GameController.GetInstance().getActivatedConsumables().Count > 0 ||
            !string.IsNullOrEmpty(AccountController.GetInstance().Data.equID) ||
            Values.CharNum(AccountController.GetInstance().Data.charID) != 1) {
          return false;
        }
        break;
      case "11.01":
        if (GameController.GetInstance().getActivatedConsumables().Count < 2) {
          return false;
        }
        break;
      case "11.02":
        if (Values.EquNum(AccountController.GetInstance().Data.equID) != 9) {
          return false;
        }
        break;
      case "12.01":
        if (GameController.GetInstance().getActivatedConsumables().Count < 3) {
          return false;
        }
        break;
      case "12.02":
        if (GameController.GetInstance().getActivatedConsumables().Count > 0 ||
            !string.IsNullOrEmpty(AccountController.GetInstance().Data.equID)) {
          return false;
        }
        break;
      case "14.01":
        if (GameController.GetInstance().UserLevelThisRun < 30) {
          return false;
        }
        break;
    }

    return true;
  }

  /// <summary>
  /// Called as the stage result is prepared; it judges some goals by end-of-run totals such as
  /// getTotalScore rather than the original score. 13.01 and 14.01 need the final distance inside a
  /// narrow window: 8750 passes for 13.01, 8801 does not.
  /// </summary>
  private void checkMissionEndStage() {
    if (!_missionActive) {
      return;
    }
    bool needExecuteClear = false;
    switch (_currentMission) {
      case "2":
        needExecuteClear = GameController.GetInstance().getTotalScore() >= 5000;
        break;
      case "4":
        needExecuteClear = GameController.GetInstance().getTotalScore() >= 3000;
        break;
      case "6":
        needExecuteClear = GameController.GetInstance().getTotalScore() >= 120000;
        break;
      case "8":
        needExecuteClear = GameController.GetInstance().getTotalScore() >= 250000;
        break;
      case "9.02":
        needExecuteClear = GameController.GetInstance().getTotalScore() >= 400000;
        break;
      case "10":
        needExecuteClear = GameController.GetInstance().getTotalScore() >= 680000;
        break;
      case "12":
        needExecuteClear = GameController.GetInstance().getTotalScore() >= 1320000;
        break;
      case "13.01":
        needExecuteClear = StageController.GetInstance().QueryAndUpdateStat(StageStatType.Dist) >= 8700 &&
            StageController.GetInstance().QueryAndUpdateStat(StageStatType.Dist) <= 8800;
        break;
      case "13.02":
        needExecuteClear = GameController.GetInstance().getTotalGold() >= 3000;
        break;
      case "14":
        needExecuteClear = GameController.GetInstance().getTotalScore() >= 2000000;
        break;
      case "14.01":
        needExecuteClear = StageController.GetInstance().QueryAndUpdateStat(StageStatType.Dist) >= 9800 &&
            StageController.GetInstance().QueryAndUpdateStat(StageStatType.Dist) <= 9900;
        break;
      case "16":
        needExecuteClear = GameController.GetInstance().getTotalScore() >= 3000000;
        break;
      case "18":
        needExecuteClear = GameController.GetInstance().getTotalScore() >= 5000000;
        break;
    }

    // Only marks the clear pending and notifies; the stored status changes when
    // updateStageInfoSetRData runs.
    if (needExecuteClear) {
      _pendingClear = true;
      if (OnPostStageClear != null) {
        OnPostStageClear(_currentMission);
      }
    }
  }

  /// <summary>
  /// Checks the goal every waitTime seconds while the run lasts and skips checks while the game is
  /// not playing; the first success raises OnStageClear, marks the clear pending and ends the loop.
  /// </summary>
  IEnumerator pollCheckMission(float waitTime) {
    while (_stageNotEnded) {
      yield return new WaitForSeconds(waitTime);
      // pause check
      if (GameController.GetCurrentGameState() != GameController.gameState.playing) {
        continue;
      }
      if (checkMission()) {
        if (OnStageClear != null) {
				OnStageClear(_currentMission);
        }
        _pendingClear = true;
        break;
      }
    }
  }

  /// <summary>
  /// Encodes each status with the same codes loadStageInfo reads and picks the array by the ID's
  /// suffix: a cleared 7.02 writes 2 into s_2[7], and EX1 writes into s[0]. Each array must be long
  /// enough for the stage numbers it receives.
  /// </summary>
  private void updateStageRData() {
    foreach (KeyValuePair<string, StageStatus> kvp in _stageStatus) {
      int index = getStageNum(kvp.Key);
      int val = 0;
      if (kvp.Value.cleared) { // cleared
        val = 2;
      }
      else if (kvp.Value.unlocked) { // unlocked
        val = 1;
      }
      else { // locked
        val = 0;
      }
      if (!isSubStage(kvp.Key)) {
        AccountController.GetInstance().Data.s[index] = (byte) val;
      }
      else if (getStageSubNum(kvp.Key) == 1) {
        AccountController.GetInstance().Data.s_1[index] = (byte) val;
      }
      else if (getStageSubNum(kvp.Key) == 2) {
        AccountController.GetInstance().Data.s_2[index] = (byte) val;
      }
    }
  }

  /// <summary>
  /// Throws for an unknown key; otherwise rewrites all account arrays straight away.
  /// </summary>
  public void unlockStage(string key) {
    _stageStatus[key].unlocked = true;
    updateStageRData();
  }

  /// <summary>
  /// Commits a pending clear: marks the current stage cleared, unlocks its follow-ups, then
  /// rewrites the account arrays; without a pending clear nothing changes. Stages 15 to 18 unlock
  /// only the next main stage, and sub-stages, EX1 and 19 unlock nothing.
  /// </summary>
  public void updateStageInfoSetRData() {
    if (_pendingClear) {
      _stageStatus[_currentMission].cleared = true;

      switch (_currentMission) {
        case "1":
          _stageStatus["2"].unlocked = true;
          break;
        case "2":
          _stageStatus["3"].unlocked = true;
          break;
        case "3":
          _stageStatus["4"].unlocked = true;
          break;
        case "4":
          _stageStatus["5"].unlocked = true;
          _stageStatus["4.01"].unlocked = true;
          _stageStatus["4.02"].unlocked = true;
          break;
        case "5":
          _stageStatus["5.01"].unlocked = true;
          _stageStatus["6"].unlocked = true;
          break;
        case "6":
          _stageStatus["7"].unlocked = true;
          _stageStatus["6.01"].unlocked = true;
          break;
        case "7":
          _stageStatus["8"].unlocked = true;
          _stageStatus["7.01"].unlocked = true;
          _stageStatus["7.02"].unlocked = true;
          break;
        case "8":
          _stageStatus["9"].unlocked = true;
          _stageStatus["8.01"].unlocked = true;
          _stageStatus["8.02"].unlocked = true;
          break;
        case "9":
          _stageStatus["10"].unlocked = true;
          _stageStatus["9.01"].unlocked = true;
          _stageStatus["9.02"].unlocked = true;
          break;
        case "10":
          _stageStatus["11"].unlocked = true;
          _stageStatus["10.01"].unlocked = true;
          _stageStatus["10.02"].unlocked = true;
          break;
      	case "11":
      		_stageStatus["12"].unlocked = true;
      		_stageStatus["11.01"].unlocked = true;
      		_stageStatus["11.02"].unlocked = true;
      		break;
      	case "12":
      		_stageStatus["13"].unlocked = true;
      		_stageStatus["12.01"].unlocked = true;
      		_stageStatus["12.02"].unlocked = true;
      		break;
      	case "13":
      		_stageStatus["14"].unlocked = true;
      		_stageStatus["13.01"].unlocked = true;
      		_stageStatus["13.02"].unlocked = true;
      		break;
      	case "14":
      		_stageStatus["15"].unlocked = true;
      		_stageStatus["14.01"].unlocked = true;
      		_stageStatus["14.02"].unlocked = true;
      		break;
      	case "15":
      		_stageStatus["16"].unlocked = true;
      		break;
      	case "16":
      		_stageStatus["17"].unlocked = true;
      		break;
      	case "17":
      		_stageStatus["18"].unlocked = true;
      		break;
      	case "18":
      		_stageStatus["19"].unlocked = true;
      		break;
      }
      
      updateStageRData();
    }
  }

  /// <summary>
  /// Adds the multiplier of every cleared stage to the configured start value; with start 0 and
  /// three cleared stages of multiplier 1 the result is 3.
  /// </summary>
  public int getMultiplier() {
    int mul = _config.startMultiplier;
    foreach (KeyValuePair<string, StageStatus> kvp in _stageStatus) {
      if (kvp.Value.cleared) {
        mul += getMultiplierForStage(kvp.Key);
      }
    }
    return mul;
  }

  /// <summary>
  /// False as soon as any uncleared stage is found; an uncleared EX1 counts only when countEx1 is
  /// true.
  /// </summary>
  public bool isAllStageCompleted(bool countEx1) {
    bool complete = true;
    foreach (KeyValuePair<string, StageStatus> kvp in _stageStatus) {
      if (kvp.Value.cleared == false) {
        if (kvp.Key == "EX1") {
          if (countEx1) {
            complete = false;
            break;
          }
          else {
            // ignore not completion of ex1 stage
            continue;
          }
        }
        else {
          complete = false;
          break;
        }
      }
    }
    return complete;
  }

  /// <summary>
  /// Unlike getStageInfo, an unknown ID throws here instead of returning null.
  /// </summary>
  public int getMultiplierForStage(string id) {
    return _stageInfos[id].multiplier;
  }
  public string getMissionDesc(string id) {
    return Strings.StageDesc(id);
  }
  public int getGemReward(string id) {
    return _stageInfos[id].gemReward;
  }
  public bool isCurrentMissionCleared() {
    return _stageStatus[_currentMission].cleared;
  }

  /// <summary>
  /// Main number of an ID: 10.02 gives 10, EX1 gives 0, 7 gives 7; any other non-numeric ID throws
  /// from int.Parse.
  /// </summary>
  public int getStageNum(string id) {
    // substage checks
    if (id.Contains(".")) {
      return int.Parse(id.Split('.')[0]);
    }

    if (id == "EX1") {
      return 0;
    }

    return int.Parse(id);
  }

  public int getStageSubNum(string id) {
    // substage checks
    if (!id.Contains(".")) {
      return -1;
    }

    // The leading zero is trimmed before parsing, so .01 gives 1 and .02 gives 2; a suffix of only
    // zeros leaves an empty string, which int.Parse rejects.
    return int.Parse(id.Split('.')[1].TrimStart('0'));
  }

  public bool isSubStage(string id) {
    return id.Contains(".");
  }

  /// <summary>
  /// Returns 0 for every ID.
  /// </summary>
  public float getStageExpValue(string id) {
    return 0f;
  }

  /// <summary>
  /// Unlocks every stage, skipping EX1 only when includeHidden is false, then rewrites the account
  /// arrays; cleared flags stay as they were.
  /// </summary>
  public void unlockAllStages(bool includeHidden=true) {
    foreach (KeyValuePair<string, StageStatus> kvp in _stageStatus) {
      // ignore EX1 stage
      if (kvp.Key == "EX1" && !includeHidden) {
        continue;
      }
      kvp.Value.unlocked = true;
    }
    updateStageRData();
  }
  #endregion proper functions
}
