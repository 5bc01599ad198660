using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The run itself: the road, the runner's moves, the chaser, coins, power-ups, boosters and the stage's modifiers.
public class RunRoadTests : RunScene
{
	[Fact]
	public void TheRoadIsLaidAheadAndReleasedBehindTheSpeedingRunnerThroughAThemeSwitchToTheEndTunnel()
	{
		// A stage of 200 m: its end tunnel is queued there.
		Stage._config.maxDistBase = 200;
		SetStages(1);
		// Released cells are visited ones behind the runner, or the branch of a fork it did not take.
		List<string> released = new List<string>();
		RoadController.OnBeginCellRelease += cell => released.Add(cell.visited && cell.num < Cell.num ? "behind" : cell.queueType.ToString());
		StartStage("39. Btn_1");
		Play(3);
		float start = Runner.distanceTravelledThisFrame;
		RoadCell ahead = Cell;
		for (int i = 0; i < 5; i++) ahead = ahead.getNext(ahead._getCellProgressDirection(0.75f, RoadCell.cellDirection.invalid));
		Assert.True(ahead.mesh.activeSelf);

		// A fork queued as the game's own courses queue their tiles (once no other fork is ahead): the runner takes its
		// left branch. Each branch gets the two switch tiles queued after the fork.
		List<string> branches = new List<string>();
		RoadController.OnCellCreated += (cell, num, queue, type) => { if (type != CellQueueType.Main) branches.Add(type + " " + cell.type); };
		for (int i = 0; i < 600 && RoadController.GetInstance().IsInTTileMode; i++) Play(1);
		branches.Clear();
		RoadController.GetInstance().addToCurrentCreationQueue(new RoadCreationQueueItem(RoadCell.cellType.T_Tile, 1, false));
		RoadController.GetInstance().addToCurrentCreationQueue(new RoadCreationQueueItem(RoadCell.cellType.I_Tile_Switch, 2, false));
		for (int i = 0; i < 600 && Cell.type != RoadCell.cellType.T_Tile; i++) Play(1);
		Assert.Equal(RoadCell.cellType.T_Tile, Cell.type);
		Assert.Equal(new[] { "T_1 I_Tile_Switch", "T_2 I_Tile_Switch", "T_1 I_Tile_Switch", "T_2 I_Tile_Switch" }, branches.GetRange(0, 4));
		Play(30);
		Assert.True(Runner.distanceTravelledThisFrame > 1.5f * start);
		CellQueueType other = Cell.queueType == CellQueueType.T_1 ? CellQueueType.T_2 : CellQueueType.T_1;
		Assert.Contains("behind", released);
		Assert.Contains(other.ToString(), released);
		Assert.DoesNotContain(Cell.queueType.ToString(), released);

		// The theme switch (the editor's menu is its only caller) runs through a tunnel, and the run goes on after it.
		List<string> entered = new List<string>();
		RoadController.OnEnteredNewTheme += entered.Add;
		RoadController.GetInstance().d_themeName = TitleScene.Theme;
		ToolsTests.Menu(RoadController.GetInstance(), "Switch Theme");
		for (int i = 0; i < 600 && Cell.type != RoadCell.cellType.I_Tile_Tunnel_Exit; i++) Play(1);
		Assert.Equal(RoadCell.cellType.I_Tile_Tunnel_Exit, Cell.type);
		Assert.Equal(new[] { TitleScene.Theme }, entered);
		Assert.Equal(GameController.gameState.playing, GameController.GetCurrentGameState());

		for (int i = 0; i < 600 && GameController.GetCurrentGameState() == GameController.gameState.playing; i += 30) Play(30);
		Assert.Equal(200f, Stage.QueryAndUpdateStat(StageStatType.Dist));
		Assert.Equal(RoadCell.cellType.I_Tile_TunnelInterior_before, Cell.type);
		EngineLoop.Step(2);
		Assert.Equal(UIViewType.Result, Menu.GetTopView());
		Assert.Equal("200 m", Find<InGameViewController>().distLabel.text);

		// Back at the title the road's tiles go with their pools, the end tunnel's interior too.
		GameObject interior = Cell.mesh;
		Click(MenuBtnType.to_title_from_game_try);
		Assert.True(interior == null);

		// With half tiles doubled each is built twice, then the road goes on.
		Stage._config.maxDistBase = 2000;
		RoadController.GetInstance()._config.doubleHalfTileLength = true;
		List<RoadCell.cellType> built = new List<RoadCell.cellType>();
		RoadController.OnCellCreated += (cell, num, queue, type) => built.Add(cell.type);
		StartStage("39. Btn_1");
		int half = -1;
		for (int i = 0; i < 900 && (half < 0 || built.Count < half + 3); i++, half = built.FindIndex(RoadCell.IsHalfType)) Play(1);
		Assert.Equal(built[half], built[half + 1]);
		Assert.NotEqual(built[half], built[half + 2]);

		// A run left just after a fork: the branch not taken is released no further once the road is cleaned up.
		for (int i = 0; i < 600 && RoadController.GetInstance().IsInTTileMode; i++) Play(1);
		RoadController.GetInstance().addToCurrentCreationQueue(new RoadCreationQueueItem(RoadCell.cellType.T_Tile, 1, false));
		for (int i = 0; i < 600 && Cell.type != RoadCell.cellType.T_Tile; i++) Play(1);
		for (int i = 0; i < 60 && Cell.type == RoadCell.cellType.T_Tile; i++) Play(1);
		int late = 0;
		RoadController.OnBeginCellRelease += cell => late += RoadController.GetInstance().inited ? 0 : 1;
		Click(MenuBtnType.game_pause);
		Click(MenuBtnType.game_quit);
		EngineLoop.Step(2);
		Click(MenuBtnType.to_title_from_game_try);
		EngineLoop.Step(15);
		Assert.Equal(0, late);
	}

