/*
 * Fills the end-of-run result screen and keeps its Facebook parts current. When the result view is
 * added, setElements writes the scores, the bonus-adjusted exp and gold, the mission state and the
 * best score. It also flags the intro tweens to replay on the next Update. Update then polls the
 * score posting state and login every frame, rewriting the login groups and best score by mode.
 * Quitting asks for confirmation first if this run's score is still being posted.
 */
using UnityEngine;
using System.Collections;

public class ResultViewController : MonoBehaviour
{
	public UILabel scoreLabel;
	public UILabel orgScoreLabel;
	public UILabel playerScoreLabel;
	public UILabel equScoreLabel;
	
	public UILabel bestScoreLabel;
	
	public UILabel expGoldWithBonusLabel;


	public UILabel missionLabel;

	public GameObject missionClearGrp;
	public GameObject restartGrp;

	public UIPlayTween playTween;

	/// <summary>
	/// Set when the view is added and cleared by the next Update, which restarts the tweens once.
	/// </summary>
	private bool pendingAnimations;
	
	public MenuBtn loginAndPostBtn;

	public GameObject loggedInGrp;
	public GameObject notLoggedInGrp;

	public UILabel postScoreStateLbl;

	//events
	private void ev_viewAdded(UIViewType t)
	{
		if(t == UIViewType.Result)
		{
			setElements();

			pendingAnimations = true;
		}
	}
	
	private void ev_menuBtn(MenuBtnType type, object param)
	{
		if(type == MenuBtnType.to_title_from_game_try)
		{
			StartCoroutine(tryQuit());
		}
	}

	private void ev_gotScore()
	{
		// Called when Facebook returns the user's score; N0 formats it with the current culture's
		// group separators and no decimals.
		bestScoreLabel.text = FacebookController.Instance.UserScore.ToString("N0");
	}
	
	//private
	IEnumerator tryQuit()
	{
		// Only a post still in the Prepare state prompts. The dialog coroutine is awaited, then
		// confirmResponse tells whether Quit was chosen; cancelling leaves the player on this
		// screen.
		if(FacebookController.Instance.PostingScoreThisRun && FacebookController.Instance.postScoreState == FacebookController.PostScoreState.Prepare)
		{
			yield return StartCoroutine(MenuController.GetInstance().ShowConfirmDialog(Localization.instance.Get("not_posted_quit_msg"), 
			                                                           Localization.instance.Get("Quit"), 
			                                                           Localization.instance.Get("cancel"), 
			                                                           Localization.instance.Get("are_you_sure"), 
			                                                           UIViewType.Confirm, 
			                                                           null, 
			                                                           false));
			
			if(MenuController.GetInstance().confirmResponse)
			{
				MenuController.GetInstance().onMenuBtn(MenuBtnType.to_title_from_game, null);
			}
		}
		else
		{
			// With no pending post, the quit goes through at once.
			MenuController.GetInstance().onMenuBtn(MenuBtnType.to_title_from_game, null);
		}
	}

	// unity
	void Awake()
	{
		MenuController.OnViewAdded += ev_viewAdded;
		MenuBtn.OnMenuBtn += ev_menuBtn;
		FacebookController.OnFacebookGotScore += ev_gotScore;
	}
	
	void OnDestroy()
	{
		MenuController.OnViewAdded -= ev_viewAdded;
		MenuBtn.OnMenuBtn -= ev_menuBtn;
		FacebookController.OnFacebookGotScore -= ev_gotScore;
	}

