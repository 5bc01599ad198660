/*
 * Drives the in-game HUD. Each frame, Update reads the game, stage and stage-info controllers to
 * refresh coins, score and distance, the wing bar and label, and the boost and magnet fills. It
 * also shows distance milestones and eases the fly-off coin sprites toward their target.
 * prepareRun resets the coins and wing timing, then calls _OnEnable, which waits one frame before
 * enableElements sets the starting values; the in-game transition finishing does the same. Events
 * from other controllers show the stage-clear effect, toggle the boost panel, start the wing
 * cooldown and place a coin sprite where a coin was picked up.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class InGameViewController : MonoBehaviour 
{
	public UILabel coinLabel;
	public UILabel scoreLabel;
	public UILabel distLabel;
	public GameObject bstPanel;
	public GameObject stageClearLabel;
	public UISlider wingBar;
	public UISprite wingBarSpr;
	public UISprite wingSpr;
	public GameObject wingLabel;
	private float wingStartUnuseCD;
	public UILabel wingLabelText;

	float _wingInactiveStartVal;
	float _wingInactiveVal;
	/// <summary>
	/// Length of the current wing cooldown, used as the divisor for the bar in Update. prepareRun
	/// sets it from the config's starting value, and the end of a wing sets it from WingUnusableCD.
	/// </summary>
	float _wingInactiveSeconds;

	public UISprite bstSpr;
	public UISprite mgtSpr;
	public UISprite[] bsterSprs;

	public UITweener[] missionEff;

	public UIPlayTween distEff;
	public UILabel distLbl;
	/// <summary>
	/// Distance on the previous frame. A milestone fires when a 250 or 500 boundary lies between it
	/// and the current distance.
	/// </summary>
	float lastDist;

	public List<UISprite> flyOffCoins;
	public List<TweenColor> flyOffCoinsTweenColor;
	public List<UIPlayTween> flyOffCoinsButtonTween;
	public Transform flyOffPos;
	/// <summary>
	/// Index of the coin sprite used last. The sprites are reused in a ring, so each new pickup
	/// recycles the next one.
	/// </summary>
	int _flyOffCoinIndex;

	public Camera ui_GAME_Camera;

	public void EndMissionClearEff()
	{
		missionEff[0].gameObject.SetActive(false);
	}

	[ContextMenu("play eff")]
	void startMissionEff()
	{
		missionEff[0].gameObject.SetActive(true);
		for(int i = 0;i < missionEff.Length;i++)
		{
			missionEff[i].ResetToBeginning();
			missionEff[i].Play(true);
		}
	}

	void ev_wingBought()
	{
		enableElements();
	}

	void ev_stageClear(string missionId)
	{
		stageClearLabel.SetActive(true);
		startMissionEff();
	}

	void ev_consumableActive(string consumable, bool active)
	{
		// When a wing stops and wings remain, the cooldown length is captured. At that moment
		// WingUnusableCD equals _wingInactiveSeconds, so the bar starts at 0 and refills to 1 as
		// the cooldown runs out.
		if(consumable == "wing" && !active)
		{
			if(GameController.GetInstance().util_wing_ingame > 0)
			{
				wingStartUnuseCD = StageController.GetInstance().WingUnusableCD;
				_wingInactiveStartVal = _wingInactiveVal = wingBar.value +1;
				_wingInactiveSeconds = StageController.GetInstance().WingUnusableCD;
			}
		}
	}

	void ev_transFinished_on(UIViewType viewType)
	{
		if(viewType == UIViewType.In_game)
		{
			_OnEnable();
		}
	}

	void _OnEnable()
	{
		// Unity cannot start a coroutine on an inactive object, so nothing happens while the HUD
		// is hidden.
		if(gameObject.activeInHierarchy)
		{
			StartCoroutine(_enableElements());
		}
	}

	void Awake()
	{
		StageInfoController.OnStageClear += ev_stageClear;

		StageController.OnConsumableUsable += onCUsable;
		StageController.OnConsumableActive += ev_consumableActive;
		GameController.OnPrepareRun += prepareRun;

		UIViewComponent.OnTransitionFinished_on += ev_transFinished_on;

		CoinController.CoinEvent += flyOffCoinEff;

		GameController.OnWingBought += ev_wingBought;
	}

	void OnDestroy()
	{
		StageInfoController.OnStageClear -= ev_stageClear;
		StageController.OnConsumableUsable -= onCUsable;
		StageController.OnConsumableActive -= ev_consumableActive;
		GameController.OnPrepareRun -= prepareRun;

		UIViewComponent.OnTransitionFinished_on -= ev_transFinished_on;

		CoinController.CoinEvent -= flyOffCoinEff;

		GameController.OnWingBought -= ev_wingBought;
	}

	void onCUsable(string type, bool b)
	{
		if(type == "cbst")
		{
			bstPanel.SetActive(b);
		}
	}

	IEnumerator _enableElements()
	{
		yield return null;
		enableElements();
	}

	void enableElements()
	{
		stageClearLabel.SetActive(StageInfoController.GetInstance().completedMissionThisRun());

		coinLabel.text = "0";
		scoreLabel.text = "0";
		distLabel.text = "0 M";

		bstPanel.SetActive(StageController.GetInstance().BstUsable);

		wingStartUnuseCD = StageController.GetInstance()._config.wingUnusableStartCD;

		// The wing bar only appears when the player has wings for this run.
		wingBar.gameObject.SetActive(GameController.GetInstance().util_wing_ingame > 0);

		bstSpr.fillAmount = GameController.GetInstance().getCurrentPlayer().getBstPortionLeft();
		mgtSpr.fillAmount = GameController.GetInstance().getCurrentPlayer().getMgtPortionLeft();
	}


	void Update()
	{
		// With no current player there is no run to show, and every read below needs the player.
		if(GameController.GetInstance().getCurrentPlayer() == null)
		{
			return;
		}

		coinLabel.text = StageInfoController.GetInstance().CurrentCoinsPicked.ToString("N0");
		scoreLabel.text = GameController.GetInstance().getOriginalScore().ToString("N0");
		distLabel.text = StageController.GetInstance().QueryAndUpdateStat(StageStatType.Dist).ToString("N0") + " m";

		if(StageController.GetInstance().WingActive)
		{
			// While a wing is active, the bar drains with the time left: 2 s left of a 5 s wing
			// shows 0.4.
			wingBar.value = StageController.GetInstance().WingActiveCD/StageController.GetInstance().currentWingActiveStartCD;
		}                                                   
		else if(GameController.GetInstance().util_wing_ingame == 0)
		{
			wingBar.value = 0;
		}                               
		else 
		{
			wingBar.value = 1-StageController.GetInstance().WingUnusableCD/_wingInactiveSeconds;
		}

		if(StageController.GetInstance().WingUsable || StageController.GetInstance().WingActive)
		{
			wingSpr.color =  Color.white;
			wingBarSpr.color = Color.white;
		}
		else
		{
			wingSpr.color  = Color.gray;
			wingBarSpr.color = Color.gray;
		}

		// Label priority: blank while a wing is active or none remain; "Double Tap" when a wing is
		// usable; blank while the player is invincible and the cooldown has not yet started
		// counting down; otherwise the seconds left, rounded up (2.1 shows 3).
		if(StageController.GetInstance().WingActive ||
		   GameController.GetInstance().util_wing_ingame == 0)
		{
			wingLabelText.text = string.Empty;
		}
		else if(StageController.GetInstance().WingUsable)
		{
			wingLabelText.text = Localization.instance.Get("Double Tap");
		}
		else if(GameController.GetInstance().getCurrentPlayer().isInvincible &&
					StageController.GetInstance().WingUnusableCD == _wingInactiveSeconds)
		{
			wingLabelText.text = string.Empty;
		}
		else
		{
			wingLabelText.text = Mathf.CeilToInt(StageController.GetInstance().WingUnusableCD).ToString();
		}

		bstSpr.fillAmount = GameController.GetInstance().getCurrentPlayer().getBstPortionLeft();

		mgtSpr.fillAmount = GameController.GetInstance().getCurrentPlayer().getMgtPortionLeft();

		float dist = StageController.GetInstance().QueryAndUpdateStat(StageStatType.Dist);
		bool showEff = false;
		int mark = 0;
		// Milestones come every 250 below 1000 and every 500 from 1000 on. Going from 740 to 752
		// moves dist/250 from 2 to 3 and shows 750m. Going from 999 to 1001 moves dist/500 from 1
		// to 2 and shows 1000m.
		int d250 = (int)(dist/250);
		int d250_lastDist = (int)(lastDist/250);
		int d500 = (int)(dist/500);
		int d500_lastDist = (int)(lastDist/500);
		if(dist < 1000)
		{
			if(d250 > d250_lastDist)
			{
				mark = d250*250;
				showEff = true;
			}
		}
		else
		{
			if(d500 > d500_lastDist)
			{
				mark = d500*500;
				showEff = true;
			}
		}
		if(showEff)
		{
			distLbl.text = mark.ToString() + "m";
			distEff.Play(true);
		}

		lastDist = dist;

		// Each frame, every coin sprite moves a fixed fraction of the way toward flyOffPos (or
		// toward a fixed local point when flyOffPos is unset) and shrinks toward zero. At 60 fps
		// each step covers about 5/60, roughly 8%, of the remaining distance.
		for(int i = flyOffCoins.Count-1; i >= 0; i--)
		{
			if(flyOffPos != null)
			{
				flyOffCoins[i].transform.position = 
					Vector3.Lerp(
						flyOffCoins[i].transform.position,  
						flyOffPos.position, 
						Time.deltaTime*5);
			}
			else
			{
				flyOffCoins[i].cachedTransform.localPosition = 
					Vector3.Slerp(
						flyOffCoins[i].cachedTransform.localPosition, 
						new Vector3(
						35,
						375,
						-1), 
						Time.deltaTime*5);
			}
			
			flyOffCoins[i].transform.localScale = 
				Vector3.Lerp(
					flyOffCoins[i].transform.localScale, 
					Vector3.zero, 
					Time.deltaTime*2.5f); 
		}
	}

	void prepareRun()
	{
		// Puts every coin sprite at a fixed local position before the run starts.
		for (int i = 0; i < flyOffCoins.Count; i++) 
		{
			flyOffCoins[i].transform.localPosition = new Vector3(50,750,1);
		}

		distEff.gameObject.SetActive(false);

		// The wing bar starts out measured against the config's initial unusable cooldown.
		_wingInactiveSeconds = StageController.GetInstance()._config.wingUnusableStartCD;
		_wingInactiveStartVal = 1;

		_OnEnable();
	}
	
	void flyOffCoinEff(CoinController.CoinValue coinValue, Vector3 worldPos)
	{
		// Projects the pickup point through the main camera to screen space, clears z, then maps
		// it into the UI camera's world space so the sprite appears over the coin.
		Vector3 screenpos = Camera.main.WorldToScreenPoint(worldPos);
		screenpos.z = 0;

		Vector3 offpos = ui_GAME_Camera.ScreenToWorldPoint(screenpos);
		// Advance, then wrap. With 5 sprites the sequence is 1,2,3,4,0,..., so the first pickup
		// uses index 1.
		_flyOffCoinIndex ++;
		if(_flyOffCoinIndex == flyOffCoins.Count)       
		{
			_flyOffCoinIndex = 0;
		}

		flyOffCoins[_flyOffCoinIndex].transform.position = offpos;

		// Any other coin value keeps the sprite's previous name and scale.
		if(coinValue == CoinController.CoinValue.Normal)
		{
			flyOffCoins[_flyOffCoinIndex].spriteName = "UI_icon_l";
			flyOffCoins[_flyOffCoinIndex].transform.localScale = new Vector3(1, 1, 1);
		}
		if(coinValue == CoinController.CoinValue.Blue)
		{
			flyOffCoins[_flyOffCoinIndex].spriteName = "UI_icon_l2";
			flyOffCoins[_flyOffCoinIndex].transform.localScale = new Vector3(1, 1, 1);
		}
		if(coinValue == CoinController.CoinValue.Red)
		{
			flyOffCoins[_flyOffCoinIndex].spriteName = "UI_icon_l3";
			flyOffCoins[_flyOffCoinIndex].transform.localScale = new Vector3(1, 1, 1);
		}

		// Restarts the colour fade and plays this sprite's tween for the new pickup.
		flyOffCoinsTweenColor[_flyOffCoinIndex].ResetToBeginning();
		flyOffCoinsButtonTween[_flyOffCoinIndex].Play(true);
	}
}
