/*
 * Shows the result panel of a booster draw. The belongObj objects are hidden at Awake, shown when
 * the Draw_booster_result view is added or opened, and hidden when it is removed or closed. When
 * DrawBoosterController reports a finished draw, the price label and up to two booster slots are
 * filled from its current state.
 */
using UnityEngine;
using System.Collections.Generic;

public class DrawBoosterResultViewController : MonoBehaviour {
	public UILabel priceLabel;
	public UILabel rbDescLabel;
	public UILabel rbDescLabel2;
	
	public UISprite rbSpr1;
	public UISprite rbSpr2;
	
	public GameObject[] belongObj;
	
	void ev_viewAddedOrOpened (UIViewType obj) {
		if (obj == UIViewType.Draw_booster_result) {
			activateObjs(true);
		}
	}

	void ev_viewRemovedOrClosed (UIViewType obj) {
		if (obj == UIViewType.Draw_booster_result) {
			activateObjs(false);
		}
	}

	/// <summary>
	/// The first two entries of the current boosters fill the two slots. A missing entry clears its
	/// description and hides its sprite, so a single booster leaves slot two blank.
	/// </summary>
	void ev_finishedDrawing (int i) {
		priceLabel.text = DrawBoosterController.GetInstance().getCurrentDrawPrice(false).gold.ToString();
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
			rbDescLabel2.text = Strings.RandomBoosterDesc(rbs[1]);
			rbSpr2.spriteName = Strings.SpriteNames.Booster(rbs[1]);
			rbSpr2.enabled = true;
		} else {
			rbDescLabel2.text = string.Empty;
			rbSpr2.enabled = false;
		}	
	}
	
	/// <summary>
	/// Subscribing in Awake rather than OnEnable lets the handlers run while the panel objects are
	/// inactive.
	/// </summary>
	void Awake () {
		activateObjs(false);
		MenuController.OnViewAdded += this.ev_viewAddedOrOpened;
		MenuController.OnViewOpened += this.ev_viewAddedOrOpened;
		MenuController.OnViewRemoved += this.ev_viewRemovedOrClosed;
		MenuController.OnViewClosed += this.ev_viewRemovedOrClosed;
		DrawBoosterController.OnFinishedDrawing += this.ev_finishedDrawing;
	}
	
	void OnDestroy () {
		MenuController.OnViewAdded -= this.ev_viewAddedOrOpened;
		MenuController.OnViewOpened -= this.ev_viewAddedOrOpened;
		MenuController.OnViewRemoved -= this.ev_viewRemovedOrClosed;
		MenuController.OnViewClosed -= this.ev_viewRemovedOrClosed;
		DrawBoosterController.OnFinishedDrawing -= this.ev_finishedDrawing;
	}
	
	void activateObjs (bool b) {
		for (int i = 0; i < belongObj.Length; i ++) {
			belongObj[i].SetActive(b);
		}
	}
}
