/// <summary>
/// Top-level enums of the game. Several are written by name into XML data (stage_mod_info,
/// stage_reward_info, daily_*_info, achievement_profile_info, the RAD save), so renaming a member
/// breaks those files; orders that the code relies on are noted per enum.
/// </summary>

/// <summary>
/// What a MenuBtn does; ToString() is also the analytics event name.
/// </summary>
public enum MenuBtnType
{
	None,
	pop_view,
	app_quit,
	tutorial,
	guest_login,
	community_page,
	privacy_policy,
	customer_service,
	more_apps,
	offer,
	send_all,
	receive_all,
	energy_request,
	to_coins,
	to_gems,
	to_energy,
	to_option,
	to_invite,
	to_mail,
	to_gift,
	to_gift_draw,
	gift_draw,
	to_stage_select,
	to_stage_info,
	to_achievement,
	to_character,
	to_components,
	to_comp_info,
	to_collection,
	to_collection_info,
	to_equ,
	to_equ_info,
	to_skill,
	to_skill_info,
	to_draw_comp,
	to_draw_equ,
	to_tell,
	to_propeller,
	to_result,
	to_title_from_game,
	to_title_from_game_try,
	stage_confirm,
	stage_start,
	select_GA,
	select_item,
	purchase_upgrade,
	purchase_item,
	draw_booster,
	start_draw_booster,
	stop_draw_booster_spinner,
	start_draw_comp,
	start_draw_equ,
	game_pause,
	game_resume,
	game_resume_countdown,
	game_restart,
	game_quit,
	game_boost,
	game_wings,
	confirm_positive,
	confirm_positive_condition,
	confirm_negative,
	confirm_dialog,
	select_char,
	select_next_char,
	select_prev_char,
	unlock_char,
	unlock_char_comp,
	lv_char,
	lv_char_comp,
	lv_comp,
	select_comp,
	lv_equ,
	select_equ,
	unselect_equ,
	lv_skill,
	facebook_login,
	facebook_logout,
	facebook_login_and_post
}

/// <summary>
/// How MenuBtn parses its inspector string parameter.
/// </summary>
public enum MenuBtnPrmType { _string, _int, _float, _bool }

/// <summary>
/// Keys of MenuController's property table; only invalid is named in code (the debug console
/// parses the others by name, the property widgets name them in the inspector): a level, an
/// experience over the experience needed, a character sprite and a login flag.
/// </summary>
public enum UIPropertyType { invalid, lvl, exp, expNeeded, charSprite, loggedIn }

public enum GameMode { Story, Tutorial, Propellor, Guest }

/// <summary>
/// Every value gets a base and six modifier slots; names are parsed case-insensitively from
/// stage_mod_info.
/// </summary>
public enum StageStatType
{
	Dist,
	MaxDist,
	DistScore,
	CScore,
	Exp,
	Gold,
	Gold_Y,
	Gold_R,
	Gold_B,
	CS_Y,
	CS_R,
	CS_B,
	CS_Bst,
	Dur_Bst,
	Dur_BstDeath,
	Dur_Inv,
	Dur_Mgt,
	Dur_Res,
	Dur_WingCDAfterRes,
	Chance_Bst,
	Chance_BstDeath,
	Chance_Mgt,
	Chance_C_B,
	Chance_C_R,
	Chance_CSpawn,
	Chance_ObsIgnore,
	Chance_AutoRes
}

/// <summary>
/// StageRewardController.Awake gives index 3 a summing slot 2 (0), as resetMod does for the coin
/// and distance scores, so CoinScore sits at index 3.
/// </summary>
public enum StageRewardType { Gold, TotalScore, DistScore, CoinScore, GameExp, StageExp, TotalExp }

/// <summary>
/// (byte) of a value is a sent message's first data byte: 0 marks an energy request and
/// ReceiveInvite sends 6.
/// </summary>
public enum RequestMessageType
{
	RequestEnergy = 0,
	SendEnergy = 1,
	EnergyRespond = 2,
	ReceiveEnergy = 3,
	Invite = 4,
	Tell = 5,
	ReceiveInvite = 6,
	Gift = 7
}

public enum MailType { Achievement, DailyMission, Heart, Gift }

public enum MessageViewBtnType { Mail, DailyMission }

public enum AchievementDataType { ClearStageMission, TotalSpend, PlayerLevel, CharacterPurchase, CharacterMaxLevel, EquipmentMaxLevel }

public enum DailyMissionDataType { Distance, GoldPicked, MagnetPicked, FlyingBoosterPicked, ConsumableUsed, StartDash, ActivateWing, Draw, HeartSent }

/// <summary>
/// Same names as DailyMissionDataType; keys of the RAD session dictionaries, written by name.
/// </summary>
public enum GameSessionDataType { Distance, GoldPicked, MagnetPicked, FlyingBoosterPicked, ConsumableUsed, StartDash, ActivateWing, Draw, HeartSent }

public enum DailyRewardType { DrawCoupon, Exp50, Gem, GiftPoint, Gold, Gold50, Heart, Wing }

/// <summary>
/// (int) indexes RAD.se (bool[4]), so values stay within 0-3.
/// </summary>
public enum DailyEffectType { Exp50 = 0, Gold50 = 1, Wing = 2 }

public enum CellQueueType { Main, T_1, T_2 }

public enum RoadThemeSubSet { A, B }

/// <summary>
/// Field types of CoinTileEntry; no value is named in code.
/// </summary>
public enum CoinTileType { }

public enum TileRow { }

public enum UseOfTermBtnType { Confirm }

/// <summary>
/// Values are the character numbers whose skill they name (Values.CharSkillVal).
/// </summary>
public enum CharSkillType { Gold = 2, ScoreP = 7 }

/// <summary>
/// Values are the equipment numbers whose skill they name (Values.EquSkillVal).
/// </summary>
public enum EquSkillType { Gold = 2, Score = 11 }