	// Runs on until the runner is under control on a plain straight with another after it, where a move meets
	// nothing.
	void PlayToAStraight(float before = 0.3f)
	{
		for (int i = 0; i < 600; i++)
		{
			RoadCell next = Cell.getNext(Cell._getCellProgressDirection(0.75f, RoadCell.cellDirection.invalid));
			if (Cell.type == RoadCell.cellType.I_Tile && next != null && next.type == RoadCell.cellType.I_Tile
				&& Runner.cellProgress < before && Runner.currentAction == PlayerController.playerAction.running && Runner.isControllable())
				return;
			Play(1);
		}
	}

	// Swipes sideways on straights, each as soon as the last stumble is over, until the chaser has the runner.
	int StumbleUntilCaught()
	{
		int stumbles = 0;
		PlayerController.PlayerEvent += (type, player) => { if (type == PlayerController.playerEventType.playerStumbled) stumbles++; };
		for (int i = 0; i < 6 && Runner.currentAction != PlayerController.playerAction.dying; i++)
		{
			PlayToAStraight(1f);
			Swipe(-100f, 0f);
			Assert.Equal(i + 1, stumbles);
		}
		return stumbles;
	}

	// A modifier built and started as the stage builds those of an activated item.
	static void Modifier(string name, params string[] prms)
	{
		StageModifier modifier = StageController.StageModifierFactory(name, prms);
		modifier.ID = "test";
		modifier.Construct();
	}