	//private
	void setElements()
	{
		scoreLabel.text = GameController.GetInstance().getTotalScore().ToString("N0");
		orgScoreLabel.text = GameController.GetInstance().getOriginalScore().ToString("N0");
		playerScoreLabel.text = GameController.GetInstance().getPlayerScore().ToString("N0");
		equScoreLabel.text = GameController.GetInstance().getEquScore().ToString("N0");
		
		// Gold and in-run exp are read from StageController and each passed through
		// StageRewardController with its own reward type to get the bonus-adjusted amount.
		float collectedGoldRaw = StageController.GetInstance().QueryAndUpdateStat(StageStatType.Gold);
		float collectedGold = StageRewardController.Instance.QueryStat(StageRewardType.Gold, collectedGoldRaw);

		float collectedExpRaw = StageInfoController.GetInstance().getStageExpValue(StageInfoController.GetInstance().CurrentMission);
		float collectedExpGameRaw = StageController.GetInstance().QueryAndUpdateStat(StageStatType.Exp);
		// The displayed exp is the in-run exp and the stage exp, each adjusted by its own reward
		// type, then summed.
		float collectedExpGame = StageRewardController.Instance.QueryStat(StageRewardType.GameExp, collectedExpGameRaw) + StageRewardController.Instance.QueryStat(StageRewardType.StageExp, collectedExpRaw);

		float collectedExp = StageRewardController.Instance.QueryStat(StageRewardType.TotalExp, collectedExpGame);
		
		
		// Bonus percent is (final/raw - 1) * 100, cut to an int; for example 150 from 120 shows
		// +25%. The raw exp is the in-run exp plus the stage exp, as the final one is. A raw value
		// of 0 shows +0% and avoids dividing by zero.
		expGoldWithBonusLabel.text = ((int)collectedExpGame).ToString("N0") + " (+" + (collectedExpGameRaw + collectedExpRaw == 0  ? "0" : ((int)((collectedExpGame/(collectedExpGameRaw + collectedExpRaw) - 1f) * 100)).ToString("N0")) + "%)" +
									"\n" + ((int)collectedGold).ToString("N0") + " (+" + (collectedGoldRaw == 0 ? "0" : ((int)((collectedGold/collectedGoldRaw - 1f) * 100)).ToString("N0")) + "%)";
		
		// In Story mode a pending level-up disables the restart button; otherwise it is enabled,
		// undoing any earlier disable.
		if(GameController.GetInstance().canLvlUp() && GameController.GetInstance().mode == GameMode.Story)
		{
			restartGrp.GetComponent<Collider>().enabled = false;
			restartGrp.GetComponent<UIButton>().UpdateColor(false, true);
		}
		else
		{
			restartGrp.GetComponent<Collider>().enabled = true;
			restartGrp.GetComponent<UIButton>().UpdateColor(true, true);
		}

		if(StageInfoController.GetInstance().completedMissionThisRun())
		{
			missionClearGrp.SetActive(true);
		}
		else
		{
			missionClearGrp.SetActive(false);
		}
		
		missionLabel.text = Strings.StageDesc(StageInfoController.GetInstance().CurrentMission);

		// Logged-in players see their Facebook score, others the locally stored best score.
		bestScoreLabel.text = FacebookController.Instance.IsLoggedIn() ? FacebookController.Instance.UserScore.ToString("N0") : AccountController.GetInstance().Data.bestScore.ToString("N0");
		
		// The total score travels as the login-and-post button's parameter.
		loginAndPostBtn.parameter = GameController.GetInstance().getTotalScore();

		//CATCH
		if (GameController.GetInstance ().mode == GameMode.Tutorial) {
			// Tutorial replaces the values written above with dashes and a zero bonus.
			scoreLabel.text = "-";
			orgScoreLabel.text = "-";
			playerScoreLabel.text = "-";
			equScoreLabel.text = "-";
			expGoldWithBonusLabel.text = "- (+0%)\n- (+0%)";
			missionLabel.text = Localization.instance.Get("Tutorial");
			// In the tutorial the clear group shows only when the current road cell is of type
			// I_Tile_TunnelInterior_before.
			missionClearGrp.SetActive (RoadController.GetInstance ().getCurrentCell ().type == RoadCell.cellType.I_Tile_TunnelInterior_before);
			bestScoreLabel.text = "-";
		} else if (GameController.GetInstance ().mode == GameMode.Propellor) {
			// Propellor runs keep their scores but show no mission.
			missionLabel.text = "-";
		}
	}

	void Update() {
		if (pendingAnimations) {
			pendingAnimations = false;
			
			// Includes inactive children. Only tweens in the play tween's group are rewound, so
			// each visit replays the same intro from its start.
			UITweener[] tweens = playTween.tweenTarget.GetComponentsInChildren<UITweener>(true);
			
			foreach (UITweener t in tweens) {
				if (t.tweenGroup != playTween.tweenGroup) continue;
				t.ResetToBeginning();
			}
			
			playTween.Play (true);
		}

		// Only the Prepare and Complete states change the label; any other state leaves the last
		// text.
		switch (FacebookController.Instance.postScoreState) {
		case FacebookController.PostScoreState.Prepare: 
			postScoreStateLbl.text = Localization.instance.Get("posting_score");
			break;
		case FacebookController.PostScoreState.Complete:
			postScoreStateLbl.text = Localization.instance.Get("posted_score");
			break;
		default:
			break;
		}
		
		// This runs every frame, so in Story and Propellor modes the best score follows login and
		// score updates. Other modes hide both login groups and show a dash.
		if (GameController.GetInstance ().mode == GameMode.Story || GameController.GetInstance().mode == GameMode.Propellor) {
			loggedInGrp.SetActive (FacebookController.Instance.IsLoggedIn ());
			notLoggedInGrp.SetActive (!FacebookController.Instance.IsLoggedIn ());
			postScoreStateLbl.enabled = FacebookController.Instance.PostingScoreThisRun;
			bestScoreLabel.text = FacebookController.Instance.IsLoggedIn() ? FacebookController.Instance.UserScore.ToString("N0") : AccountController.GetInstance().Data.bestScore.ToString("N0");
		} else {
			loggedInGrp.SetActive (false);
			notLoggedInGrp.SetActive (false);
			postScoreStateLbl.enabled = false;

			bestScoreLabel.text = "-";
		}
	}
}
