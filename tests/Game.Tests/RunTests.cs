using System.Collections.Generic;
using UnityEngine;
using Xunit;

// A stage from its button to its result: stage select, item select, the start, pause, the result and the title.
public class RunTests : RunScene
{
	[Fact]
	public void PlaysAStageFromStageSelectToTheResultAndBackToTheTitle()
	{
		SetStages(1);
		int hearts = Account.Data.hearts;

		Click(MenuBtnType.to_stage_select);
		Press(StageButton("39. Btn_1").gameObject);
		Assert.Equal(UIViewType.Item_select, Menu.GetTopView());
		Press(Find<ConsumablesSelectViewController>().mbtn_start_stage.gameObject);
		Assert.Equal(GameController.gameState.playing, GameController.GetCurrentGameState());
		Assert.Equal(hearts - 1, Account.Data.hearts);

		// The player runs the first cells and on, jumping, sliding, leaning and turning as the road asks.
		Play(240);
		Assert.NotEqual(PlayerController.playerAction.dying, Runner.currentAction);
		float dist = Stage.QueryAndUpdateStat(StageStatType.Dist);
		Assert.True(dist > 100f, "distance " + dist);
		Assert.Equal(dist.ToString("N0") + " m", Find<InGameViewController>().distLabel.text);

		Click(MenuBtnType.game_pause);
		Assert.Equal(UIViewType.Pause, Menu.GetTopView());
		Click(MenuBtnType.game_quit);
		EngineLoop.Step(2);
		Assert.Equal(UIViewType.Result, Menu.GetTopView());
		Assert.Equal(Game.getTotalScore().ToString("N0"), Find<ResultViewController>().scoreLabel.text);
		Assert.True(Account.Data.bestScore > 0);

		Click(MenuBtnType.to_title_from_game_try);
		EngineLoop.Step(2);
		Assert.Equal(UIViewType.Title, Menu.currentView);
		Assert.Equal(UIViewType.Title_Main, Menu.GetTopView());
		Assert.Null(Runner);
		Assert.False(RoadController.GetInstance().inited);
	}

	[Fact]
	public void StageSelectShowsTheAccountsStagesAndOpensItemSelectWithTheMission()
	{
		SetStages(2, 1);
		Click(MenuBtnType.to_stage_select);
		Transform cleared = StageButton("39. Btn_1"), unlocked = StageButton("38. Btn_2"), locked = StageButton("37. Btn_3");
		Assert.Equal("Stage 1", cleared.GetChild(0).GetComponent<UILabel>().text);
		Assert.Equal("ui_stageSelect_unlocked", cleared.GetComponent<UISprite>().spriteName);
		Assert.True(cleared.GetComponent<Collider>().enabled && unlocked.GetComponent<Collider>().enabled);
		Assert.Equal("ui_stageSelect_locked", locked.GetComponent<UISprite>().spriteName);
		Assert.False(locked.GetComponent<Collider>().enabled);
		Assert.False(StageButton("17. Btn_EX1").gameObject.activeSelf);

		// A stage's button shows its mission in the item select, with the cleared mark of a cleared stage.
		ConsumablesSelectViewController items = Find<ConsumablesSelectViewController>();
		Press(unlocked.gameObject);
		Assert.Equal(UIViewType.Item_select, Menu.GetTopView());
		Assert.Equal("2", StageInfoController.GetInstance().CurrentMission);
		Assert.Equal(Strings.StageDesc("2"), items.missionLbl.text);
		Assert.False(items.missionClearObj.activeSelf);
		Click(MenuBtnType.pop_view);
		Press(cleared.gameObject);
		Assert.Equal(Strings.StageDesc("1"), items.missionLbl.text);
		Assert.True(items.missionClearObj.activeSelf);

		// The stage info's start button confirms the stage shown and opens the item select.
		Click(MenuBtnType.pop_view);
		Click(MenuBtnType.stage_confirm, "1");
		Assert.Equal(UIViewType.Item_select, Menu.GetTopView());

		// A table that starts with a stage the select has no button for still indents the sub-stages.
		Dictionary<string, StageInfo> infos = StageInfoController.GetInstance().getAllStageInfos();
		List<StageInfo> shipped = new List<StageInfo>(infos.Values);
		infos.Clear();
		infos.Add("0", new StageInfo("0", 1f, 1, 1));
		foreach (StageInfo info in shipped) infos.Add(info.ID, info);
		MenuController.GetInstance().PopAllViews();
		Click(MenuBtnType.to_stage_select);
		EngineLoop.Step(2);
		Assert.Equal(new[] { -16f, 55f }, new[] { StageButton("36. Btn_4").localPosition.x, StageButton("35. Btn_4_1").localPosition.x });
	}

