/*
 * Handles skill unlocking and levelling. It listens to menu buttons and to character and equipment
 * level-ups. When a button asks for a skill level-up, it loads account data, checks and charges
 * the price, raises the level and saves. When a character or equipment reaches level 10, it
 * unlocks a linked skill. Both paths update the game's list of activated items so that only the
 * current skill id stays in it.
 */
using UnityEngine;
using System.Collections;
using System;

public class SkillsController : MonoBehaviour
{
	#region Event Action
	public static Action<int, int> OnSkillLvlUp; //lvl up sucessful 第几个skill， 第几等级
	#endregion

	#region Static Members

	/// <summary>
	/// Set in Awake, so GetInstance returns null until this component has woken.
	/// </summary>
	private static SkillsController _instance;
	public static SkillsController GetInstance()
	{
		return _instance;
	}

	#endregion

	#region Event Response

	private void ev_menuBtn(MenuBtnType type, object param)
	{
		if(type == MenuBtnType.lv_skill)
		{
			// For lv_skill, the button parameter must be a boxed int skill number, or the cast
			// throws.
			StartCoroutine(tryPurchaseLvlUpSkill((int)param));
		}
	}

	private void ev_charLvlUp(int charNum, int lvl)
	{
		StartCoroutine(tryUnlockSkill(Values.CharID(charNum, lvl)));
	}

	private void ev_equLvlUp(int equNum, int lvl)
	{
		StartCoroutine(tryUnlockSkill(Values.EquID(equNum, lvl)));
	}
	#endregion

	#region MonoBehaviour Methods

	void Awake()
	{
		_instance = this;

		MenuBtn.OnMenuBtn += ev_menuBtn;
		CharactersController.OnCharLvlUp += ev_charLvlUp;
		EquipmentsController.OnEquLvlUp += ev_equLvlUp;
	}
	void OnDestroy()
	{
		// Clears every subscriber to the static event, so listeners do not outlive this
		// controller.
		OnSkillLvlUp = null;

		MenuBtn.OnMenuBtn -= ev_menuBtn;
		CharactersController.OnCharLvlUp -= ev_charLvlUp;
		EquipmentsController.OnEquLvlUp -= ev_equLvlUp;
	}


	#endregion

	#region Public Methods

	public void lvlUpSkill(int num)
	{
		// The next level is worked out from the owned skill id. A skill at level 3 is saved as
		// level 4, and 4 is broadcast.
		int lvl = Values.SkillLvl(AccountController.GetInstance().getOwnedSkillFromNum(num));
		AccountController.GetInstance().setSkillLvl(num, lvl+1);

		setSkillActiveItem(num);
		
		if(OnSkillLvlUp != null) OnSkillLvlUp(num, lvl+1);
	}

	public bool isSkillMaxLvl(string id)
	{
		// Any level from 10 upward counts as maximum.
		return Values.SkillLvl(id) >= 10;
	}

	public int lastSkillNum()
	{
		return 208;
	}

	public void unlockSkill(int num)
	{
		AccountController.GetInstance().setOwnedId("s", num, 1);

		setSkillActiveItem(num);

		MenuController.GetInstance().ShowPopUp(string.Format(Localization.instance.Get("You have unlocked \n{0}"), Strings.SkillNameFromNum(num)), Localization.instance.Get("Congratulations!").ToUpper());
	}

	#endregion

	#region Protected Methods

	private void setSkillActiveItem(int skillNum)
	{
		// Removes every activated id starting with "s_" plus the number, so no earlier level of
		// the skill stays active next to the new one.
		GameController.GetInstance().getActivatedItems().RemoveAll((_id) => _id.StartsWith("s_"+skillNum)); //Remove X:y (y=lvl)

		string _skillId = AccountController.GetInstance().getOwnedSkillFromNum(skillNum);

		// If the skill is not owned, the old ids are still removed and nothing is added.
		if(string.IsNullOrEmpty(_skillId)) return;

		GameController.GetInstance().getActivatedItems().Add(_skillId);
	}

	#endregion

	#region Coroutines

	private IEnumerator tryPurchaseLvlUpSkill(int num)
	{
		// Nothing happens until account data has loaded once. The data is then reloaded before the
		// price check, so the check uses the current level.
		if(!AccountController.GetInstance().DataLoaded) yield break;

		yield return StartCoroutine(AccountController.GetInstance().loadData());

		int _skillCurrentLvl = Values.SkillLvl(AccountController.GetInstance().getOwnedSkillFromNum(num));
		PriceSingle _priceSingle = PriceController.SkillUpgrade(num, _skillCurrentLvl + 1);

		// If the price is not affordable, the coroutine stops before any charge, level change or
		// save.
		if(!PriceController.Instance.Buyable(_priceSingle, true)) yield break;
		
		// The skill level is raised only after Buy has finished.
		yield return StartCoroutine(PriceController.Instance.Buy(_priceSingle, false, null, false));

		lvlUpSkill(num);

		yield return StartCoroutine(AccountController.GetInstance().saveData(0));
	}

	private IEnumerator tryUnlockSkill(string id)
	{
		string _type = AccountController.GetInstance().getOwnedIdType(id);

		int _lvl = 0;

		if(_type == "p")
		{
			_lvl = Values.CharLvl(id);
		}
		else if(_type == "e")
		{
			_lvl = Values.EquLvl(id);
		}
		else
		{
			yield break;
		}

		// A skill unlocks only when the level is exactly 10, so any later level-up above 10 does
		// not unlock it again.
		if(_lvl != 10) yield break;

		yield return StartCoroutine(AccountController.GetInstance().loadData());

		if(_type == "p")
		{
			// Character skills are numbered from 100 and equipment skills from 200. Character 3,
			// for example, unlocks skill 103.
			unlockSkill(100+Values.CharNum(id));
		}
		else if(_type == "e")
		{
			unlockSkill(200+Values.EquNum(id));
		}

		yield return StartCoroutine(AccountController.GetInstance().saveData(0));
	}

	#endregion
}
