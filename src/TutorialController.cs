using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Lays the tutorial course in a tutorial run: for each phase, obstaclesPerPhase obstacles with
/// tilesBetween straights before each, then the end tunnel. A phase starts (OnStartPhase) when the
/// runner is one cell before its first obstacle; before each later obstacle the short hint is
/// shown (OnShowInstruction). phaseProgress counts the obstacles of the phase passed so far.
/// </summary>
public class TutorialController : MonoBehaviour
{
	public enum Phase
	{
		Start,
		Jump,
		Slide,
		Tilt,
		Turn
	}

	public static TutorialController Instance { get; private set; }

	public static Action<Phase> OnStartPhase;
	public static Action<Phase, bool> OnShowInstruction; // phase, isLeft

	public int obstaclesPerPhase = 2;
	public int tilesBetween = 4;

	public int phaseProgress;
	private Phase _currentPhase;
	public Phase CurrentPhase { get { return _currentPhase; } }

	private bool _active;
	private List<Phase> _pending = new List<Phase>(); // queued obstacles not yet laid, in order
	private Dictionary<int, Phase> _obstacles = new Dictionary<int, Phase>(); // laid obstacles by cell number
	private Dictionary<int, bool> _firstOfPhase = new Dictionary<int, bool>();
	private Dictionary<int, bool> _left = new Dictionary<int, bool>();
	private int _lastNum;

	void Awake()
	{
		Instance = this;
		GameController.OnPrepareRun += ev_prepareRun;
		RoadController.OnCellCreated += ev_cellCreated;
		RoadController.OnCellAdvanced += ev_cellAdvanced;
		RoadTutorialController.OnRoadTutorialTriggered += ev_roadTutorialTriggered;
	}

	void OnDestroy()
	{
		GameController.OnPrepareRun -= ev_prepareRun;
		RoadController.OnCellCreated -= ev_cellCreated;
		RoadController.OnCellAdvanced -= ev_cellAdvanced;
		RoadTutorialController.OnRoadTutorialTriggered -= ev_roadTutorialTriggered;
	}

	static RoadCell.cellType obstacleOf(Phase phase, int index)
	{
		switch (phase)
		{
			case Phase.Jump: return RoadCell.cellType.I_Tile_Jump;
			case Phase.Slide: return RoadCell.cellType.I_Tile_Duck;
			case Phase.Tilt: return index % 2 == 0 ? RoadCell.cellType.I_Tile_Side_L : RoadCell.cellType.I_Tile_Side_R;
			default: return RoadCell.cellType.L_Tile;
		}
	}

	void ev_prepareRun()
	{
		_active = GameController.GetInstance().mode == GameMode.Tutorial;
		_pending.Clear();
		_obstacles.Clear();
		_firstOfPhase.Clear();
		_left.Clear();
		_currentPhase = Phase.Start;
		phaseProgress = 0;
		if (!_active)
			return;
		// Each run of the tutorial shows its road tutorials once.
		RoadTutorialController.LatestTutorialTriggered = 0;

		RoadController road = RoadController.GetInstance();
		_lastNum = road.getCurrentCell().num;
		for (Phase phase = Phase.Jump; phase <= Phase.Turn; phase++)
		{
			for (int i = 0; i < obstaclesPerPhase; i++)
			{
				road.addToCurrentCreationQueue(new RoadCreationQueueItem(RoadCell.cellType.I_Tile, tilesBetween, false));
				road.addToCurrentCreationQueue(new RoadCreationQueueItem(obstacleOf(phase, i), 1, false));
				_pending.Add(phase);
			}
		}
		road.addToCurrentCreationQueue(new RoadCreationQueueItem(RoadCell.cellType.I_Tile, tilesBetween, false));
		road.endSequence();

		if (OnStartPhase != null)
			OnStartPhase(Phase.Start);
	}

	void ev_cellCreated(RoadCell cell, int num, CellQueue queue, CellQueueType queueType)
	{
		if (!_active || _pending.Count == 0)
			return;
		Phase phase = _pending[0];
		int index = obstaclesPerPhase - _pending.FindAll(p => p == phase).Count;
		if (cell.type != obstacleOf(phase, index))
			return;
		_obstacles[num] = phase;
		_firstOfPhase[num] = index == 0;
		// A left turn turns the heading counter-clockwise; a left side obstacle is passed leaning left.
		_left[num] = cell.type == RoadCell.cellType.I_Tile_Side_L
			|| cell.direction == RoadCell.cellDirection.north_west || cell.direction == RoadCell.cellDirection.east_north
			|| cell.direction == RoadCell.cellDirection.south_east || cell.direction == RoadCell.cellDirection.west_south;
		_pending.RemoveAt(0);
	}

	void ev_roadTutorialTriggered(int index, RoadCell.cellDirection direction)
	{
		_currentPhase = (Phase)index;
		phaseProgress = 0;
		if (OnStartPhase != null)
			OnStartPhase(_currentPhase);
	}

	void ev_cellAdvanced(RoadCell cell)
	{
		if (!_active)
			return;
		if (_obstacles.ContainsKey(_lastNum))
			phaseProgress++;
		_lastNum = cell.num;

		int next = cell.num + 1;
		if (!_obstacles.ContainsKey(next))
			return;
		if (_firstOfPhase[next])
		{
			// A phase is a road tutorial (numbered by the phase), triggered once.
			RoadTutorialController.TriggerTutorialIfNotShownYet((int)_obstacles[next], cell.direction);
		}
		else if (OnShowInstruction != null)
		{
			OnShowInstruction(_obstacles[next], _left[next]);
		}
	}
}
