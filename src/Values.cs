using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Game constants and id helpers. Ids are "p_NN_LL" (character), "ps_NN_LL" (character
/// companion), "e_NN_LL" (equipment), "c_NN_LL" (component) and "s_NNN_LL" (skill; 101-107
/// belong to characters 1-7, 201-208 to equipment 1-8), numbers and levels zero-padded. A null
/// or empty id is an item not owned: its number and level read as 0.
/// </summary>
public static class Values
{
	public enum CS_TYPE { All_in_one, Boost, Color, Exp, Gold, Powerup, Score, Wing }
	/// <summary>
	/// Same order as GiftChanceAll.
	/// </summary>
	public enum GiftType { cs_bst, cs_color, cs_exp, cs_gold, cs_pu, cs_s, cs_wing, gold_1000, gold_1500, gold_2500, gold_5000, gold_7500, gem_1, gem_5, gem_10 }
	public enum RewardDataType { None, Gold, Gem, GiftPoint, Heart }
	/// <summary>
	/// 0 is the normal draw ("nrm_draw"), 1 the premium one.
	/// </summary>
	public enum DrawEquipmentType { Normal, Premium }

	#region ids
	static int IdPart(string id, int part) {
		if (string.IsNullOrEmpty(id)) return 0;
		return int.Parse(id.Split('_')[part]);
	}
	static string Id(string prefix, int num, string numFormat, int lvl) {
		return prefix + num.ToString(numFormat) + "_" + lvl.ToString("00");
	}

	public static int CharNum(string id) { return IdPart(id, 1); }
	public static int CharLvl(string id) { return IdPart(id, 2); }
	public static string CharID(int num, int lvl) { return Id("p_", num, "00", lvl); }
	/// <summary>
	/// Level of a companion id "ps_NN_LL".
	/// </summary>
	public static int CharCompLvl(string id) { return IdPart(id, 2); }

	public static int EquNum(string id) { return IdPart(id, 1); }
	public static int EquLvl(string id) { return IdPart(id, 2); }
	public static string EquID(int num, int lvl) { return Id("e_", num, "00", lvl); }
	public static string EquNextLvlId(string id) { return EquID(EquNum(id), EquLvl(id) + 1); }
	public static int EquMaxLvl() { return 10; }
	public static int EquTotalNum() { return 11; }
	/// <summary>
	/// Activated-item id of an equipment matched with its character; it starts with "e_" so that
	/// EquipmentsController removes it with the equipment ids. No table names these ids.
	/// </summary>
	public static string EquPairID(int num) { return "e_" + num.ToString("00") + "_pair"; }

	public static int CompNum(string id) { return IdPart(id, 1); }
	public static int CompLvl(string id) { return IdPart(id, 2); }
	public static string CompID(int num, int lvl) { return Id("c_", num, "00", lvl); }
	public static string CompNextLvlId(string id) { return CompID(CompNum(id), CompLvl(id) + 1); }

	public static int SkillNum(string id) { return IdPart(id, 1); }
	public static int SkillLvl(string id) { return IdPart(id, 2); }
	public static string SkillID(int num, int lvl) { return Id("s_", num, "000", lvl); }
	public static string SkillNextLvlId(string id) { return SkillID(SkillNum(id), SkillLvl(id) + 1); }
	/// <summary>
	/// Activated-item id of a daily effect: "se_" and the number of the skill that grants it
	/// (DailyRewardController's table: 106 Exp50, 107 Gold50, 207 Wing).
	/// </summary>
	public static string SkillEffID(DailyEffectType type) {
		switch (type) {
		case DailyEffectType.Exp50: return "se_106";
		case DailyEffectType.Gold50: return "se_107";
		case DailyEffectType.Wing: return "se_207";
		default: return string.Empty;
		}
	}

	/// <summary>
	/// "EX1" is 0 and a sub-stage such as "7.02" has the number of its main stage.
	/// </summary>
	public static int StageNum(string id) {
		if (id == "EX1") return 0;
		return int.Parse(id.Split('.')[0]);
	}

	/// <summary>
	/// Slot of the spinner for a drawn booster "d_06".."d_14" (DrawBoosterController), 0-8.
	/// </summary>
	public static int SpinIndex(string boosterId) { return int.Parse(boosterId.Substring(2, 2)) - 6; }
	#endregion

	#region grades
	// Price tiers in PriceController (characters, equipment and the skills of both) and the
	// component draw lists in DrawComponentsController.
	public static string CharGradeFromNum(int num) {
		if (num == 1) return "C";
		if (num == 2) return "B";
		if (num >= 3 && num <= 5) return "A";
		if (num == 6 || num == 7) return "S";
		return string.Empty;
	}
	/// <summary>
	/// Equipment 9-11 have no price rows and count as S.
	/// </summary>
	public static string EquGradeFromNum(int num) {
		if (num == 1) return "C";
		if (num == 2) return "B";
		if (num == 3 || num == 4) return "A";
		if (num >= 5 && num <= 11) return "S";
		return string.Empty;
	}
	public static string EquGrade(string id) { return EquGradeFromNum(EquNum(id)); }
	public static string CompGradeFromNum(int num) {
		if (num <= 3 || (num >= 12 && num <= 14)) return "C";
		if (num <= 5 || num == 15 || num == 16) return "B";
		if (num <= 9 || (num >= 17 && num <= 20)) return "A";
		return "S";
	}
	public static string SkillGradeFromNum(int num) {
		return num >= 200 ? EquGradeFromNum(num - 200) : CharGradeFromNum(num - 100);
	}
	static int GradeIndex(string grade) { return Mathf.Max(0, "CBAS".IndexOf(grade)); }
	#endregion

	#region multipliers and skills
	/// <summary>
	/// Score multiple of a character or equipment, summed into the coin and distance score
	/// multiplier: the grade index (C 0 .. S 3) plus the level.
	/// </summary>
	public static int CharMultiple(int num, int lvl) { return GradeIndex(CharGradeFromNum(num)) + lvl; }
	public static int EquMultiple(int num, int lvl) { return GradeIndex(EquGradeFromNum(num)) + lvl; }
	/// <summary>
	/// Score bonus of the player level (the multiplier shown is 1 plus this): 1% a level.
	/// </summary>
	public static float scoreFactorFromLvl(int lvl) { return lvl * 0.01f; }

	static readonly float[] equGold = { 3, 5, 7, 9, 11, 13, 16, 19, 22, 25 };
	static readonly float[] equDash = { 200, 230, 260, 290, 320, 350, 380, 410, 440, 480 };

	/// <summary>
	/// Skill value of equipment num at lvl, the same numbers EquipmentsController writes as descVal
	/// (percent, meters or seconds).
	/// </summary>
	public static float EquSkillVal(int num, int lvl) {
		int i = Mathf.Clamp(lvl, 1, 10) - 1;
		switch (num) {
		case 1: return 5f * lvl;
		case 2: return equGold[i];
		case 3: return equDash[i];
		case 4: case 6: return 0.5f * lvl;
		case 5: case 7: case 8: case 10: return lvl;
		case 9: return 3f * lvl;
		case 11: return 9 + lvl;
		default: return 0f;
		}
	}
	public static float EquSkillVal(EquSkillType type, int lvl) { return EquSkillVal((int)type, lvl); }

	/// <summary>
	/// Skill value of character num at lvl (Strings.CharSkillDescF: 2 gold %, 3 start dash m, 4-6
	/// duration %, 7 score %; 1 has none): the gold, dash and score tables of equipment 2, 3
	/// and 11, and 5% a level for the durations.
	/// </summary>
	public static float CharSkillVal(int num, int lvl) {
		switch (num) {
		case 2: return EquSkillVal(2, lvl);
		case 3: return EquSkillVal(3, lvl);
		case 4: case 5: case 6: return 5f * lvl;
		case 7: return EquSkillVal(11, lvl);
		default: return 0f;
		}
	}
	public static float CharSkillVal(CharSkillType type, int lvl) { return CharSkillVal((int)type, lvl); }

	/// <summary>
	/// Values for Strings.CharSkillDesc: none for character 1, whose text has no placeholder.
	/// </summary>
	public static List<string> CharSkillDescV(int num, int lvl) {
		List<string> v = new List<string>();
		if (num != 1) v.Add(CharSkillVal(num, lvl).ToString());
		return v;
	}
	/// <summary>
	/// Companion text is deprecated; its one slot gets the character's skill value.
	/// </summary>
	public static List<string> CharCompSkillDescV(int num, int lvl) {
		return new List<string> { CharSkillVal(num, lvl).ToString() };
	}

	// DailyRewardController's table per skill: chance in percent at level 1 (+2 a level), quantity.
	static readonly int[] skillChance1 = { 10, 10, 10, 10, 10, 10, 10 };
	static readonly int[] skillQty1 = { 1, 500, 10, 130, 3, 1, 1 };
	static readonly int[] skillChance2 = { 10, 10, 30, 30, 30, 10, 10, 10 };
	static readonly int[] skillQty2 = { 1, 30, 70, 20, 5, 5000, 1, 3 };

	/// <summary>
	/// Daily reward chance (percent) and quantity of a skill at lvl.
	/// </summary>
	public static List<string> SkillDescV(int num, int lvl) {
		int i = num % 100 - 1;
		bool equ = num >= 200;
		int chance = (equ ? skillChance2[i] : skillChance1[i]) + 2 * (lvl - 1);
		int qty = equ ? skillQty2[i] : skillQty1[i];
		return new List<string> { chance.ToString(), qty.ToString() };
	}
	#endregion

	#region consumables
	public static string CS_ID(CS_TYPE type) {
		switch (type) {
		case CS_TYPE.Boost: return "cs_bst";
		case CS_TYPE.Color: return "cs_color";
		case CS_TYPE.Exp: return "cs_exp";
		case CS_TYPE.Gold: return "cs_gold";
		case CS_TYPE.Powerup: return "cs_pu";
		case CS_TYPE.Score: return "cs_s";
		case CS_TYPE.Wing: return "cs_wing";
		default: return "cs_all"; // no table names the all-in-one id
		}
	}
	public static CS_TYPE CS_ID_TO_TYPE(string id) {
		foreach (CS_TYPE type in Enum.GetValues(typeof(CS_TYPE))) {
			if (CS_ID(type) == id) return type;
		}
		throw new ArgumentException("not a consumable id: " + id);
	}
	/// <summary>
	/// 1000 coins each, the wing 2000, all-in-one 5000.
	/// </summary>
	public static int CSPriceInCoins(CS_TYPE type) {
		if (type == CS_TYPE.All_in_one) return 5000;
		if (type == CS_TYPE.Wing) return 2000;
		return 1000;
	}
	#endregion

	#region draws
	/// <summary>
	/// Percent chance of each equipment (index = number - 1), summing to 100. Only 1-8 are drawn: 9-11
	/// have no price rows (PriceController), no skill (201-208) and no one-digit public number (RADP).
	/// Grades C, B, A, S share 40/30/20/10 in the normal draw and 10/20/30/40 in the premium
	/// one, split evenly.
	/// </summary>
	public static float[] DrawEquipmentChances(DrawEquipmentType type) {
		float[] share = type == DrawEquipmentType.Normal ? new float[] { 40, 30, 20, 10 } : new float[] { 10, 20, 30, 40 };
		int[] count = new int[4];
		for (int n = 1; n <= EquDrawnNum; n++) count[GradeIndex(EquGradeFromNum(n))]++;
		float[] chances = new float[EquDrawnNum];
		for (int n = 1; n <= EquDrawnNum; n++) {
			int g = GradeIndex(EquGradeFromNum(n));
			chances[n - 1] = share[g] / count[g];
		}
		return chances;
	}
	/// <summary>
	/// A roll past the last chance (sum under 100) gives the last equipment drawn.
	/// </summary>
	public static int DrawEquipmentIndexToNum(int index) { return Mathf.Clamp(index + 1, 1, EquDrawnNum); }
	const int EquDrawnNum = 8;
	/// <summary>
	/// Coins for drawing a maxed equipment: half the coin price of the draw (15000, 50000).
	/// </summary>
	public static int DrawEquipmentRefundCoins(DrawEquipmentType type) { return type == DrawEquipmentType.Normal ? 7500 : 25000; }
	#endregion

	#region gifts
	public static int GiftPointsPerDraw() { return 200; }
	/// <summary>
	/// Ten draws' worth.
	/// </summary>
	public static int GiftPointsLimit() { return 2000; }
	/// <summary>
	/// Weights of the gifts in GiftType order.
	/// </summary>
	public static float[] GiftChanceAll() {
		return new float[] { 10, 10, 10, 10, 10, 10, 10, 8, 6, 4, 2, 1, 5, 3, 1 };
	}
	// Gift points for social and login events.
	public static int GP_login() { return 10; }
	public static RewardDataType GP_login_accum_type(int day) { return RewardDataType.GiftPoint; }
	public static int GP_login_accum(int day) { return 10 * Mathf.Clamp(day, 1, 7); }
	public static int GP_sent_energy() { return 10; }
	public static int GP_invite() { return 50; }
	public static int GP_rank_up(int ups) { return 20 * ups; }
	#endregion

	#region urls
	// Placeholders: no store, page or app of a published product.
	public static string StoreURL() { return "https://example.com/store"; }
	public static string CommunityPageUrl() { return "https://example.com/community"; }
	public static string PrivacyPolicyPageUrl() { return "https://example.com/privacy"; }
	public static string FacebookAppID() { return "0"; }
	public static string FacebookHeartObjID() { return "0"; }
	#endregion
}