	[Fact]
	public void SwipesJumpAndSlideTiltLeansAndTheChaserCatchesAStumblingRunner()
	{
		Account.Data.hearts = 9;
		SetStages(1);
		StartStage("39. Btn_1");
		PlayToAStraight();
		Swipe(0f, 100f);
		Assert.Equal(PlayerController.playerAction.jumping, Runner.currentAction);
		Assert.True(Runner.transform.position.y > 0.8f);
		PlayToAStraight();
		Swipe(0f, -100f);
		Assert.Equal(PlayerController.playerAction.sliding, Runner.currentAction);
		PlayToAStraight();
		Input.acceleration = new Vector3(0.2f, 0f, 0f);
		EngineLoop.Step(12);
		Assert.True(Runner.tilt > 0.3f, "tilt " + Runner.tilt);

		// A swipe sideways where the road does not turn is a stumble; the chaser closes in at each and catches a
		// runner who stumbles again before it falls back.
		int stumbles = StumbleUntilCaught();
		Assert.InRange(stumbles, 2, 5);
		Assert.Equal(PlayerController.playerCollisionResult.caughtByMonster, Runner.deathReason);

		// In a story run a death offers a resurrection for its price in hearts.
		EngineLoop.Step(65);
		Assert.Equal(UIViewType.Resurrect, Menu.GetTopView());
		Click(MenuBtnType.confirm_positive_condition);
		EngineLoop.Step(3);
		Assert.Equal(GameController.gameState.playing, GameController.GetCurrentGameState());
		Assert.Equal(PlayerController.playerAction.running, Runner.currentAction);
		Assert.True(Runner.isInvincible);
		Assert.Equal(9 - 1 - PriceController.Res().heart, Account.Data.hearts);

		// With fewer hearts than the price it is refused, and unanswered for ten seconds the offer closes and the run ends.
		Play(100);
		StumbleUntilCaught();
		EngineLoop.Step(65);
		Assert.Equal(UIViewType.Resurrect, Menu.GetTopView());
		Click(MenuBtnType.confirm_positive_condition);
		Assert.Equal(UIViewType.Dialog, Menu.GetTopView());
		Assert.Equal("Not Enough Hearts", Find<DialogViewController>().textLabel.text);
		Assert.Equal(3, Account.Data.hearts);
		EngineLoop.Step(300);
		Assert.Equal(UIViewType.Result, Menu.GetTopView());
	}

	[Fact]
	public void WingsTakenByADoubleTapSaveTheCaughtRunner()
	{
		Account.Data.hearts = 9;
		SetStages(1);
		Click(MenuBtnType.purchase_item, "wing");
		Assert.Equal(1, Game.util_wing);
		StartStage("39. Btn_1");
		Assert.Equal(1, Game.util_wing_ingame);
		Assert.True(Stage.WingUsable);
		PlayToAStraight();
		Tap();
		Tap();
		Assert.True(Stage.WingActive);
		Assert.False(Stage.WingUsable);

		StumbleUntilCaught();
		Assert.Equal(PlayerController.playerAction.dying, Runner.currentAction);
		EngineLoop.Step(20);
		Assert.Equal(PlayerController.playerAction.running, Runner.currentAction);
		Assert.True(Runner.isInvincible);
		Assert.False(Stage.WingActive);

		// Wings from a stage event save the runner too when one slow frame takes the whole wait, with no death told.
		bool died = false;
		PlayerController.PlayerEvent += (type, player) => died |= type == PlayerController.playerEventType.playerDied;
		Play(100);
		Modifier("sem", "get_res", "begin", "1");
		Play(2);
		Assert.True(Stage.WingActive);
		StumbleUntilCaught();
		float frame = EngineLoop.FixedDeltaTime;
		EngineLoop.FixedDeltaTime = 0.5f;
		try { EngineLoop.Step(1); }
		finally { EngineLoop.FixedDeltaTime = frame; }
		Assert.Equal(PlayerController.playerAction.running, Runner.currentAction);
		Assert.False(died);
	}

