/*
 * Runs equipment draws started from menu buttons. Each draw coroutine first requires account data
 * to be loaded and reloads it. It then charges a price through PriceController and picks an
 * equipment number by a weighted random roll. The drawn equipment is unlocked, levelled up or
 * turned into coins, after which session and account data are saved and OnDrawnEqu is raised. The
 * one-argument draw takes its weights from Values, stores the outcome in the Drawn* properties and
 * opens a result view; the grade-based overload builds its weights from the drawable equipment of
 * two grades and shows a popup instead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DrawEquipmentsController : MonoBehaviour
{
	/// <summary>
	/// Raised after a draw has been saved, with the drawn equipment number, or -1 when the
	/// grade-based draw paid coins; OnDestroy clears it.
	/// </summary>
	public static Action<int> OnDrawnEqu;
	static DrawEquipmentsController _instance = null;

	/// <summary>
	/// Scratch state for the grade-based draw: _chances[i] is the weight of equipment number
	/// _num[i], and totalChance is their sum; all three are reset at the start of each such draw.
	/// </summary>
	float totalChance = 0;
	List<float> _chances = new List<float>();
	List<int> _num = new List<int>();

	public static DrawEquipmentsController GetInstance()
	{
		return _instance;
	}

	/// <summary>
	/// The Drawn* properties are set only by the one-argument draw, before it opens the result
	/// view, so they describe the most recent draw of that kind.
	/// </summary>
	public int DrawnNum { get; private set; }
	public bool DrawnCoins { get; private set; }
	public bool DrawnLvUp { get; private set; }
	public string DrawnMessage { get; private set; }

	/// <summary>
	/// The button parameter is cast to string, so a non-string parameter throws, while null matches
	/// no branch and starts nothing.
	/// </summary>
	void ev_onMenuBtn (MenuBtnType type, object param)
	{
		if (type == MenuBtnType.start_draw_equ) {
			if ((string)param == "normal") {
				normalDraw ();
			} else if ((string)param == "advanced") {
				premiumDraw_gold ();
			} else if ((string)param == "premium") {
				premiumDraw_gem ();
			} else if ((string)param == "premium_gold") {
				premiumDraw_gold ();
			} else if ((string)param == "premium_gem") {
				premiumDraw_gem ();
			}
		}
	}

	void Awake ()
	{
		// Singleton
		_instance = this;
		MenuBtn.OnMenuBtn += ev_onMenuBtn;
	}

	void OnDestroy ()
	{
		// clean things up when the controller is destroyed.
		OnDrawnEqu = null;
		MenuBtn.OnMenuBtn -= ev_onMenuBtn;
	}

	/// <summary>
	/// True while at least one equipment number is not yet at max level; canPremiumDraw uses the
	/// same check.
	/// </summary>
	public bool canNormalDraw ()
	{
		return getDrawableEquNum ().Count > 0;
	}

	public bool canPremiumDraw ()
	{
		return getDrawableEquNum ().Count > 0;
	}

	void normalDraw ()
	{
		StartCoroutine (draw ("nrm_draw"));
	}

	void advancedDraw ()
	{
		StartCoroutine (draw ("adv_draw", "B", "A", 0.9f, 0.1f, 0, 00.0f));
	}

	void premiumDraw ()
	{
		StartCoroutine (draw ("prm_draw", "A", "S", 0.9f, 0.1f, 0, 00.0f));
	}

	void premiumDraw_gold ()
	{
		StartCoroutine (draw ("prm_draw_gold"));
	}

	void premiumDraw_gem ()
	{
		StartCoroutine (draw ("prm_draw_gem"));
	}

	IEnumerator draw (string type)
	{
		if (AccountController.GetInstance ().DataLoaded == false) {
			yield break;
		}

		// Account data is reloaded before the price check and purchase, but only after confirming
		// that an initial load has already happened.
		yield return StartCoroutine (AccountController.GetInstance ().loadData ());
		PriceSingle price = null;

		if (type == "nrm_draw") {
			price = PriceController.NormalDraw ();
		} else if (type == "prm_draw_gold") {
			price = PriceController.PremiumDraw_coin ();
		} else if (type == "prm_draw_gem") {
			price = PriceController.PremiumDraw_gem ();
		}

		if (!PriceController.Instance.Buyable (price, true)) {
			yield break;
		}

		yield return StartCoroutine (PriceController.Instance.Buy (price));

		// Determine if the draw was success.
		Values.DrawEquipmentType drawType = type == "nrm_draw" ? Values.DrawEquipmentType.Normal : Values.DrawEquipmentType.Premium;
		int index = 0;

		// The Values chances are summed cumulatively against a roll in 0..100; for example,
		// chances {60, 30, 10} with a roll of 75 give sums of 60 and then 90, so index 1 is
		// chosen. If the roll reaches the total, index ends at chances.Length.
		float randf = UnityEngine.Random.Range (0, 100.0f);
		float chanceRange = 0;
		float[] chances = Values.DrawEquipmentChances (drawType);
		while (index < chances.Length) {
			chanceRange += chances [index];
			if (randf < chanceRange) {
				break;
			}
			++index;
		}
		int drawnNum = Values.DrawEquipmentIndexToNum (index);
		string ownedEqu = AccountController.GetInstance ().getOwnedEquFromNum (drawnNum);
		DrawnNum = drawnNum;
		// There are three outcomes: equipment not owned is unlocked; owned equipment at max level
		// is refunded with coins; otherwise it is levelled up, and the message shows the new level
		// lvl+1.
		if (ownedEqu == null) {
			DrawnMessage = string.Format (Localization.instance.Get ("you_have_unlocked"), Strings.EquNameFromNum (drawnNum));
			DrawnLvUp = false;
			DrawnCoins = false;
			EquipmentsController.GetInstance ().unlockEqu (drawnNum);

		} else if (Values.EquLvl (ownedEqu) >= Values.EquMaxLvl ()) {
			DrawnLvUp = false;
			DrawnCoins = true;
			// if maximum level, get coin.
			int coins = Values.DrawEquipmentRefundCoins (drawType);
			DrawnMessage = string.Format (Localization.instance.Get ("drawn_coins_num"), coins.ToString ());
			AccountController.GetInstance ().Data.gold += coins;
		} else {
			DrawnLvUp = true;
			DrawnCoins = false;
			int lvl = Values.EquLvl (ownedEqu);
			DrawnMessage = string.Format (Localization.instance.Get ("You have been rewarded {0}"), Strings.EquName (ownedEqu)) + "\n" + string.Format (Localization.instance.Get ("Lv {0}"), (lvl + 1).ToString ());
			EquipmentsController.GetInstance ().lvlUpEqu (drawnNum);
		}

		// notify progress.
		GameSessionDataController.GetInstance ().incrementData (GameSessionDataType.Draw);

		// save any data change.
		GameSessionDataController.GetInstance ().flushSessionDataToPermanentSave ();
		// Saving happens after the session flush, and the result view and event come only once
		// saving has finished.
		yield return StartCoroutine (AccountController.GetInstance ().saveData ());

		MenuController.GetInstance ().AddView (UIViewType.Draw_equ_result, true, false);

		if (OnDrawnEqu != null) {
			OnDrawnEqu (drawnNum);
		}
	}

	/// <summary>
	/// chance1 is split evenly across the drawable numbers of grade1, and chance2 across those of
	/// grade2. If one grade has none, the other grade receives chance1+chance2.
	/// </summary>
	IEnumerator draw (string type, string grade1, string grade2, float chance1, float chance2, int coins, float chanceCoins)
	{
		if (AccountController.GetInstance ().DataLoaded == false) {
			yield break;
		}

		yield return StartCoroutine (AccountController.GetInstance ().loadData ());

		PriceSingle price = null;

		if (type == "nrm_draw") {
			price = PriceController.NormalDraw ();
		} else if (type == "adv_draw") {
			price = PriceController.AdvanceDraw ();
		} else if (type == "prm_draw") {
			price = PriceController.PremiumDraw ();
		}

		if (!PriceController.Instance.Buyable (price, true)) {
			yield break;
		}

		yield return StartCoroutine (PriceController.Instance.Buy (price));

		// Determine if the draw was success.
		_chances.Clear ();
		_num.Clear ();
		totalChance = 0;
		List<int> grade1Nums = getDrawableEquNumOfGrade (grade1);
		List<int> grade2Nums = getDrawableEquNumOfGrade (grade2);
		for (int i = 0; i < grade1Nums.Count; ++i) {
			// For example, with three drawable grade1 numbers, one grade2 number, chance1 0.9 and
			// chance2 0.1, each grade1 entry gets 0.3 and the grade2 entry gets 0.1.
			_chances.Add ((grade2Nums.Count == 0 ? (chance1 + chance2) : chance1) / grade1Nums.Count);
			_num.Add (grade1Nums [i]);
		}
		for (int i = 0; i < grade2Nums.Count; ++i) {
			_chances.Add ((grade1Nums.Count == 0 ? (chance1 + chance2) : chance2) / grade2Nums.Count);
			_num.Add (grade2Nums [i]);
		}
		// The coin outcome is always appended last as number -1 with weight chanceCoins, so when
		// both grades are empty it is the only entry.
		_chances.Add (chanceCoins);
		_num.Add (-1);
		for (int i = 0; i < _chances.Count; ++i) {
			totalChance += _chances [i];
		}
		// The roll is walked cumulatively with <=; for example, weights 0.3, 0.3, 0.3, 0.1, 0 with
		// a roll of 0.65 pass 0.3 and 0.6 and stop at 0.9, picking the third entry. If no entry is
		// reached, drawnNum stays -1.
		float rand = UnityEngine.Random.Range (0, totalChance);
		float it = 0;
		int drawnNum = -1;
		for (int i = 0; i < _num.Count; ++i) {
			it += _chances [i];
			if (rand <= it) {
				drawnNum = _num [i];
				break;
			}
		}
		// -1 means the coin entry was chosen, so coins are credited instead of any equipment.
		if (drawnNum == -1) {
			// got coin rewarded.
			MenuController.GetInstance ().ShowPopUp (
				string.Format (Localization.instance.Get ("You have drawn \n\n{0} Coins."), coins.ToString ()),
				Localization.instance.Get ("Result")
			);
			AccountController.GetInstance ().Data.gold += coins;
		} else {
			string ownedEqu = AccountController.GetInstance ().getOwnedEquFromNum (drawnNum);
			if (ownedEqu == null) {
				MenuController.GetInstance ().ShowPopUp (
					string.Format (Localization.instance.Get ("You have drawn \n\n{0}\n\n and unlocked the equipment."), Strings.EquNameFromNum (drawnNum)),
					Localization.instance.Get ("Result")
				);
				EquipmentsController.GetInstance ().unlockEqu (drawnNum);
			} else {
				int lvl = Values.EquLvl (ownedEqu);
				MenuController.GetInstance ().ShowPopUp (
					string.Format (Localization.instance.Get ("You have drawn \n\n{0}.\n\n Level up from {1} to {2}"), Strings.EquName (ownedEqu), lvl.ToString (), (lvl + 1).ToString ()),
					Localization.instance.Get ("Result"));
				EquipmentsController.GetInstance ().lvlUpEqu (drawnNum);
			}
		}

		// notify progress.
		GameSessionDataController.GetInstance ().incrementData (GameSessionDataType.Draw);

		// save any data change.
		GameSessionDataController.GetInstance ().flushSessionDataToPermanentSave ();
		yield return StartCoroutine (AccountController.GetInstance ().saveData ());

		if (OnDrawnEqu != null) {
			OnDrawnEqu (drawnNum);
		}
	}

	/// <summary>
	/// Starts from every number 1..EquTotalNum and removes owned equipment that is at max level.
	/// Owned IDs whose number is no longer in the list are skipped, so a number is removed at most
	/// once.
	/// </summary>
	List<int> getDrawableEquNum ()
	{
		List<string> ownEqu = AccountController.GetInstance ().getAllOwnedEqus ();
		List<int> res = new List<int> ();
		for (int i = 1; i <= Values.EquTotalNum (); ++i) {
			res.Add (i);
		}
		foreach (string equ in ownEqu) {
			if (res.Contains (Values.EquNum (equ)) == false) {
				continue;
			}
			if (EquipmentsController.GetInstance ().isEquMaxLvl (equ)) {
				// remove from the draw list.
				res.Remove (Values.EquNum (equ));
			}
		}
		return res;
	}

	/// <summary>
	/// Starts from the numbers of the given grade only, then removes owned equipment of that grade
	/// that is at max level; owned IDs whose number is not in the list are skipped.
	/// </summary>
	List<int> getDrawableEquNumOfGrade (string grade)
	{
		List<string> ownEqu = AccountController.GetInstance ().getAllOwnedEqus ();
		List<int> res = new List<int> ();
		for (int i = 1; i <= Values.EquTotalNum (); ++i) {
			if (Values.EquGradeFromNum (i) == grade) {
				res.Add (i);
			}
		}
		foreach (string equ in ownEqu) {
			if (res.Contains (Values.EquNum (equ)) == false) {
				continue;
			}
			if (Values.EquGrade (equ) == grade && EquipmentsController.GetInstance ().isEquMaxLvl (equ)) {
				// remove from the draw list.
				res.Remove (Values.EquNum (equ));
			} else if (Values.EquGrade (equ) != grade) {
				res.Remove (Values.EquNum (equ));
			}
		}
		return res;
	}
}
