/*
 * Tracks player progress counters and awards each achievement once, turning the award into a
 * mailbox reward. Account, stage, character and equipment data are read through
 * storeRewardedAchievementIds, storeMissionData, storeCharacterData and storeEquipmentData. When
 * both the mission and character data are stored, loadProfiles reads the profile list from
 * resources and caps its targets. After that, static game events bump the counters and call
 * validateAchievements for the matching type. That method compares getAchievementProgress against
 * 1 and calls rewardAchievement. Rewarded ids live in a set for lookups and in the account's
 * comma-separated string for saving.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class AchievementController
{
	/// <summary>
	/// Raised after an achievement's mail has been queued, with the profile that was rewarded.
	/// </summary>
	public static Action<AchievementProfile> OnAchievementRewarded;
	/// <summary>
	/// Stays empty until loadProfiles runs, so validateAchievements awards nothing before both the
	/// stage and the character data are stored.
	/// </summary>
	private List<AchievementProfile> _achievementProfiles = new List<AchievementProfile>();
	private const string PATH_ACHIEVEMENT_PROFILES = "settings.unity3d/achievement_profile_info";
	/// <summary>
	/// In-memory copy of the account's rewarded id string, used for lookups; rewardAchievement adds
	/// to both so they stay in step.
	/// </summary>
	private HashSet<string> _rewardedAchievementIds = new HashSet<string>();
	/// <summary>
	/// Last stage id counted by onStageClear; onPostStageClear compares against it so one clear of
	/// a stage is not counted twice.
	/// </summary>
	private string _lastClearedStageId = string.Empty;
	/// <summary>
	/// These counters are the progress values compared against profile targets: the store methods
	/// seed them and the event handlers increment them.
	/// </summary>
	private int _numClearedMissions;
	private int _numPurchasedChar;
	private int _numMaxLvlChar;
	private int _numMaxLvlEq;
	/// <summary>
	/// loadProfiles needs both flags; whichever of storeMissionData or storeCharacterData finishes
	/// second triggers it.
	/// </summary>
	private bool _isStageInfoControllerReady;
	private bool _isCharactersControllerReady;

	private static AchievementController _Instance; // singleton;

	/// <summary>
	/// The constructor is private, so the only instance comes from GetInstance, and its event
	/// subscriptions last until destroy removes them.
	/// </summary>
	private AchievementController()
	{
		StageInfoController.OnStageClear += onStageClear;
		StageInfoController.OnPostStageClear += onPostStageClear;
		RAD.OnGoldSubtractedDelegate += onGoldSubtracted;
		GameController.OnLvlUp += onPlayerLevelUp;
		CharactersController.OnCharUnlocked += onCharUnlocked;
		CharactersController.OnCharLvlUp += onCharLvlUp;
		EquipmentsController.OnEquLvlUp += onEquipLvlUp;
	}

	public int getAchievementProfileCount()
	{
		return _achievementProfiles.Count;
	}

	public AchievementProfile getAchievementProfileAt(int index)
	{
		return _achievementProfiles[index];
	}

	public static AchievementController GetInstance()
	{
		if(_Instance == null)
		{
			_Instance = new AchievementController();
		}
		return _Instance;
	}

	/// <summary>
	/// Unsubscribes from every event hooked in the constructor so the discarded instance stops
	/// receiving them.
	/// </summary>
	public void destroy()
	{
		StageInfoController.OnStageClear -= onStageClear;
		StageInfoController.OnPostStageClear -= onPostStageClear;
		RAD.OnGoldSubtractedDelegate -= onGoldSubtracted;
		GameController.OnLvlUp -= onPlayerLevelUp;
		CharactersController.OnCharUnlocked -= onCharUnlocked;
		CharactersController.OnCharLvlUp -= onCharLvlUp;
		EquipmentsController.OnEquLvlUp -= onEquipLvlUp;

		// After this the instance can no longer be used, so GetInstance makes a new one.
		_achievementProfiles = null;
		_rewardedAchievementIds = null;
		_Instance = null;
	}

	public void storeRewardedAchievementIds()
	{
		// Splitting an empty stored string gives one empty entry, which is added to the set as
		// well.
		string[] ids = AccountController.GetInstance().Data.rewardedAchievementIds.Split(',');
		foreach(string id in ids)
		{
			_rewardedAchievementIds.Add(id);
		}
	}

	public void storeMissionData()
	{
		// Seeds the cleared-stage counter with each stage whose stored status is marked cleared.
		Dictionary<string, StageStatus> allStageStatus = StageInfoController.GetInstance().getAllStageStatus();
		foreach(KeyValuePair<string, StageStatus> kvp in allStageStatus)
		{
			if(kvp.Value.cleared)
			{
				_numClearedMissions++;
			}
		}

		_isStageInfoControllerReady = true;

		if(_isCharactersControllerReady)
		{
			loadProfiles();
		}
	}

	public void storeCharacterData()
	{
		List<string> ownedChars = AccountController.GetInstance().getAllOwnedChars();
		// With only the default character owned, the count is 1 and this gives 0 purchases.
		_numPurchasedChar = ownedChars.Count - 1; // Don't count default character

		foreach(string charId in ownedChars)
		{
			if(CharactersController.GetInstance().isCharMaxLvl(charId))
			{
				_numMaxLvlChar++;
			}
		}

		_isCharactersControllerReady = true;

		if(_isStageInfoControllerReady)
		{
			loadProfiles();
		}
	}

	/// <summary>
	/// Equipment data does not gate loadProfiles; it only seeds the max-level equipment counter.
	/// </summary>
	public void storeEquipmentData()
	{
		List<string> ownedEqus = AccountController.GetInstance().getAllOwnedEqus();

		foreach(string id in ownedEqus)
		{
			if(EquipmentsController.GetInstance().isEquMaxLvl(id))
			{
				_numMaxLvlEq++;
			}
		}
	}

	private void loadProfiles()
	{
		// Replaces the list with profiles deserialized from the text asset loaded from resources
		// at PATH_ACHIEVEMENT_PROFILES.
		_achievementProfiles = ESXMLSerializer.Deserialize2<List<AchievementProfile>>(((TextAsset)Resources.Load(PATH_ACHIEVEMENT_PROFILES, typeof(TextAsset))).text);

		// Caps each target at what the game can offer so progress can reach 1. For example, a
		// clear-stage target of 50 with 30 stage infos becomes 30. TotalSpend and PlayerLevel
		// targets stay as loaded.
		for(int i=_achievementProfiles.Count-1; i>=0; i--)
		{
			switch(_achievementProfiles[i].type)
			{
			case AchievementDataType.ClearStageMission:
				_achievementProfiles[i].achievementValue = Mathf.Clamp(_achievementProfiles[i].achievementValue, 0,
					StageInfoController.GetInstance().getAllStageInfos().Count);
				break;
			case AchievementDataType.CharacterPurchase:
			case AchievementDataType.CharacterMaxLevel:
				_achievementProfiles[i].achievementValue = Mathf.Clamp(_achievementProfiles[i].achievementValue, 0, CharactersController.GetInstance().lastCharNum());
				break;
			case AchievementDataType.EquipmentMaxLevel:
				_achievementProfiles[i].achievementValue = Mathf.Clamp(_achievementProfiles[i].achievementValue, 0, Values.EquTotalNum());
				break;
			}
		}
	}

	/// <summary>
	/// Counts the clear and validates with needSave false, so any rewarded mail is added without an
	/// immediate save.
	/// </summary>
	private void onStageClear(string stageId)
	{
		_lastClearedStageId = stageId;
		_numClearedMissions++;
		validateAchievements(AchievementDataType.ClearStageMission, false);
	}

	/// <summary>
	/// Counts the clear here only if onStageClear has not already recorded this stage id. For
	/// example, a post-clear for stage s2 that follows a clear for s2 is ignored.
	/// </summary>
	private void onPostStageClear(string stageId)
	{
		if(_lastClearedStageId != stageId)
		{
			onStageClear(stageId);
		}
	}

	private void onGoldSubtracted(int amount)
	{
		// Accumulates spent gold in the account data, the value that TotalSpend progress reads.
		AccountController.GetInstance().Data.goldSpent += amount;
		validateAchievements(AchievementDataType.TotalSpend);
	}

	private void onPlayerLevelUp(int lvl, int newLvl, int gold, int gems)
	{
		validateAchievements(AchievementDataType.PlayerLevel);
	}

	private void onCharUnlocked(int charNum)
	{
		_numPurchasedChar++;
		validateAchievements(AchievementDataType.CharacterPurchase);
	}

	private void onCharLvlUp(int charNum, int lvl)
	{
		// Only a level-up that lands on max level increments the counter and triggers validation.
		if(CharactersController.GetInstance().isCharMaxLvl(Values.CharID(charNum, lvl)))
		{
			_numMaxLvlChar++;
			validateAchievements(AchievementDataType.CharacterMaxLevel);
		}
	}

	private void onEquipLvlUp(int equipNum, int lvl)
	{
		if(EquipmentsController.GetInstance().isEquMaxLvl(Values.EquID(equipNum, lvl)))
		{
			_numMaxLvlEq++;
			validateAchievements(AchievementDataType.EquipmentMaxLevel);
		}
	}

	public bool hasAchievementRewarded(string id)
	{
		return _rewardedAchievementIds.Contains(id);
	}

	/// <summary>
	/// A profile is rewarded when it matches the type, has not been rewarded yet and its progress
	/// reaches 1. The account is saved at most once per call, after the loop, and only if something
	/// was rewarded and needSave is true.
	/// </summary>
	public void validateAchievements(AchievementDataType updatedDataType, bool needSave = true)
	{
		bool hasRewarded = false;

		foreach(AchievementProfile profile in _achievementProfiles)
		{
			if(profile.type == updatedDataType &&
				!hasAchievementRewarded(profile.id) &&
				checkAchievementValueMet(profile))
			{
				rewardAchievement(profile, needSave);
				hasRewarded = true;
			}
		}

		if(needSave && hasRewarded)
		{
			AccountController.GetInstance().StartCoroutine(AccountController.GetInstance().saveData(0));
		}
	}

	public float getAchievementProgress(AchievementProfile achievementProfile)
	{
		float ratio = 0;

		switch(achievementProfile.type)
		{
		case AchievementDataType.ClearStageMission:
			// achievementValue is a float, so these are float divisions: 3 cleared stages against
			// a target of 10 gives 0.3.
			ratio = _numClearedMissions / achievementProfile.achievementValue;
			break;
		case AchievementDataType.TotalSpend:
			ratio = AccountController.GetInstance().Data.goldSpent/ achievementProfile.achievementValue;
			break;
		case AchievementDataType.PlayerLevel:
			// Level 1 counts as no progress: level 5 against a target of 10 gives 4 / 9, about
			// 0.44.
			ratio = (AccountController.GetInstance().Data.lvl - 1) / (achievementProfile.achievementValue - 1);
			break;
		case AchievementDataType.CharacterPurchase:
			ratio = _numPurchasedChar / achievementProfile.achievementValue;
			break;
		case AchievementDataType.CharacterMaxLevel:
			ratio = _numMaxLvlChar / achievementProfile.achievementValue;
			break;
		case AchievementDataType.EquipmentMaxLevel:
			ratio = _numMaxLvlEq / achievementProfile.achievementValue;
			break;
		}

		// Overshoot is clamped, so 12 against a target of 10 gives 1, which is all
		// checkAchievementValueMet needs; types without a case stay at 0.
		ratio = Mathf.Clamp(ratio, 0 , 1);
		return ratio;
	}

	public bool checkAchievementValueMet(AchievementProfile achievementProfile)
	{
		return getAchievementProgress(achievementProfile) >= 1;
	}

	/// <summary>
	/// Duplicate checks are left to callers such as validateAchievements. The id is appended to the
	/// saved string with a comma only when the string already has content, so a1 becomes a1,a2.
	/// </summary>
	public void rewardAchievement(AchievementProfile achievementProfile, bool needSave = true)
	{
		string achievementDataString = string.Empty;

		if(AccountController.GetInstance().Data.rewardedAchievementIds != string.Empty)
		{
			achievementDataString += ',';
		}

		achievementDataString += achievementProfile.id;

		AccountController.GetInstance().Data.rewardedAchievementIds += achievementDataString;
		_rewardedAchievementIds.Add(achievementProfile.id);

		// Load achievement to mailbox
		MailData mailData = new MailData(MailType.Achievement, achievementProfile.rewardType, achievementProfile.rewardValue);
		// The description is built after the id is recorded as rewarded, so a hidden achievement's
		// mail shows its real text instead of the hidden placeholder.
		mailData.extraData.Add(new KeyValuePair<string, string>("desc", GetInstance().getAchievementDesc(achievementProfile)));
		MailController.GetInstance().addMail(mailData, needSave);

		// Checked for null because the event may have no subscribers.
		if(OnAchievementRewarded != null)
		{
			OnAchievementRewarded(achievementProfile);
		}
	}

	public string getAchievementDesc(AchievementProfile achievementProfile)
	{
		// A hidden achievement shows a placeholder until it is rewarded or its target is met.
		if(achievementProfile.isHidden && !hasAchievementRewarded(achievementProfile.id) && !checkAchievementValueMet(achievementProfile))
		{
			return Localization.instance.Get("achievement_hidden");
		}

		switch(achievementProfile.type)
		{
		case AchievementDataType.ClearStageMission:
			return string.Format(Localization.instance.Get("achievement_completeStages"), achievementProfile.achievementValue);
		case AchievementDataType.TotalSpend:
			return string.Format(Localization.instance.Get("achievement_spendGold"), achievementProfile.achievementValue);
		case AchievementDataType.PlayerLevel:
			return string.Format(Localization.instance.Get("achievement_playerLevel"), achievementProfile.achievementValue);
		case AchievementDataType.CharacterPurchase:
			return string.Format(Localization.instance.Get("achievement_purchaseCharacters"), achievementProfile.achievementValue);
		case AchievementDataType.CharacterMaxLevel:
			return string.Format(Localization.instance.Get("achievement_charactersMaxLevel"), achievementProfile.achievementValue);
		case AchievementDataType.EquipmentMaxLevel:
			// loadProfiles caps this target at the equipment total, so a target equal to the total
			// selects the all-equipment text.
			if(achievementProfile.achievementValue < Values.EquTotalNum())
			{
				return string.Format(Localization.instance.Get("achievement_equipmentsMaxLevel"), achievementProfile.achievementValue);
			}
			else
			{
				return string.Format(Localization.instance.Get("achievement_allEquipmentsMaxLevel"), achievementProfile.achievementValue);
			}
		}

		// Returned for any type not handled in the switch.
		return "Unknown error";
	}
}
