/*
 * Animates a gift draw. The draw event puts the real prize in the chosen slot, fills every other
 * slot with a random gift and plays the chosen slot's tween. After otherPrizeShowDelaySec the
 * other slots are revealed. After popupShowDelaySec the UI is unblocked, the received-gift popup
 * appears and popViewBtn is shown. Adding the view resets the tweens and circle sprites and hides
 * that button.
 */
using UnityEngine;
using System.Collections;

public class GiftDrawViewController : MonoBehaviour 
{
	public UIPlayTween[] tweenSelected;
	public UIPlayTween[] tweenUnselected;
	public UILabel[] prizeLbl;
	public UISprite[] prizeSpr;
	public UISprite[] circleSpr;

	public GameObject popViewBtn;

	public float otherPrizeShowDelaySec;
	public float popupShowDelaySec;

	void ev_addView(UIViewType obj)
	{
		if(obj == UIViewType.Gift_draw)
		{
			Reset();
		}
	}

	void ev_drawnGift(global::Values.GiftType prize, int index)
	{
		StartCoroutine(Play(prize, index));
	}

	void Awake()
	{
		MenuController.OnViewAdded += ev_addView;
		GiftController.OnDrawnGift += ev_drawnGift;
	}

	void OnDestroy()
	{
		MenuController.OnViewAdded -= ev_addView;
		GiftController.OnDrawnGift -= ev_drawnGift;
	}


	public void Reset()
	{
		UITweener[] tweeners = GetComponentsInChildren<UITweener>(true);
		foreach(UITweener tween in tweeners)
		{
			// Tweens in group 1 keep their current state during a reset.
			if(tween.tweenGroup != 1)
				tween.ResetToBeginning();
		}

		for(int i = 0;i < circleSpr.Length; i++)
		{
			circleSpr[i].alpha = 0;
		}

		popViewBtn.SetActive(false);
	}

	/// <summary>
	/// index must be valid for prizeLbl, prizeSpr and tweenSelected. The loops run to
	/// prizeLbl.Length, so prizeSpr and tweenUnselected need at least that many entries.
	/// </summary>
	public IEnumerator Play(global::Values.GiftType prize, int index)
	{
		// Menu input stays blocked for the whole animation and is released just before the popup.
		MenuController.GetInstance().BlockUIs = true;

		prizeLbl[index].text = Strings.GiftName(prize);
		prizeSpr[index].spriteName = Strings.SpriteNames.Gift(prize);

		// The other slots are only filler; the popup names the real prize alone.
		for(int i = 0;i < prizeLbl.Length; i++)
		{
			if(i == index)
				continue;

			global::Values.GiftType otherPrize = GiftController.Instance.getRandomGiftEqualized();
			prizeLbl[i].text = Strings.GiftName(otherPrize);
			prizeSpr[i].spriteName = Strings.SpriteNames.Gift(otherPrize);
		}

		tweenSelected[index].Play(true);

		yield return new WaitForSeconds(otherPrizeShowDelaySec);

		for(int i = 0;i < prizeLbl.Length; i++)
		{
			if(i == index)
				continue;
			tweenUnselected[i].Play(true);
		}

		yield return new WaitForSeconds(popupShowDelaySec);

		MenuController.GetInstance().BlockUIs = false;
		MenuController.GetInstance().ShowPopUp(string.Format(Localization.instance.Get("gift_receive_msg"), Strings.GiftName(prize)), string.Empty);

		popViewBtn.SetActive(true);
	}
}
