using System.Collections.Generic;
using UnityEngine;

// The run's tests start from the title scene like every other: a player's clicks, swipes, tilts and taps, and frames.
public abstract class RunScene : SceneTest
{
	// The road and the chances are random: each test plays the same one.
	protected RunScene()
	{
		UnityEngine.Random.seed = 1;
	}

	protected static AccountController Account { get { return AccountController.GetInstance(); } }
	protected static GameController Game { get { return GameController.GetInstance(); } }
	protected static StageController Stage { get { return StageController.GetInstance(); } }
	protected static MenuController Menu { get { return MenuController.GetInstance(); } }
	protected static PlayerController Runner { get { return GameController.GetInstance().getCurrentPlayer(); } }
	protected static RoadCell Cell { get { return RoadController.GetInstance().getCurrentCell(); } }

	// The account a returning player has: its stage bytes as saved (0 locked, 1 unlocked, 2 cleared), which the stage
	// list reads when it wakes with the scene; here it wakes again after they are set.
	protected static void SetStages(params byte[] stages)
	{
		for (int i = 0; i < stages.Length; i++) Account.Data.s[i + 1] = stages[i];
		GameObject old = StageInfoController.GetInstance().gameObject;
		UnityEngine.Object.DestroyImmediate(old);
		new GameObject("StageInfoController").AddComponent<StageInfoController>();
	}

	protected static Transform StageButton(string name)
	{
		return Find<StageSelectViewController>().BtnParent.FindChild(name);
	}

	// Stage select, the stage's button, then the start button of the item select; the run is then playing.
	protected static void StartStage(string button)
	{
		Click(MenuBtnType.to_stage_select);
		Press(StageButton(button).gameObject);
		Press(Find<ConsumablesSelectViewController>().mbtn_start_stage.gameObject);
	}

	// A swipe: a touch that begins, then moves 100 px (two frames).
	protected static void Swipe(float dx, float dy)
	{
		Touch(TouchPhase.Began, 0f, 0f);
		Touch(TouchPhase.Moved, dx, dy);
	}

	protected static void Tap()
	{
		Touch(TouchPhase.Began, 0f, 0f);
		Touch(TouchPhase.Ended, 0f, 0f);
	}

	static void Touch(TouchPhase phase, float dx, float dy)
	{
		Input.SetTouches(new Touch { phase = phase, position = new Vector2(240f + dx, 400f + dy) });
		EngineLoop.Step(1);
	}

	// A player who watches the road: leans away from a half tile's gap, jumps gaps and hurdles, slides under bars and
	// swipes into turns. One decision a frame; a swipe takes two.
	RoadCell _moved, _turned;
	int _movedNum, _turnedNum;
	protected void Play(int frames)
	{
		for (int f = 0; f < frames && GameController.GetCurrentGameState() == GameController.gameState.playing; f++)
		{
			RoadCell cell = Cell;
			RoadCell next = cell.getNext(cell._getCellProgressDirection(0.75f, Runner.pendingDirection));
			float p = Runner.cellProgress;
			Input.acceleration = new Vector3(Lean(cell.type) != 0f && p < 0.72f || next == null ? Lean(cell.type) : Lean(next.type), 0f, 0f);
			// A move is made as the obstacle comes up, or on it if still needed.
			RoadCell obstacle = next != null && p > 0.55f ? next : cell;
			float move = Move(obstacle.type);
			if (move != 0f && !(_moved == obstacle && _movedNum == obstacle.num) && (obstacle == next || p < 0.3f && !Doing(move)))
			{
				_moved = obstacle;
				_movedNum = obstacle.num;
				Swipe(0f, move);
				f++;
				continue;
			}
			if (RoadCell.IsTurn(cell.type) && !(_turned == cell && _turnedNum == cell.num) && p < 0.4f)
			{
				_turned = cell;
				_turnedNum = cell.num;
				int entry = (int)Runner.currentDirection;
				int exit = (int)cell._getCellProgressDirection(1f, RoadCell.cellDirection.invalid);
				Swipe(exit == (entry + 1) % 4 ? 100f : -100f, 0f);
				f++;
				continue;
			}
			EngineLoop.Step(1);
		}
	}

	// Up over gaps and hurdles (a bar with a gap under it too), down under bars.
	static float Move(RoadCell.cellType type)
	{
		switch (type)
		{
			case RoadCell.cellType.I_Tile_Jump: case RoadCell.cellType.I_Tile_Broken: case RoadCell.cellType.I_Tile_JumpDuck: return 100f;
			case RoadCell.cellType.I_Tile_Duck: return -100f;
			default: return 0f;
		}
	}

	static bool Doing(float move)
	{
		return Runner.currentAction == (move > 0f ? PlayerController.playerAction.jumping : PlayerController.playerAction.sliding);
	}

	// A half tile has its gap on its own side: lean to the other.
	static float Lean(RoadCell.cellType type)
	{
		switch (type)
		{
			case RoadCell.cellType.I_Tile_Half_Wide_L: case RoadCell.cellType.I_Tile_Half_Mid_L: return 0.3f;
			case RoadCell.cellType.I_Tile_Half_Wide_R: case RoadCell.cellType.I_Tile_Half_Mid_R: return -0.3f;
			default: return 0f;
		}
	}
}
