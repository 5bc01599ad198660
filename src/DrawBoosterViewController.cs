/*
 * Drives the booster draw screen through events. OnStartedDrawing clears the first slot and hides
 * both button sets. OnFinishedDrawing spins the animation for one second and stops it on the first
 * drawn booster. The spinner's finished event then refreshes labels, buttons and the idle spin.
 * Opening the view and account data updates also refresh the labels, and while enabled a repeating
 * call updates the heart timer every second.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DrawBoosterViewController : MonoBehaviour {
	public UILabel redrawPriceLabel;
	public UILabel rbDescLabel;
	public UILabel rbDescLabel2;
	
	public UISprite rbSpr1;
	public UISprite rbSpr2;
	
	public UILabel priceLabel;
	public GameObject drawBtns;
	public GameObject redrawBtns;
	public GameObject stopBtn;
	
	public UISprite[] energySpr;
	public UILabel energyLabel;
	
	public SpinObjectsAnimation spinAnimation;
	
	/// <summary>
	/// While true, SetEnergyLabel leaves the label as it is; it is cleared on enable and on every
	/// account data update.
	/// </summary>
	private bool refreshingEnergy = false;
	
	void ev_viewAddedOrOpened (UIViewType vt) {
		if (vt == UIViewType.Draw_booster) {
			setElements();
			setSpin();
		}
	}
	
	void ev_startedDrawing (int i) {
		rbDescLabel.text = string.Empty;
		rbSpr1.enabled = false;
		drawBtns.SetActive(false);
		redrawBtns.SetActive(false);
	}
	
	void ev_finishedDrawing (int i) {
		StartCoroutine(startAndEndSpin());
	}
	
	void ev_finishedSpinning () {
		setElements();
		setSpin();
	}
	
	void ev_menuBtn (MenuBtnType type, object p) {
		if (type == MenuBtnType.stop_draw_booster_spinner) {
			stopBtn.SetActive(false);
		}
	}
	
	/// <summary>
	/// Reads rbs[0] after the wait, so the draw must already hold at least one booster; the stop
	/// index comes from Values.SpinIndex of that booster.
	/// </summary>
	IEnumerator startAndEndSpin () {
		spinAnimation.startSpin();
		
		yield return new WaitForSeconds(1);
		
		List<string> rbs = DrawBoosterController.GetInstance().getCurrentBoosters();
		spinAnimation.stopSpin(Values.SpinIndex(rbs[0]));
	}
	
	void Awake () {
		MenuController.OnViewAdded += this.ev_viewAddedOrOpened;
		MenuController.OnViewOpened += this.ev_viewAddedOrOpened;
		DrawBoosterController.OnFinishedDrawing += this.ev_finishedDrawing;
		AccountController.OnRDataUpdated += onRDataUpdated;
		SpinObjectsAnimation.OnFinishedSpinning += this.ev_finishedSpinning;
		DrawBoosterController.OnStartedDrawing += this.ev_startedDrawing;
		MenuBtn.OnMenuBtn += this.ev_menuBtn;
	}

	void OnDestroy () {
		MenuController.OnViewAdded -= this.ev_viewAddedOrOpened;
		MenuController.OnViewOpened -= this.ev_viewAddedOrOpened;
		DrawBoosterController.OnFinishedDrawing -= this.ev_finishedDrawing;
		AccountController.OnRDataUpdated -= onRDataUpdated;
		SpinObjectsAnimation.OnFinishedSpinning -= this.ev_finishedSpinning;
		DrawBoosterController.OnStartedDrawing -= this.ev_startedDrawing;
		MenuBtn.OnMenuBtn -= this.ev_menuBtn;
	}

	void OnDisable () {
		StopCoroutine("startAndEndSpin");
		// Stops the per-second label refresh that OnEnable starts again.
		CancelInvoke("SetEnergyLabel");
		
	}
	
	/// <summary>
	/// With a drawn booster, the spinner rests on that booster's index. With none, it spins slowly
	/// from a random start index of 0 to 8, since Range excludes 9. The state check keeps an
	/// already slow spin from being restarted.
	/// </summary>
	void setSpin () { 
		List<string> rbs = DrawBoosterController.GetInstance().getCurrentBoosters();
		if (rbs.Count > 0) {
			spinAnimation.setIndex(Values.SpinIndex(rbs[0]));
		} else if (spinAnimation.state != SpinObjectsAnimation.State.SlowSpinning) {
			spinAnimation.setIndex(UnityEngine.Random.Range(0, 9));
			spinAnimation.slowSpin();
		}
	}

	void setElements () {
		priceLabel.text = DrawBoosterController.GetInstance().getCurrentDrawPrice(false).gold.ToString();
		redrawPriceLabel.text = DrawBoosterController.GetInstance().getCurrentDrawPrice(false).gold.ToString();
		
		List<string> rbs = DrawBoosterController.GetInstance().getCurrentBoosters();
		if (rbs.Count > 0) {
			rbDescLabel.text = Strings.RandomBoosterDesc(rbs[0]);
			rbSpr1.spriteName = Strings.SpriteNames.Booster(rbs[0]);
			rbSpr1.enabled = true;
		} else {
			rbDescLabel.text = string.Empty;
			rbSpr1.enabled = false;
		}
		
		if (rbs.Count > 1) {
			rbSpr2.spriteName = Strings.SpriteNames.Booster(rbs[1]);
		} else {
			rbDescLabel2.text = string.Empty;
			rbSpr2.enabled = false;
		}
		
		// With no booster yet, the draw buttons show; once one exists, the redraw buttons replace
		// them.
		if (rbs.Count == 0) {
			drawBtns.SetActive(true);
			redrawBtns.SetActive(false);
		} else {
			drawBtns.SetActive(false);
			redrawBtns.SetActive(true);
		}

		stopBtn.SetActive(false);	
		
		// Needs at least five sprites. Sprite i is lit when i + 1 <= hearts, so 3 hearts light
		// sprites 0 to 2, and more than 5 hearts light all of them.
		int hearts = AccountController.GetInstance().Data.hearts;
		for (int i = 0; i < 5; i++) {
			energySpr[i].enabled = (i + 1 <= hearts);
		}
	}
	
	void onRDataUpdated () {
		refreshingEnergy = false;
		
		// Skips UI work while the screen is hidden; the view added or opened event refreshes it
		// later.
		if (!gameObject.activeInHierarchy) return;
		setElements();
	}

	void OnEnable () {
		// The first call runs at once, then one call every second until OnDisable cancels it.
		InvokeRepeating("SetEnergyLabel", 0f, 1f);
		refreshingEnergy = false;
	}
	
	void SetEnergyLabel () {
		if (refreshingEnergy) return;
		
		// Below five hearts with a regen time set, shows the time left until heartRegenTime as
		// minutes:seconds, treating the difference as seconds. 125.7 left gives "2:05", and a
		// passed time shows "0:00".
		if (AccountController.GetInstance().Data.hearts < 5 && AccountController.GetInstance().Data.heartRegenTime != 0) {				
			double currentTime = TimeController.Instance.getCurrentTimeFromCache();
			double interval = AccountController.GetInstance().Data.heartRegenTime - currentTime;
			double spareTime = interval < 0?0:interval;                            
			String minutes = ((int)(spareTime/60)).ToString();                            
			String seconds = ((int)spareTime% 60).ToString("00");                            
			energyLabel.text = minutes+":"+seconds;
		} else {
			// Otherwise shows hearts above five: 7 gives Clamp(2, 0, 2) = 2, and 5 or fewer gives
			// 0 because a negative value is raised to the minimum first.
			energyLabel.text = Mathf.Clamp(AccountController.GetInstance().Data.hearts - 5, 0, AccountController.GetInstance().Data.hearts - 5).ToString();
		}
	}
}
