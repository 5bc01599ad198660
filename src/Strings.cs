/*
 * Builds UI text and sprite names for the game's menus. Most Strings methods look up a
 * localization key through Localization.instance.Get and pass it to string.Format, with numbers
 * that are either fixed here or taken from Values. The nested SpriteNames class maps ids, numbers
 * and enum members to sprite name strings. Keys built from numbers use the "00" format. Most
 * lookups return string.Empty for an unmatched input, though some sprite lookups fall back to a
 * fixed sprite instead.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Strings
{
    // RUNTIME
    //  to UI stuff (names, desc, etc)
    public static string GlobalAbilityName(string type)
    {
        return "ERROR: deprecated";
    }
    public static string GlobalAbilityDesc(string type, int lvl)
    {
        return "ERROR: deprecated";
    }
    public static string ConsumableName(string type)
    {
        return "ERROR: deprecated";
    }
    public static string ConsumableDesc(string type)
    {
        return "ERROR: deprecated";
    }
    /// <summary>
    /// Each consumable type picks its own key. The typed ones format a fixed amount, with
    /// percentages passed as fraction times 100 (0.40f * 100 gives 40), so the text receives 40
    /// rather than 0.4. All_in_one and Wing are plain lookups with no argument, and any other value
    /// gives string.Empty.
    /// </summary>
    public static string CSName(Values.CS_TYPE type)
    {
        switch (type)
        {
            case Values.CS_TYPE.All_in_one:
                return Localization.instance.Get("all_in_one");
            case Values.CS_TYPE.Boost:
                return string.Format(Localization.instance.Get("start_dash_m"), 500); // consumable dash gives 500m
            case Values.CS_TYPE.Color:
                return string.Format(Localization.instance.Get("add_colorcoin_percent"), (0.20f * 100)); // consumable gives 20% more colorcoins
            case Values.CS_TYPE.Exp:
                return string.Format(Localization.instance.Get("add_exp_percent"), (0.50f * 100)); // consumable gives 50% extra exp
            case Values.CS_TYPE.Gold:
                return string.Format(Localization.instance.Get("add_gold_percent"), (0.40f * 100)); // consumable gives extra 40% gold
            case Values.CS_TYPE.Powerup:
                return string.Format(Localization.instance.Get("add_items_rate_percent"), (0.10f * 100)); // consumable increases spawn rate of all items by 10%
            case Values.CS_TYPE.Score:
                return string.Format(Localization.instance.Get("add_score_percent"), (0.40f * 100)); // consumable gives extra 40% score
            case Values.CS_TYPE.Wing:
                return Localization.instance.Get("Wing");
            default:
                return string.Empty;
        }
    }
    public static string RandomBoosterName(string id)
    {
        return "ERROR: deprecated";
    }
    public static string RandomBoosterDesc(string id)
    {
        return "ERROR: deprecated";
    }

    // Character
    public static string CharName(int charNum)
    {
        // All character names are of form "char_name_XX"
        string strKey = "char_name_" + charNum.ToString("00");
        // The "00" format pads to at least two digits: 3 gives "char_name_03", while 123 gives
        // "char_name_123" with no padding.
        return Localization.instance.Get(strKey);
    }
    /// <summary>
    /// The format text comes from CharSkillDescF and the values from Values.CharSkillDescV for that
    /// level. The list becomes the argument array, so value i fills placeholder {i}, and
    /// string.Format throws FormatException if the text asks for more values than the list holds.
    /// </summary>
    public static string CharSkillDesc(int charNum, int lvl, bool highlight = false, bool isNextLvl = false)
    {
        string format = CharSkillDescF(charNum);
        List<string> v = Values.CharSkillDescV(charNum, lvl);

        // highlight string
        if (highlight)
        {
            for (int i = 0; i < v.Count; i++)
            {
                // Unlike SkillDesc, every value is wrapped in the fixed red markup whether it
                // changed or not: "25" becomes "[FF0000]25[-]".
                v[i] = "[FF0000]" + v[i] + "[-]";
            }
        }

        return string.Format(format, v.ToArray());
    }
    /// <summary>
    /// Characters 2 to 7 each map to a key for one bonus and character 1 gets "NIL". Any other
    /// number gives an empty format, which makes CharSkillDesc return an empty string.
    /// </summary>
    public static string CharSkillDescF(int charNum)
    {
        switch (charNum)
        {
            case 1:
                return Localization.instance.Get("NIL");
            case 2:
                return Localization.instance.Get("add_gold_percent");
            case 3:
                return Localization.instance.Get("start_dash_m");
            case 4:
                return Localization.instance.Get("add_mgt_dur_percent");
            case 5:
                return Localization.instance.Get("add_bst_dur_percent");
            case 6:
                return Localization.instance.Get("add_pu_dur_percent");
            case 7:
                return Localization.instance.Get("add_score_percent");
            default:
                return string.Empty;
        }
    }
    /// <summary>
    /// Unlock conditions are level or heart-count thresholds fixed here; for example, character 4
    /// formats "reach_lvl_num" with 30. Character 1 and any unknown number give string.Empty.
    /// </summary>
    public static string CharLockedReason(int charNum)
    {
        switch (charNum)
        {
            case 2:
                return string.Format(Localization.instance.Get("reach_lvl_num"), 15);
            case 3:
                return string.Format(Localization.instance.Get("send_heart_num"), 50);
            case 4:
                return string.Format(Localization.instance.Get("reach_lvl_num"), 30);
            case 5:
                return string.Format(Localization.instance.Get("send_heart_num"), 300);
            case 6:
                return string.Format(Localization.instance.Get("reach_lvl_num"), 50);
            case 7:
                return Localization.instance.Get("complete_all_stage");
            default:
                return string.Empty;
        }
    }

    //  Character Component
    public static string CharCompDesc(int i, int lvl)
    {
        // Only the first entry of the list from Values.CharCompSkillDescV is used, so that list
        // must hold at least one item or indexing throws ArgumentOutOfRangeException.
        return string.Format(Strings.CharCompSkillDescF(i), Values.CharCompSkillDescV(i, lvl)[0]);
    }
    public static string CharCompSkillDescF(int charNum) { return "ERROR: deprecated"; }


    // Equipment
    public static string CompName(string id)
    {
        // Values.CompNum turns the id into a number, and the name is looked up by that number.
        return Strings.CompNameFromNum(Values.CompNum(id));
    }
    public static string CompDesc(string id, string descVal, bool highlight = false, string highlightPrm = null)
    {
        string desc = Strings.CompDescFromNum(Values.CompNum(id));
        // Only the value is wrapped in a colour tag, not the whole text, before it fills {0}. With
        // highlightPrm "00FF00" and descVal "15" the result is "[00FF00]15[-]". A null
        // highlightPrm concatenates as empty, giving "[]15[-]".
        if (highlight)
            descVal = "[" + highlightPrm + "]" + descVal + "[-]";
        // If the format has no {0}, string.Format returns it unchanged and descVal does not
        // appear.
        return string.Format(desc, descVal);
    }
    public static string CompNameFromNum(int i) { return "ERROR: deprecated"; }
    public static string CompDescFromNum(int i) { return "ERROR: deprecated"; }

    public static string EquName(string id)
    {
        return Strings.EquNameFromNum(Values.EquNum(id));
    }
    /// <summary>
    /// Works like CompDesc but for equipment: Values.EquNum converts the id, EquDescFromNum
    /// supplies the format, and the given value fills {0}.
    /// </summary>
    public static string EquDesc(string id, string descVal, bool highlight = false, string highlightPrm = null)
    {
        string desc = Strings.EquDescFromNum(Values.EquNum(id));

        if (highlight)
            descVal = "[" + highlightPrm + "]" + descVal + "[-]";

        return string.Format(desc, descVal);
    }
    /// <summary>
    /// Builds the value itself from Values.EquSkillVal, using the equipment's number and the level
    /// that Values.EquLvl reads from the id, then hands it to the other overload. A bool or no
    /// second argument selects this overload; a string, including null, selects the one taking
    /// descVal.
    /// </summary>
    public static string EquDesc(string id, bool highlight = false, string highlightPrm = null)
    {
        string param = Values.EquSkillVal(Values.EquNum(id), Values.EquLvl(id)).ToString();
        return Strings.EquDesc(id, param, highlight, highlightPrm);
    }
    public static string EquNameFromNum(int i)
    {
        // All equipment names are of form "e_XX"
        string strKey = "e_" + i.ToString("00");
        // Same padding as CharName: 7 reads "e_07" and 15 reads "e_15".
        return Localization.instance.Get(strKey);
    }
    /// <summary>
    /// Numbers 1 to 11 share generic bonus keys with characters and consumables, so gold equipment
    /// uses the same "add_gold_percent" text as CSName's Gold. Any other number falls through the
    /// switch to a key of its own.
    /// </summary>
    public static string EquDescFromNum(int i)
    {
        // exceptions
        switch (i)
        {
            // exp
            case 1: return Localization.instance.Get("add_exp_percent");
            // gold
            case 2: return Localization.instance.Get("add_gold_percent");
            // dash
            case 3: return Localization.instance.Get("start_dash_m");
            // magnet rate
            case 4: return Localization.instance.Get("add_mgt_rate_percent");
            // color rate
            case 5: return Localization.instance.Get("add_coinr_rate_percent");
            // wing rate
            case 6: return Localization.instance.Get("add_bst_rate_percent");
            // pu rate
            case 7: return Localization.instance.Get("add_items_rate_percent");
            // coin rate
            case 8: return Localization.instance.Get("add_coinb_rate_percent");
            // autosres
            case 9: return Localization.instance.Get("add_autores_percent");
            // revive duration
            case 10: return Localization.instance.Get("add_wing_dur_second");
            // score
            case 11: return Localization.instance.Get("add_score_percent");
        }

        // For example, equipment 12 reads "e_12_desc".
        string strKey = "e_" + i.ToString("00") + "_desc";
        return Localization.instance.Get(strKey);
    }

    // Skill
    public static string SkillName(string id)
    {
        return Strings.SkillNameFromNum(Values.SkillNum(id));
    }
    public static string SkillNameFromNum(int i) { return "ERROR: deprecated"; }
    public static string SkillDescFromNum(int i) { return "ERROR: deprecated"; }
    /// <summary>
    /// Values for lvl are compared with those for a neighbouring level, and only entries that
    /// differ are wrapped in the highlightPrm tag. The list becomes the argument array for the
    /// format text, so entry i fills {i}.
    /// </summary>
    public static string SkillDesc(int skillNum, int lvl, bool highlight = false, string highlightPrm = null, bool isNextLvl = false)
    {
        string format = Strings.SkillDescFromNum(skillNum);
        List<string> v = Values.SkillDescV(skillNum, lvl);
        List<string> vNext;

        // vNext is fetched even when highlight is false, so Values.SkillDescV is always called
        // with lvl + 1 or lvl - 1 as well as lvl.
        if (isNextLvl)
        {
            vNext = Values.SkillDescV(skillNum, lvl - 1);
        }
        else
        {
            vNext = Values.SkillDescV(skillNum, lvl + 1);
        }

        // highlight value if it increased
        if (highlight)
            for (int i = 0; i < v.Count; i++)
            {
                // Strings are compared by value: v ["10","5"] against vNext ["12","5"] wraps only
                // "10". A vNext shorter than v makes this index throw ArgumentOutOfRangeException.
                if (v[i] != vNext[i])
                {
                    v[i] = "[" + highlightPrm + "]" + v[i] + "[-]";
                }
            }

        return string.Format(format, v.ToArray());
    }

    // Stage
    public static string TutorTilt()
    {
        // Each tutorial prompt is a plain key lookup with no arguments.
        return Localization.instance.Get("tutorial_shift");
    }
    public static string TutorJump()
    {
        return Localization.instance.Get("tutorial_jump");
    }
    public static string TutorSlide()
    {
        return Localization.instance.Get("tutorial_slide");
    }
    public static string TutorTurn()
    {
        return Localization.instance.Get("tutorial_turn");
    }
    /// <summary>
    /// Stage ids are matched as exact strings, either whole numbers or numbers with a two-digit
    /// suffix such as "4.01". An id written as "4.1", or any id not listed, returns string.Empty.
    /// The numbers passed are the targets that appear in each stage's text.
    /// </summary>
    public static string StageDesc(string id)
    {
        // The instance is read once so every case calls Get on the same object.
        Localization lcl = Localization.instance;

        switch (id)
        {
            // W1
            case "1": return string.Format(lcl.Get("run_over_m"), 1500);
            case "2": return string.Format(lcl.Get("score_over"), 5000);
            // W2
            case "3": return string.Format(lcl.Get("run_over_m"), 3000);
            case "4": return string.Format(lcl.Get("score_over"), 30000);
            case "4.01": return string.Format(lcl.Get("run_over_m_without_coin"), 1500);
            case "4.02": return string.Format(lcl.Get("run_over_m_without_coin"), 4500);
            // W3                                                            
            case "5": return string.Format(lcl.Get("run_over_m"), 4500);
            case "5.01": return string.Format(lcl.Get("active_wing_times"), 2);
            case "6": return string.Format(lcl.Get("score_over"), 120000);
            case "6.01": return string.Format(lcl.Get("get_mgt_times"), 2);
            // W4                                                            
            case "7": return string.Format(lcl.Get("run_over_m"), 6000);
            case "7.01": return string.Format(lcl.Get("get_bst_times"), 2);
            case "7.02": return string.Format(lcl.Get("run_over_m_with_equ"), 7500);
            case "8": return string.Format(lcl.Get("score_over"), 250000);
            // Arguments fill placeholders in order: 7500 goes to {0} and 1 to {1}, so the
            // localized text decides where each number appears.
            case "8.01": return string.Format(lcl.Get("run_over_m_with_csm_times"), 7500, 1);
            case "8.02": return string.Format(lcl.Get("get_mgt_times"), 5);
            // W5                                                            
            case "9": return string.Format(lcl.Get("run_over_m"), 9000);
            case "9.01": return string.Format(lcl.Get("start_dash_over_m"), 700);
            case "9.02": return string.Format(lcl.Get("score_over_m_without_equ_csm"), 400000);
            case "10": return string.Format(lcl.Get("score_over"), 680000);
            case "10.01": return string.Format(lcl.Get("active_wing_times_run_over_m"), 9000, 4);
            case "10.02": return string.Format(lcl.Get("get_bst_times"), 5);
            // E1                                                            
            case "EX1": return string.Format(lcl.Get("run_over_m_without_equ_csm_char_1"), 18000);
            // W6                                                            
            case "11": return string.Format(lcl.Get("run_over_m"), 12000);
            case "11.01": return string.Format(lcl.Get("run_over_m_with_csm_times"), 12000, 3);
            case "11.02": return string.Format(lcl.Get("run_over_m_equ_9_autorsr"), 12000);
            case "12": return string.Format(lcl.Get("score_over"), 1320000);
            case "12.01": return string.Format(lcl.Get("run_over_m_with_csm_times"), 13500, 3);
            case "12.02": return string.Format(lcl.Get("run_over_m_without_equ_csm"), 13500);
            // W7                                                            
            case "13": return string.Format(lcl.Get("run_over_m"), 15000);
            // Two bounds are passed, 8700 as {0} and 8800 as {1}; "14.01" below adds a third
            // argument, 30, as {2}.
            case "13.01": return string.Format(lcl.Get("end_game_in_m"), 8700, 8800);
            case "13.02": return string.Format(lcl.Get("get_gold_in_game"), 3000);
            case "14": return string.Format(lcl.Get("score_over"), 2000000);
            case "14.01": return string.Format(lcl.Get("end_game_in_m_at_lvl"), 9800, 9900, 30);
            case "14.02": return string.Format(lcl.Get("run_over_m_with_start_dash_m"), 14000, 1300);
            // W8                                                            
            case "15": return string.Format(lcl.Get("run_over_m"), 18000);
            case "16": return string.Format(lcl.Get("score_over"), 3000000);
            // W9                                                            
            case "17": return string.Format(lcl.Get("run_over_m"), 24000);
            case "18": return string.Format(lcl.Get("score_over"), 5000000);
            // W10
            case "19": return string.Format(lcl.Get("run_over_m"), 30000);
            default:
                return string.Empty;                    // Failed to get description as ID was wrong?
        }
    }
    /// <summary>
    /// "EX1" is handled before the dot test because it has no dot; otherwise it would be shown
    /// unchanged rather than as "EX-1".
    /// </summary>
    public static string StageName(string stageID)
    {
        // Stage name in the form "Stage X-X" if there is a dot inside it
        if (stageID == "EX1")
            return string.Format(Localization.instance.Get("stage_num"), "EX-1");

        // Only the first two parts of the split are used, and leading zeros are trimmed from the
        // second: "4.01" gives "4-1", "10.02" gives "10-2", and "7" is passed through as is.
        if (stageID.Contains("."))
            return string.Format(Localization.instance.Get("stage_num"), stageID.Split('.')[0] + "-" + stageID.Split('.')[1].TrimStart('0'));
        else
            return string.Format(Localization.instance.Get("stage_num"), stageID);
    }

    /// <summary>
    /// Consumable gifts reuse CSName, so their text matches the consumable's own. Gem and gold
    /// gifts format their fixed amount, and unmatched types give string.Empty.
    /// </summary>
    public static string GiftName(Values.GiftType type)
    {
        switch (type)
        {
            // Each cs_ gift maps to the CS_TYPE for the same bonus; for example, cs_s maps to
            // Score.
            case Values.GiftType.cs_bst: return CSName(Values.CS_TYPE.Boost);
            case Values.GiftType.cs_color: return CSName(Values.CS_TYPE.Color);
            case Values.GiftType.cs_exp: return CSName(Values.CS_TYPE.Exp);
            case Values.GiftType.cs_gold: return CSName(Values.CS_TYPE.Gold);
            case Values.GiftType.cs_pu: return CSName(Values.CS_TYPE.Powerup);
            case Values.GiftType.cs_s: return CSName(Values.CS_TYPE.Score);
            case Values.GiftType.cs_wing: return CSName(Values.CS_TYPE.Wing);

            // Here the lookup key is itself format text containing {0}; whatever Get returns for
            // it is then formatted with the amount, 1 in this case.
            case Values.GiftType.gem_1: return string.Format(Localization.instance.Get("{0} Gems"), 1);
            case Values.GiftType.gem_5: return string.Format(Localization.instance.Get("{0} Gems"), 5);
            case Values.GiftType.gem_10: return string.Format(Localization.instance.Get("{0} Gems"), 10);

            // Gold amounts follow the same pattern with the "{0} Gold" key, from 1000 up to 7500.
            case Values.GiftType.gold_1000: return string.Format(Localization.instance.Get("{0} Gold"), 1000);
            case Values.GiftType.gold_1500: return string.Format(Localization.instance.Get("{0} Gold"), 1500);
            case Values.GiftType.gold_2500: return string.Format(Localization.instance.Get("{0} Gold"), 2500);
            case Values.GiftType.gold_5000: return string.Format(Localization.instance.Get("{0} Gold"), 5000);
            case Values.GiftType.gold_7500: return string.Format(Localization.instance.Get("{0} Gold"), 7500);

            default: return string.Empty;
        }
    }

    // UI
    private static Dictionary<string, int> lq;

    /// <summary>
    /// Each method maps an id, number or enum member to a sprite name string through exact matches,
    /// prefix tests or fixed tables.
    /// </summary>
    [System.Serializable]
    public class SpriteNames
    {
        // RUNTIME
        public static string Booster(string id)
        {
            // Exact ids are tested first, then prefixes in order, and the first match wins:
            // "rb_03_x" gives the Score sprite, and every id starting with "d_" gives the EXP
            // sprite. An id matching nothing gives string.Empty. A null id fails the equality
            // tests and then throws at StartsWith.
            if (id == "wing")
                return "ui_booster_Wing";

            if (id == "cbst")
                return "ui_booster_Sprint";

            if (id == "exp2")
                return "ui_booster_EXP_2x";


            if (id.StartsWith("rb_01"))
                return "ui_booster_Sprint UP";

            if (id.StartsWith("rb_02"))
                return "ui_booster_Skil";

            if (id.StartsWith("rb_03"))
                return "ui_booster_Score";

            if (id.StartsWith("rb_04"))
                return "ui_booster_PowerUp";

            if (id.StartsWith("rb_05"))
                return "ui_booster_EXP";


            if (id.StartsWith("d_01"))
                return "ui_booster_EXP";

            if (id.StartsWith("d_02"))
                return "ui_booster_EXP";

            if (id.StartsWith("d_03"))
                return "ui_booster_EXP";

            if (id.StartsWith("d_04"))
                return "ui_booster_EXP";

            if (id.StartsWith("d_05"))
                return "ui_booster_EXP";

            if (id.StartsWith("d_"))
                return "ui_booster_EXP";

            return string.Empty;
        }
        /// <summary>
        /// Only the three exact names are recognized; anything else, including a different case,
        /// gives string.Empty.
        /// </summary>
        public static string GA(string name)
        {
            // GA -> consumable
            if (name == "cs")
                return "ui_ga_icon_02";

            // GA -> magnet
            if (name == "mgt")
                return "ui_ga_icon_03";

            // GA -> booster
            if (name == "bst")
                return "ui_ga_icon_01";

            return string.Empty;
        }

        // Profile sprite
        public static string CharSmall(int num)
        {
            // The number is clamped to 1..7 before the "00" format, so 0 gives "ui_friend_list01"
            // and 9 gives "ui_friend_list07". Here the digits follow the prefix with no
            // underscore.
            return "ui_friend_list" + Mathf.Clamp(num, 1, 7).ToString("00");
        }
        public static string CharSqu(int num)
        {
            return "ui_Character_small_" + Mathf.Clamp(num, 1, 7).ToString("00");
        }
        public static string Char(int num)
        {
            return "ui_Character_" + Mathf.Clamp(num, 1, 7).ToString("00");
        }
        /// <summary>
        /// Numbers outside 1..7 fall back to the Sprint sprite rather than to an empty name.
        /// </summary>
        public static string CharComp(int i)
        {
            switch (i)
            {
                case 1: return "ui_characterSkill_Obstade";
                case 2: return "ui_characterSkill_EXP";
                case 3: return "ui_characterSkill_Magnet";
                case 4: return "ui_characterSkill_Sprint";
                case 5: return "ui_characterSkill_Coins";
                case 6: return "ui_characterSkill_Flying Booster";
                case 7: return "ui_characterSkill_Random Powerup";
                default: return "ui_characterSkill_Sprint";
            }
        }
        /// <summary>
        /// Grades are matched case-sensitively against single capital letters; "c" or any other
        /// text gives string.Empty. CompGrade, EquGrade and SkillGrade use the same table.
        /// </summary>
        public static string CharGrade(string grade)
        {
            if (grade == "C") return "ui_rarity_Icon_C";
            else if (grade == "B") return "ui_rarity_Icon_B";
            else if (grade == "A") return "ui_rarity_Icon_A";
            else if (grade == "S") return "ui_rarity_Icon_S";
            return string.Empty;
        }

        // Component sprite
        public static string Comp(int num)
        {
            // Numbers 1 to 22 each have a component sprite. Other numbers give string.Empty,
            // unlike Equ and Skill, which fall back to the AllCoinsScore sprite.
            switch (num)
            {
                case 1: return "ui_Component_YellowCoins";
                case 2: return "ui_Component_InvisibleDuration";
                case 3: return "ui_Component_WingDuration";
                case 4: return "ui_Component_BlueCoins";
                case 5: return "ui_Component_Coins";
                case 6: return "ui_Component_RedCoins";
                case 7: return "ui_Component_EXP";
                case 8: return "ui_Component_MagnetDuration";
                case 9: return "ui_Component_CharacterSpeed";
                case 10: return "ui_Component_AllPowerupDuration";
                case 11: return "ui_Component_CoinScore";
                case 12: return "ui_Component_Dash";
                case 13: return "ui_Component_EXPpreDay";
                case 14: return "ui_Component_WingDurationX2";
                case 15: return "ui_Component_RandomBooster";
                case 16: return "ui_Component_10000Coins";
                case 17: return "ui_Component_RedCoinsX2";
                case 18: return "ui_Component_EXPx2";
                case 19: return "ui_Component_CharacterSpeedx2";
                case 20: return "ui_Component_WingpreDay";
                case 21: return "ui_Component_AllPowerupDurationx2";
                case 22: return "ui_Component_AllCoinsScore";
                default: return string.Empty;
            }
        }
        public static string CompGrade(string grade)
        {
            if (grade == "C") return "ui_rarity_Icon_C";
            else if (grade == "B") return "ui_rarity_Icon_B";
            else if (grade == "A") return "ui_rarity_Icon_A";
            else if (grade == "S") return "ui_rarity_Icon_S";
            return string.Empty;
        }

        // Equ sprite
        public static string Equ(int num)
        {
            // Equipment 1 to 11 have their own icons, and 12 to 22 reuse the component sprites of
            // the same numbers. Any other number falls back to the AllCoinsScore component sprite.
            switch (num)
            {
                case 1: return "ui_equipment_Icon_Exp";
                case 2: return "ui_equipment_Icon_Coins";
                case 3: return "ui_equipment_Icon_Dash";
                case 4: return "ui_equipment_Icon_Magnet";
                case 5: return "ui_equipment_Icon_Silver";
                case 6: return "ui_equipment_Icon_Booster";
                case 7: return "ui_equipment_Icon_Power";
                case 8: return "ui_equipment_Icon_Gold";
                case 9: return "ui_equipment_Icon_Wing";
                case 10: return "ui_equipment_Icon_WingTime";
                case 11: return "ui_equipment_Icon_Score";
                case 12: return "ui_Component_Dash";
                case 13: return "ui_Component_EXPpreDay";
                case 14: return "ui_Component_WingDurationX2";
                case 15: return "ui_Component_RandomBooster";
                case 16: return "ui_Component_10000Coins";
                case 17: return "ui_Component_RedCoinsX2";
                case 18: return "ui_Component_EXPx2";
                case 19: return "ui_Component_CharacterSpeedx2";
                case 20: return "ui_Component_WingpreDay";
                case 21: return "ui_Component_AllPowerupDurationx2";
                case 22: return "ui_Component_AllCoinsScore";
                default: return "ui_Component_AllCoinsScore";
            }
        }
        public static string EquGrade(string grade)
        {
            if (grade == "C") return "ui_rarity_Icon_C";
            else if (grade == "B") return "ui_rarity_Icon_B";
            else if (grade == "A") return "ui_rarity_Icon_A";
            else if (grade == "S") return "ui_rarity_Icon_S";
            return string.Empty;
        }

        // Skill sprite
        public static string Skill(int num)
        {
            // Uses the same table as Comp for 1 to 22, but an unknown number gives the
            // AllCoinsScore sprite instead of string.Empty.
            switch (num)
            {
                case 1: return "ui_Component_YellowCoins";
                case 2: return "ui_Component_InvisibleDuration";
                case 3: return "ui_Component_WingDuration";
                case 4: return "ui_Component_BlueCoins";
                case 5: return "ui_Component_Coins";
                case 6: return "ui_Component_RedCoins";
                case 7: return "ui_Component_EXP";
                case 8: return "ui_Component_MagnetDuration";
                case 9: return "ui_Component_CharacterSpeed";
                case 10: return "ui_Component_AllPowerupDuration";
                case 11: return "ui_Component_CoinScore";
                case 12: return "ui_Component_Dash";
                case 13: return "ui_Component_EXPpreDay";
                case 14: return "ui_Component_WingDurationX2";
                case 15: return "ui_Component_RandomBooster";
                case 16: return "ui_Component_10000Coins";
                case 17: return "ui_Component_RedCoinsX2";
                case 18: return "ui_Component_EXPx2";
                case 19: return "ui_Component_CharacterSpeedx2";
                case 20: return "ui_Component_WingpreDay";
                case 21: return "ui_Component_AllPowerupDurationx2";
                case 22: return "ui_Component_AllCoinsScore";
                default: return "ui_Component_AllCoinsScore";
            }
        }
        public static string SkillGrade(string grade)
        {
            if (grade == "C") return "ui_rarity_Icon_C";
            else if (grade == "B") return "ui_rarity_Icon_B";
            else if (grade == "A") return "ui_rarity_Icon_A";
            else if (grade == "S") return "ui_rarity_Icon_S";
            return string.Empty;
        }

        // Highscore rank sprite
        public static string PlayerRank(int i)
        {
            // Ranks 1 to 3 get their own sprites; every other value, including 0 and negatives,
            // gets the "no4" sprite.
            if (i == 1)
                return "ui_friend_list_no1";

            else if (i == 2)
                return "ui_friend_list_no2";

            else if (i == 3)
                return "ui_friend_list_no3";

            else
                return "ui_friend_list_no4";
        }

        /// <summary>
        /// The sent, send and blocked states each return one fixed button sprite and take no input.
        /// </summary>
        public static string energySent()
        {
            return "ui_btn_graphics_energy_waiting";
        }

        public static string energySend()
        {
            return "ui_btn_graphics_energy_send";
        }

        public static string energyBlocked()
        {
            return "ui_btn_graphics_energy_blocked";
        }

        /// <summary>
        /// The accepted and accept states return the same tick sprite.
        /// </summary>
        public static string msgAccepted()
        {
            return "ui_btn_graphics_tick";
        }

        public static string msgAccept()
        {
            return "ui_btn_graphics_tick";
        }

        /// <summary>
        /// Selected items get the button sprite, and all others get the rounded box.
        /// </summary>
        public static string itemSelectionBG(bool selected)
        {
            if (selected)
                return "ui_btn_01";
            else
                return "ui_box_rounded_20px_interglow";
        }

        /// <summary>
        /// Wing uses the resurrect icon rather than a consumable icon; CS_TYPE values not listed
        /// give string.Empty.
        /// </summary>
        public static string CS(Values.CS_TYPE type)
        {
            switch (type)
            {
                case Values.CS_TYPE.All_in_one: return "ui_consumable_Icon_All";
                case Values.CS_TYPE.Boost: return "ui_consumable_Icon_Dash";
                case Values.CS_TYPE.Score: return "ui_consumable_Icon_Score";
                case Values.CS_TYPE.Exp: return "ui_consumable_Icon_EXP";
                case Values.CS_TYPE.Powerup: return "ui_consumable_Icon_Power";
                case Values.CS_TYPE.Color: return "ui_consumable_Icon_Coins";
                case Values.CS_TYPE.Wing: return "ui_icon_resurrect";
                case Values.CS_TYPE.Gold: return "ui_consumable_Icon_Gold";
                default: return string.Empty;
            }
        }

        /// <summary>
        /// Consumable gifts go through CS, so their icon is the same as the consumable's own. All
        /// gem amounts share one icon and all gold amounts share another.
        /// </summary>
        public static string Gift(Values.GiftType type)
        {
            switch (type)
            {
                case Values.GiftType.cs_bst: return CS(Values.CS_TYPE.Boost);
                case Values.GiftType.cs_color: return CS(Values.CS_TYPE.Color);
                case Values.GiftType.cs_exp: return CS(Values.CS_TYPE.Exp);
                case Values.GiftType.cs_gold: return CS(Values.CS_TYPE.Gold);
                case Values.GiftType.cs_pu: return CS(Values.CS_TYPE.Powerup);
                case Values.GiftType.cs_s: return CS(Values.CS_TYPE.Score);
                case Values.GiftType.cs_wing: return CS(Values.CS_TYPE.Wing);

                case Values.GiftType.gem_1:
                case Values.GiftType.gem_5:
                case Values.GiftType.gem_10: return "ui_icon_gem";

                case Values.GiftType.gold_1000:
                case Values.GiftType.gold_1500:
                case Values.GiftType.gold_2500:
                case Values.GiftType.gold_5000:
                case Values.GiftType.gold_7500: return "ui_icon_coin";

                default: return string.Empty;
            }
        }

        /// <summary>
        /// Each reward type maps to one icon, and Gem and Gold use the same icons as Gift; any
        /// other type gives string.Empty.
        /// </summary>
        public static string Reward(Values.RewardDataType type)
        {
            switch (type)
            {
                case Values.RewardDataType.Gem: return "ui_icon_gem";
                case Values.RewardDataType.GiftPoint: return "ui_icon_gpts";
                case Values.RewardDataType.Gold: return "ui_icon_coin";
                case Values.RewardDataType.Heart: return "ui_icon_energy";
                default: return string.Empty;
            }
        }
    }
}
