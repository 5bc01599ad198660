/*
 * Drives a character-browsing screen: it keeps one character number and redraws every label,
 * sprite, arrow button and buy/select group from it. Menu, character and account events all end in
 * setElementsFromIndex_real, the only place that changes _currentCharNum. When the view is added
 * it jumps to the account's selected character. When it is reopened, or a level, unlock or
 * account-data event arrives, it redraws the same number. The next/prev menu buttons step the
 * number within 1..maxCharNum, and handlers are subscribed in Awake and removed in OnDestroy.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterViewController : MonoBehaviour
{
	public UILabel nameLabel;
	public UILabel lvLabel;
	public UISprite gradeSpr;
	public UILabel multipleLabel;
	public UILabel playerMultiplierLabel;

	/// <summary>
	/// Starts at 0 until the first redraw sets it; the prev check stops at 1, so browsing runs from
	/// 1 to maxCharNum.
	/// </summary>
	private int _currentCharNum = 0;
	/// <summary>
	/// Upper bound of browsing, checked by ev_menuBtn and used to disable the next arrow when
	/// reached.
	/// </summary>
	public int maxCharNum = 7;

	public MenuBtn infoBtn;
	public MenuBtn prevBtn;
	public MenuBtn nextBtn;

	public UILabel skillLabel;

	public GameObject selectGrp;
	public GameObject buyGrp;
	public GameObject lockedGrp;
	public GameObject buyNowGrp;
	
	public MenuBtn selectBtn;
	public UILabel selectBtnLabel;

	public MenuBtn price1Btn;
	public UILabel price1Label;
	public MenuBtn price2Btn;
	public UILabel price2Label;

	public UILabel lockedLabel;

	void ev_viewAdded(UIViewType type)
	{
		if (type == UIViewType.Character)
		{
			// On add, the view starts at the character the account has selected, not at the last
			// one browsed.
			setElementsFromIndex_real(Values.CharNum (AccountController.GetInstance ().Data.charID));
		}
	}

	void ev_viewOpened(UIViewType type)
	{
		if (type == UIViewType.Character)
		{
			// On reopen the last browsed character is kept.
			setElementsFromIndex_real (_currentCharNum);
		}
	}

	void ev_charLvlUp(int i, int j)
	{
		// Redraws only while the view is visible; a hidden view is redrawn by ev_viewOpened when
		// shown again.
		if (gameObject.activeInHierarchy)
		{
			setElementsFromIndex (_currentCharNum);
		}
	}

	void ev_charUnlocked(int i)
	{
		if (gameObject.activeInHierarchy)
		{
					setElementsFromIndex (_currentCharNum);
		}
	}

	void ev_menuBtn(MenuBtnType type, object parameter)
	{
		if (type == MenuBtnType.select_next_char)
		{
			// With maxCharNum 7, a press at 7 does nothing; the next arrow is also disabled there
			// by the redraw.
			if (_currentCharNum < maxCharNum)
			setElementsFromIndex (_currentCharNum + 1);
		}
		if (type == MenuBtnType.select_prev_char)
		{
			// From 2 this goes to 1; at 1 nothing happens, matching the disabled prev arrow.
			if (_currentCharNum > 1)
			setElementsFromIndex (_currentCharNum - 1);
		}
	}

	void ev_rDataUpdated()
	{
		if (gameObject.activeInHierarchy)
		{
			setElementsFromIndex (_currentCharNum);
		}
	}

	void Awake ()
	{
		MenuController.OnViewAdded += ev_viewAdded;
		MenuController.OnViewOpened += ev_viewOpened;
		CharactersController.OnCharLvlUp += ev_charLvlUp;
		CharactersController.OnCharUnlocked += ev_charUnlocked;
		MenuBtn.OnMenuBtn += ev_menuBtn;
		AccountController.OnRDataUpdated += ev_rDataUpdated;
	}

	void OnDestroy()
	{
		MenuController.OnViewAdded -= ev_viewAdded;
		MenuController.OnViewOpened -= ev_viewOpened;
		CharactersController.OnCharLvlUp -= ev_charLvlUp;
		CharactersController.OnCharUnlocked -= ev_charUnlocked;
		MenuBtn.OnMenuBtn -= ev_menuBtn;
		AccountController.OnRDataUpdated -= ev_rDataUpdated;
	}


	void setElementsFromIndex (int i)
	{
		setElementsFromIndex_real(i);
	}

	IEnumerator setElementsFromIndex_delayed (int i)
	{
		// When run as a coroutine, waits one frame before redrawing.
		yield return null;
		setElementsFromIndex_real (i);
	}

	// i >= 1
	void setElementsFromIndex_real (int i)
	{
		// Stored first so later events redraw this same character.
		_currentCharNum = i;
	
		nameLabel.text = Strings.CharName (i);
		// update character model
		RenderCharacterController.GetInstance ().selectCharacter (i.ToString ());
		// A null id means the character is not owned: the level shows as 1 and lvl stays 1, so
		// multiple and skill text use level 1.
		string charId = AccountController.GetInstance ().getOwnedCharFromCharNum (i);
		int lvl = 1;
		if (charId == null)
		{
			lvLabel.text = "1";
		}
		else
		{
			lvl = Values.CharLvl (charId);
			lvLabel.text = lvl.ToString ();
		}
		gradeSpr.spriteName = Strings.SpriteNames.CharGrade (Values.CharGradeFromNum (i));
		multipleLabel.text = Values.CharMultiple (i, lvl).ToString ();
		// One plus the score factor of the account level, in the "N" number format (for example
		// 1.25).
		playerMultiplierLabel.text = (1f + Values.scoreFactorFromLvl (AccountController.GetInstance ().Data.lvl)).ToString ("N");

		infoBtn.parameter = i;
		// The arrows are disabled at the ends of the range (collider off, greyed by UpdateColor),
		// mirroring the bounds in ev_menuBtn.
		if (i <= 1)
		{
			prevBtn.GetComponent<Collider>().enabled = false;
			prevBtn.GetComponent<UIButton>().UpdateColor(false, true);
		}
		else
		{
			prevBtn.GetComponent<Collider>().enabled = true;
			prevBtn.GetComponent<UIButton>().UpdateColor(true, true);
		}
		if (i == maxCharNum)
		{
			nextBtn.GetComponent<Collider>().enabled = false;
			nextBtn.GetComponent<UIButton>().UpdateColor(false, true);
		}
		else
		{
			nextBtn.GetComponent<Collider>().enabled = true;
			nextBtn.GetComponent<UIButton>().UpdateColor(true, true);
		}

		skillLabel.text = Strings.CharSkillDesc (i, lvl, false, false);
		
		// All three buttons are hidden first; each branch below turns on only those it needs.
		selectBtn.gameObject.SetActive (false);
		price1Btn.gameObject.SetActive (false);
		price2Btn.gameObject.SetActive (false);
		// if selected
		if (Values.CharNum (AccountController.GetInstance ().Data.charID) == i)
		{
			// show select group
			selectGrp.SetActive (true);
			buyGrp.SetActive (false);
			lockedGrp.SetActive (false);
			buyNowGrp.SetActive (false);
			
			selectBtn.gameObject.SetActive (true);
			selectBtnLabel.text = Localization.instance.Get ("Selected").ToUpper ();
			// The selected character still shows the button, but disabled and labelled Selected.
			selectBtn.GetComponent<Collider>().enabled = false;
			selectBtn.GetComponent<UIButton>().UpdateColor(false, true);
		}
		else
		{
			// if not unlocked
			if (charId == null)
			{
				// set price holder
				price1Label.text = PriceController.CharUnlock (i, false).gold.ToString ("N0");
				price2Label.text = PriceController.CharUnlock (i, true).gems.ToString ("N0");
				// Gold price goes on price1 (buyNow false), gem price on price2 (buyNow true);
				// each button gets its own UnlockCharPrm object, because a shared one would make
				// both buttons carry the same buyNow.
				UnlockCharPrm prm = new UnlockCharPrm();
				prm.num = i;
				prm.buyNow = false;
				price1Btn.parameter = prm;
				price1Btn.type = MenuBtnType.unlock_char;
				prm = new UnlockCharPrm();
				prm.num = i;
				prm.buyNow = true;
				price2Btn.parameter = prm;
				price2Btn.type = MenuBtnType.unlock_char;

				// When purchase with gold is not yet allowed, the locked reason replaces the buy
				// group, but the buy-now group stays visible.
				if (!CharactersController.GetInstance ().isCharPurchaseUnlocked (i))
				{
					// display locked label
					selectGrp.SetActive (false);
					buyGrp.SetActive (false);
					lockedGrp.SetActive (true);
					buyNowGrp.SetActive (true);
					lockedLabel.text = Strings.CharLockedReason (i).ToUpper ();
				}
				else
				{
					// display both buttons
					selectGrp.SetActive (false);
					buyGrp.SetActive (true);
					lockedGrp.SetActive (false);
					buyNowGrp.SetActive (true);

				}
			}
			else
			{
				// show select
				selectGrp.SetActive (true);
				buyGrp.SetActive (false);
				lockedGrp.SetActive (false);
				buyNowGrp.SetActive (false);
				selectBtn.gameObject.SetActive (true);
				selectBtnLabel.text = Localization.instance.Get ("Select").ToUpper ();
				selectBtn.GetComponent<Collider>().enabled = true;
				selectBtn.GetComponent<UIButton>().UpdateColor(true, true);
				// Owned but not selected: the button sends select_char with this character number.
				selectBtn.type = MenuBtnType.select_char;
				selectBtn.parameter = i;

			}
		}

	}
}