	[Fact]
	public void ItemSelectCountsFreeConsumablesSellsBoostersAndDrawsOne()
	{
		SetStages(1);
		Account.Data.gold = 3000;
		Account.addCS(Values.CS_TYPE.Boost, 2);
		Click(MenuBtnType.to_stage_select);
		Press(StageButton("39. Btn_1").gameObject);
		ConsumablesSelectViewController consumables = Find<ConsumablesSelectViewController>();
		Assert.Equal("2", consumables.uil_cs_free_vals[(int)Values.CS_TYPE.Boost].text);
		Assert.False(consumables.uis_cs_frees[(int)Values.CS_TYPE.Gold].gameObject.activeSelf);
		Assert.Equal("2000", consumables.uis_cs_prices[(int)Values.CS_TYPE.Wing].text);

		// The all-in-one is taken alone: it drops the others, and another drops it.
		Press(consumables.uis_cs_bgs[(int)Values.CS_TYPE.Boost]);
		Press(consumables.uis_cs_bgs[(int)Values.CS_TYPE.Gold]);
		Assert.Equal(new[] { Values.CS_TYPE.Boost, Values.CS_TYPE.Gold }, (List<Values.CS_TYPE>)consumables.mbtn_start_stage.parameter);
		Press(consumables.uis_cs_bgs[(int)Values.CS_TYPE.All_in_one]);
		Assert.Equal(new[] { Values.CS_TYPE.All_in_one }, (List<Values.CS_TYPE>)consumables.mbtn_start_stage.parameter);
		Press(consumables.uis_cs_bgs[(int)Values.CS_TYPE.Boost]);
		Assert.Equal(new[] { Values.CS_TYPE.Boost }, (List<Values.CS_TYPE>)consumables.mbtn_start_stage.parameter);

		// A selected booster is bought with the purchase button at its price, once: the coin boost in gold, wings in
		// hearts. Selecting them leaves the consumables as they are.
		ItemSelectViewController items = Find<ItemSelectViewController>();
		Press(items.btns[(int)ItemSelectViewController.btnIndex.SPRINT]);
		Press(items.purchaseBtn);
		Assert.Equal(2000, Account.Data.gold);
		Assert.Equal(1, Game.util_bst);
		Assert.False(items.purchaseBtn.GetComponent<Collider>().enabled);
		Press(items.btns[(int)ItemSelectViewController.btnIndex.WING]);
		Press(items.purchaseBtn);
		Assert.Equal(1, Game.util_wing);
		Assert.Equal(2, Account.Data.hearts);
		Assert.Equal(new[] { Values.CS_TYPE.Boost }, (List<Values.CS_TYPE>)consumables.mbtn_start_stage.parameter);
		// The abilities are deprecated in the code: the upgrade has no price row and the level stays 0.
		Press(items.btns[(int)ItemSelectViewController.btnIndex.GA2]);
		Assert.Equal(MenuBtnType.purchase_upgrade, items.purchaseBtn.type);
		Assert.Equal("mgt", items.purchaseBtn.parameter);
		Press(items.purchaseBtn);
		Assert.Equal(2000, Account.Data.gold);
		Assert.Equal("Lv0", items.ga2LvLabel.text);

		// Below five hearts the next one counts down.
		EngineLoop.Step(30);
		Assert.Matches("^(9:5[0-9]|10:00)$", consumables.energyLabel.text);
		Assert.False(consumables.energySpr[2].enabled);

		// The random booster draw costs gold and fills the random booster slots.
		Press(items.drawBtn.gameObject);
		Assert.Equal(UIViewType.Draw_booster, Menu.GetTopView());
		Click(MenuBtnType.start_draw_booster, 0);
		EngineLoop.Step(3);
		Assert.Equal(2000 - PriceController.CDraw(0).gold, Account.Data.gold);
		Assert.Single(DrawBoosterController.GetInstance().getCurrentBoosters());
		// Stopping the spinner draws the second one.
		Click(MenuBtnType.stop_draw_booster_spinner);
		Assert.Equal(2, DrawBoosterController.GetInstance().getCurrentBoosters().Count);
		Click(MenuBtnType.pop_view);
		Assert.True(items.rndBstBtns[1].GetComponent<Collider>().enabled);
		Press(items.rndBstBtns[1]);
		Assert.False(items.purchaseBtn.gameObject.activeSelf);
	}