	[Fact]
	public void CoinsCountUpOnTheHudAndStageEventsBringPowerUpsWingsAndBoosts()
	{
		SetStages(1);
		StartStage("39. Btn_1");
		// At once a two-second boost; after a second, wings; every 20 m, three magnets on the newest cell.
		Modifier("sem", "use_boost_2", "begin", "1");
		Modifier("sem", "get_res", "time", "1", "1");
		Modifier("sem", "spawn_mgt", "dist", "20", "1");
		Play(2);
		Assert.True(Runner.isBoosting);
		Play(30);
		Assert.True(Stage.WingActive);
		// A boost taken in the invincibility after the last one: the runner carries one bird.
		for (int i = 0; i < 120 && Runner.isBoosting; i++) Play(1);
		Assert.True(Runner.isInvincible);
		Modifier("sem", "use_boost_1", "begin", "1");
		Play(2);
		Assert.True(Runner.isBoosting);
		int birds = 0;
		foreach (Transform child in Runner.transform) if (child.name == "boostingBird(Clone)") birds++;
		Assert.Equal(1, birds);
		for (int i = 0; i < 600 && StageInfoController.GetInstance().CurrentMagnetPicked == 0; i++) Play(1);
		Assert.True(Runner.magnetActive);

		// Every coin picked adds its score, gold and exp, and the HUD counts them.
		Click(MenuBtnType.game_pause);
		int coins = StageInfoController.GetInstance().CurrentCoinsPicked;
		Assert.True(coins > 0);
		Assert.Equal(5f * coins, Stage.QueryAndUpdateStat(StageStatType.CScore));
		Assert.Equal((float)coins, Stage.QueryAndUpdateStat(StageStatType.Gold));
		InGameViewController hud = Find<InGameViewController>();
		Assert.Equal(coins.ToString("N0"), hud.coinLabel.text);
		Assert.Equal(Game.getOriginalScore().ToString("N0"), hud.scoreLabel.text);
	}

	[Fact]
	public void StageModifiersChangeStatsFromTimeToTimeOrByChanceUntilTheRunEnds()
	{
		SetStages(1);
		StartStage("39. Btn_1");
		float magnet = Stage.QueryAndUpdateStat(StageStatType.Chance_Mgt), boost = Stage.QueryAndUpdateStat(StageStatType.Chance_Bst);
		// Every two seconds, surely: +0.5 to the magnet chance till the next roll; every second, surely: +0.25 to the
		// boost chance for half a second.
		Modifier("ossm", "Chance_Mgt", "0", "0.5", "2", "1");
		Modifier("ossm", "Chance_Bst", "0", "0.25", "1", "1", "0.5");
		// On every query, surely: +50 % magnet time; never: +10 m invisibility.
		Modifier("vssm", "Dur_Mgt", "1", "50", "1");
		Modifier("pssm", "Dur_Inv", "0", "10", "0");
		Assert.Equal(magnet, Stage.QueryAndUpdateStat(StageStatType.Chance_Mgt));
		Assert.Equal(150f, Stage.QueryAndUpdateStat(StageStatType.Dur_Mgt));
		Assert.Equal(100f, Stage.QueryAndUpdateStat(StageStatType.Dur_Inv));
		EngineLoop.Step(31);
		Assert.Equal(boost + 0.25f, Stage.QueryAndUpdateStat(StageStatType.Chance_Bst));
		Assert.Equal(magnet, Stage.QueryAndUpdateStat(StageStatType.Chance_Mgt));
		EngineLoop.Step(16);
		Assert.Equal(boost, Stage.QueryAndUpdateStat(StageStatType.Chance_Bst));
		EngineLoop.Step(15);
		Assert.Equal(magnet + 0.5f, Stage.QueryAndUpdateStat(StageStatType.Chance_Mgt));

		// They last the run.
		Click(MenuBtnType.game_pause);
		Click(MenuBtnType.game_quit);
		Assert.Equal(100f, Stage.QueryAndUpdateStat(StageStatType.Dur_Mgt));
	}

	[Fact]
	public void AnObstacleKillsARunnerWhoDoesNotMoveAndTheTutorialEnds()
	{
		Click(MenuBtnType.tutorial);
		for (int i = 0; i < 600 && Runner.currentAction != PlayerController.playerAction.dying; i++) EngineLoop.Step(1);
		Assert.Equal(RoadCell.cellType.I_Tile_Jump, Cell.type);
		Assert.Equal(PlayerController.playerCollisionResult.noJumpObstacle, Runner.deathReason);
		// Outside a story run no resurrection is offered.
		EngineLoop.Step(65);
		Assert.Equal(UIViewType.Result, Menu.GetTopView());
		Assert.False(Find<ResultViewController>().missionClearGrp.activeSelf);
	}
}
