/*
 * Runs gem-paid component draws in three tiers, started from menu button events, and reports each
 * result through a static callback. A menu event picks a tier, and the tier starts the draw
 * coroutine with its gem cost, two grade pools, their weights and a coin prize. The coroutine
 * reloads account data and charges gems. It then builds a weighted table from the pools that
 * getDrawableCompNumOfGrade returns, plus a coin entry, and picks one entry. The pick is applied
 * as coins, an unlock or a level up, after which the data is saved and OnDrawnComp is raised. The
 * can*Draw checks test the same pools that the matching tier draws from.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DrawComponentsController : MonoBehaviour {
    /// <summary>
    /// Raised after a draw is saved, with the drawn component number, or -1 when coins were drawn;
    /// OnDestroy clears every subscriber.
    /// </summary>
    public static Action<int> OnDrawnComp;

    /// <summary>
    /// Set in Awake; GetInstance returns null until then.
    /// </summary>
    private static DrawComponentsController _instance;
    /// <summary>
    /// Filled in parallel with _num on each draw, so index i of one matches index i of the other;
    /// -1 in _num marks the coin entry.
    /// </summary>
    private List<float> _chances = new List<float>();
    private List<int> _num = new List<int>();
    private float totalChance;

    public static DrawComponentsController GetInstance() {
        return _instance;
    }

    /// <summary>
    /// Handles only start_draw_comp, where param must be a string naming the tier; other strings or
    /// a null param start nothing, and a non-string param makes the cast throw.
    /// </summary>
    private void ev_onMenuBtn(MenuBtnType type, object param) {
        if (type == MenuBtnType.start_draw_comp) {
            if ((string)param == "normal") {
                normalDraw();
            } else if ((string)param == "advanced") {
                advancedDraw();
            } else if ((string)param == "premium") {
                premiumDraw();
            }
        }
    }

    private void Awake() {
        _instance = this;

        MenuBtn.OnMenuBtn += ev_onMenuBtn;
    }

    private void OnDestroy() {
        // Assigning null drops every listener of the static event, including those added by other
        // objects.
        OnDrawnComp = null;

        MenuBtn.OnMenuBtn -= ev_onMenuBtn;
    }

    /// <summary>
    /// Returns false only when both pools of the normal draw are empty: components 1–5 all have
    /// their "_08" id owned, and for 12–16 no owned id with that prefix other than "_08" exists.
    /// Keep this in step with the grade C and B lists in getDrawableCompNumOfGrade.
    /// </summary>
    public bool canNormalDraw() {
        List<string> allOwned = AccountController.GetInstance().getAllOwnedComps();

        if (allOwned.Contains("c_01_08")
            && allOwned.Contains("c_02_08")
            && allOwned.Contains("c_03_08")
            && allOwned.Contains("c_04_08")
            && allOwned.Contains("c_05_08")
            && allOwned.Find(obj => obj.StartsWith("c_12") && obj != "c_12_08") == null
            && allOwned.Find(obj => obj.StartsWith("c_13") && obj != "c_13_08") == null
            && allOwned.Find(obj => obj.StartsWith("c_14") && obj != "c_14_08") == null
            && allOwned.Find(obj => obj.StartsWith("c_15") && obj != "c_15_08") == null
            && allOwned.Find(obj => obj.StartsWith("c_16") && obj != "c_16_08") == null) {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Same test for the advanced tier's B and A pools, covering components 4–9 and 15–20.
    /// </summary>
    public bool canAdvanceDraw() {
        List<string> allOwned = AccountController.GetInstance().getAllOwnedComps();

        if (allOwned.Contains("c_04_08")
            && allOwned.Contains("c_05_08")
            && allOwned.Contains("c_06_08")
            && allOwned.Contains("c_07_08")
            && allOwned.Contains("c_08_08")
            && allOwned.Contains("c_09_08")
            && allOwned.Find(obj => obj.StartsWith("c_15") && obj != "c_15_08") == null
            && allOwned.Find(obj => obj.StartsWith("c_16") && obj != "c_16_08") == null
            && allOwned.Find(obj => obj.StartsWith("c_17") && obj != "c_17_08") == null
            && allOwned.Find(obj => obj.StartsWith("c_18") && obj != "c_18_08") == null
            && allOwned.Find(obj => obj.StartsWith("c_19") && obj != "c_19_08") == null
            && allOwned.Find(obj => obj.StartsWith("c_20") && obj != "c_20_08") == null) {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Same test for the premium tier's A and S pools, covering components 6–11 and 17–22.
    /// </summary>
    public bool canPremiumDraw() {
        List<string> allOwned = AccountController.GetInstance().getAllOwnedComps();

        if (allOwned.Contains("c_06_08")
            && allOwned.Contains("c_07_08")
            && allOwned.Contains("c_08_08")
            && allOwned.Contains("c_09_08")
            && allOwned.Contains("c_10_08")
            && allOwned.Contains("c_11_08")
            && allOwned.Find(obj => obj.StartsWith("c_17") && obj != "c_17_08") == null
            && allOwned.Find(obj => obj.StartsWith("c_18") && obj != "c_18_08") == null
            && allOwned.Find(obj => obj.StartsWith("c_19") && obj != "c_19_08") == null
            && allOwned.Find(obj => obj.StartsWith("c_20") && obj != "c_20_08") == null
            && allOwned.Find(obj => obj.StartsWith("c_21") && obj != "c_21_08") == null
            && allOwned.Find(obj => obj.StartsWith("c_22") && obj != "c_22_08") == null) {
            return false;
        }

        return true;
    }

    private void normalDraw() {
        // Costs 1 gem, with grade C weight 0.7, grade B weight 0.1 and a 0.2 chance of 500 coins.
        StartCoroutine(draw(1, "C", "B", .7f, .1f, 500, .2f));
    }

    private void advancedDraw() {
        // Costs 10 gems, with grade B weight 0.7, grade A weight 0.1 and a 0.2 chance of 5000
        // coins.
        StartCoroutine(draw(10, "B", "A", .7f, .1f, 5000, .2f));
    }

    private void premiumDraw() {
        // Costs 20 gems, with grade A weight 0.9, grade S weight 0.1 and a coin entry of weight 0
        // worth 0 coins.
        StartCoroutine(draw(20, "A", "S", .9f, .1f, 0, 0));
    }

    private IEnumerator draw(int cost, string grade1, string grade2, float chance1, float chance2, int coins, float chanceCoins) {
        // Leaves without charging anything when DataLoaded is false.
        if (!AccountController.GetInstance().DataLoaded) { yield break; }

        // Waits for the reload so the gem check below reads fresh values.
        yield return StartCoroutine(AccountController.GetInstance().loadData());

        if (AccountController.GetInstance().Data.gems < cost) {
            MenuController.GetInstance().ShowPopUp("Not Enough Gems", string.Empty);
            yield break;
        }

        // Gems are taken before the result is known, and nothing below gives them back.
        AccountController.GetInstance().Data.gems -= cost;

        // No yield comes between here and saveData, so these lists are filled and read within one
        // step even if several draws are running.
        _chances.Clear();
        _num.Clear();

        totalChance = 0;

        List<int> grade1Nums = getDrawableCompNumOfGrade(grade1);
        List<int> grade2Nums = getDrawableCompNumOfGrade(grade2);

        for (int i = 0; i < grade1Nums.Count; i++) {
            // A grade's weight is split evenly among its drawable numbers, and when the other
            // grade is empty its weight is handed over. For a normal draw with three C and two B
            // numbers, each C gets 0.7/3 ≈ 0.233 and each B gets 0.1/2 = 0.05; with no B numbers,
            // each C gets 0.8/3 ≈ 0.267.
            _chances.Add((grade2Nums.Count == 0 ? chance1 + chance2 : chance1) / grade1Nums.Count);
            _num.Add(grade1Nums[i]);
        }

        for (int i = 0; i < grade2Nums.Count; i++) {
            _chances.Add((grade1Nums.Count == 0 ? chance1 + chance2 : chance2) / grade2Nums.Count);
            _num.Add(grade2Nums[i]);
        }

        // The coin entry always comes last, so when both pools are empty it is the only entry and
        // the draw pays coins.
        _chances.Add(chanceCoins);
        _num.Add(-1);

        for (int i = 0; i < _chances.Count; i++) {
            totalChance += _chances[i];
        }

        // Random.Range with float bounds can return either bound. For a premium draw with both
        // pools empty the total is 0, so rand is 0 and the test 0 <= 0 picks the coin entry.
        float rand = UnityEngine.Random.Range(0, totalChance);
        float it = 0;
        // Stays -1, meaning coins, if no entry is picked.
        int drawnNum = -1;

        // Walks the cumulative weights, and the first entry whose running sum reaches rand wins.
        // In the normal example above with a total of 1.0, rand 0.74 passes the three C entries
        // (sum 0.7) and stops at the first B entry (sum 0.75).
        for (int i = 0; i < _num.Count; i++) {
            it += _chances[i];

            if (rand <= it) {
                drawnNum = _num[i];
                break;
            }
        }

        if (drawnNum == -1) {
            MenuController.GetInstance().ShowPopUp(string.Format(Localization.instance.Get("You have drawn \n\n{0} Coins."), coins.ToString()), Localization.instance.Get("Result"));
            AccountController.GetInstance().Data.gold += coins;
        } else {
            // A null result means the number is not owned yet, so it is unlocked; otherwise the
            // owned component is levelled up.
            string ownedComp = AccountController.GetInstance().getOwnedCompFromNum(drawnNum);

            if (ownedComp == null) {
                // New
                MenuController.GetInstance().ShowPopUp(string.Format(Localization.instance.Get("You have drawn \n\n{0}\n\n and unlocked the component."), Strings.CompNameFromNum(drawnNum)), Localization.instance.Get("Result"));
                ComponentsController.GetInstance().unlockComp(drawnNum, false);
            } else {
                // Have, level up
                int lvl = Values.CompLvl(ownedComp);
                // Shows the level read from the owned id before lvlUpComp raises it.
                MenuController.GetInstance().ShowPopUp(string.Format(Localization.instance.Get("You have drawn \n\n{0}.\n\n Level up from {1} to {2}"), Strings.CompName(ownedComp), lvl.ToString(), (lvl + 1).ToString()), Localization.instance.Get("Result"));
                ComponentsController.GetInstance().lvlUpComp(drawnNum);
            }
        }

        // Saving finishes before listeners hear of the result.
        yield return StartCoroutine(AccountController.GetInstance().saveData(0));

        if (OnDrawnComp != null) { OnDrawnComp(drawnNum); }
    }

    /// <summary>
    /// Lists the component numbers the given grade can still yield. Numbers 1–11 qualify while
    /// their "_08" id is not owned, and numbers 12–22 qualify only while some owned id starts with
    /// their prefix and is not the "_08" one. An unknown grade returns an empty list.
    /// </summary>
    private List<int> getDrawableCompNumOfGrade(string grade) {
        List<string> allOwned = AccountController.GetInstance().getAllOwnedComps();

        List<int> notOwned = new List<int>();

        if (grade == "C") {
            if (!allOwned.Contains("c_01_08")) { notOwned.Add(1); }
            if (!allOwned.Contains("c_02_08")) { notOwned.Add(2); }
            if (!allOwned.Contains("c_03_08")) { notOwned.Add(3); }
            if (allOwned.Find(obj => obj.StartsWith("c_12") && obj != "c_12_08") != null) { notOwned.Add(12); }
            if (allOwned.Find(obj => obj.StartsWith("c_13") && obj != "c_13_08") != null) { notOwned.Add(13); }
            if (allOwned.Find(obj => obj.StartsWith("c_14") && obj != "c_14_08") != null) { notOwned.Add(14); }
        } else if (grade == "B") {
            if (!allOwned.Contains("c_04_08")) { notOwned.Add(4); }
            if (!allOwned.Contains("c_05_08")) { notOwned.Add(5); }
            if (allOwned.Find(obj => obj.StartsWith("c_15") && obj != "c_15_08") != null) { notOwned.Add(15); }
            if (allOwned.Find(obj => obj.StartsWith("c_16") && obj != "c_16_08") != null) { notOwned.Add(16); }
        } else if (grade == "A") {
            if (!allOwned.Contains("c_06_08")) { notOwned.Add(6); }
            if (!allOwned.Contains("c_07_08")) { notOwned.Add(7); }
            if (!allOwned.Contains("c_08_08")) { notOwned.Add(8); }
            if (!allOwned.Contains("c_09_08")) { notOwned.Add(9); }
            if (allOwned.Find(obj => obj.StartsWith("c_17") && obj != "c_17_08") != null) { notOwned.Add(17); }
            if (allOwned.Find(obj => obj.StartsWith("c_18") && obj != "c_18_08") != null) { notOwned.Add(18); }
            if (allOwned.Find(obj => obj.StartsWith("c_19") && obj != "c_19_08") != null) { notOwned.Add(19); }
            if (allOwned.Find(obj => obj.StartsWith("c_20") && obj != "c_20_08") != null) { notOwned.Add(20); }
        } else if (grade == "S") {
            if (!allOwned.Contains("c_10_08")) { notOwned.Add(10); }
            if (!allOwned.Contains("c_11_08")) { notOwned.Add(11); }
            if (allOwned.Find(obj => obj.StartsWith("c_21") && obj != "c_21_08") != null) { notOwned.Add(21); }
            if (allOwned.Find(obj => obj.StartsWith("c_22") && obj != "c_22_08") != null) { notOwned.Add(22); }
        }

        return notOwned;
    }
}