	[Fact]
	public void StageStartSpendsAHeartAndPreparesTheRunFromTheChosenItems()
	{
		SetStages(1);
		Account.addCS(Values.CS_TYPE.Boost, 1);
		int hearts = Account.Data.hearts, gold = Account.Data.gold;
		Click(MenuBtnType.to_stage_select);
		Press(StageButton("39. Btn_1").gameObject);
		Press(Find<ConsumablesSelectViewController>().uis_cs_bgs[(int)Values.CS_TYPE.Boost]);
		// Without a heart there is no run: the player is told, then sent to the hearts.
		Account.Data.hearts = 0;
		Press(Find<ConsumablesSelectViewController>().mbtn_start_stage.gameObject);
		Assert.Equal(UIViewType.Dialog, Menu.GetTopView());
		Click(MenuBtnType.confirm_dialog);
		Assert.Equal(UIViewType.Energy, Menu.GetTopView());
		Assert.Equal(GameController.gameState.menu, GameController.GetCurrentGameState());
		Click(MenuBtnType.pop_view);
		Account.Data.hearts = hearts;
		Press(Find<ConsumablesSelectViewController>().mbtn_start_stage.gameObject);

		Assert.Equal(GameController.gameState.playing, GameController.GetCurrentGameState());
		Assert.Equal(UIViewType.Playing, Menu.currentView);
		Assert.Equal(hearts - 1, Account.Data.hearts);
		// The free boost is used up instead of gold; its stage modifier and its coin boost come with the run.
		Assert.Equal(0, Account.getAvailableCS(Values.CS_TYPE.Boost));
		Assert.Equal(gold, Account.Data.gold);
		Assert.Contains("cs_bst", Game.getActivatedItems());
		Assert.Equal(1500f, Stage.QueryAndUpdateStat(StageStatType.CS_Bst));
		Assert.Equal(1, Game.util_bst_ingame);
		Assert.True(Stage.BstUsable);
		Assert.True(Find<InGameViewController>().bstPanel.activeSelf);
		Assert.Equal(TitleScene.ThemeMusic, AudioController.GetInstance().bgmAudio.clip.name);
		// The mission is tracked from the start: 1500 m not yet run.
		Assert.False(StageInfoController.GetInstance().completedMissionThisRun());
		Assert.Equal(0, StageInfoController.GetInstance().CurrentCoinsPicked);
		Assert.NotNull(Runner);
		Assert.Equal(RoadCell.cellDirection.north, Runner.currentDirection);
	}

	[Fact]
	public void PauseStopsTheRunResumesAfterACountdownAndRestarts()
	{
		SetStages(1);
		StartStage("39. Btn_1");
		Play(30);
		Click(MenuBtnType.game_pause);
		Assert.Equal(GameController.gameState.pause, GameController.GetCurrentGameState());
		Assert.Equal(UIViewType.Pause, Menu.GetTopView());
		Assert.Equal(Strings.StageDesc("1"), Find<PauseViewController>().missionDesc.text);
		float progress = Runner.cellProgress;
		EngineLoop.Step(10);
		Assert.Equal(progress, Runner.cellProgress);

		// Resuming counts 3, 2, 1 in the paused world, then plays on.
		Click(MenuBtnType.game_resume_countdown);
		ResumeCountdownController countdown = Find<ResumeCountdownController>();
		Assert.Equal(UIViewType.Resume, Menu.GetTopView());
		Assert.Equal("3", countdown.countDownLabel.text);
		EngineLoop.Step(30);
		Assert.Equal("2", countdown.countDownLabel.text);
		Assert.Equal(GameController.gameState.pause, GameController.GetCurrentGameState());
		EngineLoop.Step(65);
		Assert.Equal(GameController.gameState.playing, GameController.GetCurrentGameState());
		Assert.Equal(UIViewType.None, Menu.GetTopView());
		EngineLoop.Step(1);
		Assert.NotEqual(progress, Runner.cellProgress);

		// A restart is a new run from the start, for another heart.
		int hearts = Account.Data.hearts;
		Play(30);
		Click(MenuBtnType.game_pause);
		Click(MenuBtnType.game_restart);
		Assert.Equal(GameController.gameState.playing, GameController.GetCurrentGameState());
		Assert.Equal(UIViewType.None, Menu.GetTopView());
		Assert.Equal(hearts - 1, Account.Data.hearts);
		Assert.True(Stage.QueryAndUpdateStat(StageStatType.Dist) < 5f);
	}

	[Fact]
	public void ResultPaysTheRunClearsTheMissionAndLevelsUpOnTheWayToTheTitle()
	{
		// Stages 1-3 cleared: their multipliers add to the score. Stage 4 asks for a total score of 3000.
		SetStages(2, 2, 2, 1);
		Account.addCS(Values.CS_TYPE.Boost, 1);
		Account.addCS(Values.CS_TYPE.Exp, 1);
		Account.Data.exp = 100 * (Account.Data.lvl + 1) - 1;
		int gems = Account.Data.gems, gold = Account.Data.gold, lvl = Account.Data.lvl;
		string cleared = null;
		StageInfoController.OnPostStageClear += id => cleared = id;
		Click(MenuBtnType.to_stage_select);
		Press(StageButton("36. Btn_4").gameObject);
		Press(Find<ConsumablesSelectViewController>().uis_cs_bgs[(int)Values.CS_TYPE.Boost]);
		Press(Find<ConsumablesSelectViewController>().uis_cs_bgs[(int)Values.CS_TYPE.Exp]);
		Press(Find<ConsumablesSelectViewController>().mbtn_start_stage.gameObject);

		// The coin boost carries the runner over the road, picking the coins.
		Click(MenuBtnType.game_boost);
		Assert.True(Runner.isBoosting);
		for (int i = 0; i < 900 && Game.getTotalScore() < 3000; i += 30) Play(30);
		int total = Game.getTotalScore(), original = Game.getOriginalScore(), runGold = Game.getTotalGold();
		// The Exp consumable adds half to the run's exp.
		int runExp = (int)(Stage.CurrentExpBase * 1.5f);
		Assert.Equal(4 * original, total);
		Click(MenuBtnType.game_pause);
		Click(MenuBtnType.game_quit);

		Assert.Equal(UIViewType.Result_clear, Menu.GetTopView());
		Assert.Equal("4", cleared);
		Assert.Equal("+ 1", Find<ResultClearViewController>().gemMsg.text);
		Assert.Equal(gems + 1, Account.Data.gems);
		Assert.Equal(new byte[] { 2, 1 }, new[] { Account.Data.s[4], Account.Data.s[5] });
		Assert.Equal(new byte[] { 1, 1 }, new[] { Account.Data.s_1[4], Account.Data.s_2[4] });
		Assert.Equal(total, Account.Data.bestScore);
		Assert.Equal(gold + runGold, Account.Data.gold);
		Assert.Equal(100 * (lvl + 1) - 1 + runExp, Account.Data.exp);

		Click(MenuBtnType.to_result);
		ResultViewController result = Find<ResultViewController>();
		Assert.Equal(UIViewType.Result, Menu.GetTopView());
		Assert.Equal(total.ToString("N0"), result.scoreLabel.text);
		Assert.Equal(original.ToString("N0"), result.orgScoreLabel.text);
		Assert.Equal(original.ToString("N0"), result.playerScoreLabel.text);
		Assert.Equal("0", result.equScoreLabel.text);
		Assert.StartsWith(runExp.ToString("N0") + " (+0%)", result.expGoldWithBonusLabel.text);
		Assert.True(result.missionClearGrp.activeSelf);
		Assert.True(Game.canLvlUp());
		Assert.False(result.restartGrp.GetComponent<Collider>().enabled);

		// Back at the title the level is paid with its gold and gems, in the level popup.
		Click(MenuBtnType.to_title_from_game_try);
		Assert.Equal(lvl + 1, Account.Data.lvl);
		Assert.Equal(UIViewType.Lvl_popup, Menu.GetTopView());
		Assert.Equal("500", Find<LvlPopupViewController>().goldLabel.text);
		Assert.Equal(gems + 2, Account.Data.gems);
	}

	[Fact]
	public void TutorialRunTeachesEachMoveInTurnAndEndsInTheTunnel()
	{
		int hearts = Account.Data.hearts, gold = Account.Data.gold;
		List<string> shown = new List<string>();
		TutorialViewController hints = Find<TutorialViewController>();
		TutorialController.OnStartPhase += phase => shown.Add(phase + ":" + hints.lbl_desc.text);
		TutorialController.OnShowInstruction += (phase, left) => shown.Add(phase + " again");
		RoadTutorialController.OnRoadTutorialTriggered += (index, direction) => shown.Add("road tutorial " + index);
		Click(MenuBtnType.tutorial);
		Assert.Equal(GameMode.Tutorial, Game.mode);
		Assert.Equal(GameController.gameState.playing, GameController.GetCurrentGameState());

		// Paused in a phase, the pause view names its move.
		while (TutorialController.Instance.CurrentPhase != TutorialController.Phase.Jump) Play(1);
		Click(MenuBtnType.game_pause);
		Assert.Equal(Strings.TutorJump(), Find<PauseViewController>().missionDesc.text);
		Click(MenuBtnType.game_resume);
		for (int i = 0; i < 1200 && GameController.GetCurrentGameState() == GameController.gameState.playing; i += 30) Play(30);

		Assert.Equal(new[] {
			"Start:", "Jump:" + Strings.TutorJump(), "road tutorial 1", "Jump again",
			"Slide:" + Strings.TutorSlide(), "road tutorial 2", "Slide again",
			"Tilt:" + Strings.TutorTilt(), "road tutorial 3", "Tilt again",
			"Turn:" + Strings.TutorTurn(), "road tutorial 4", "Turn again" }, shown);
		// The tutorial ends in the end tunnel, cleared, with nothing paid or spent.
		EngineLoop.Step(3);
		ResultViewController result = Find<ResultViewController>();
		Assert.Equal(UIViewType.Result, Menu.GetTopView());
		Assert.Equal(Localization.instance.Get("Tutorial"), result.missionLabel.text);
		Assert.True(result.missionClearGrp.activeSelf);
		Assert.Equal(new[] { hearts, gold }, new[] { Account.Data.hearts, Account.Data.gold });
	}
}
