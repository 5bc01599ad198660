/*
 * Builds an endless road of pooled tile models ahead of the player, adding one generation step
 * each time advance moves the player onto the next cell. Cells live in three queues: the main one,
 * and two branch queues that are filled side by side after a T tile until the player leaves it. At
 * that point the branch taken has its state copied into the main queue, and the other branch is
 * released one cell per frame. Each new cell takes its type from the front of its queue's creation
 * list, or else from a weighted random draw whose weights are reloaded from GlobalSettings
 * difficulty tables, and its direction and position from the queue's last cell. A theme switch
 * queues a tunnel sequence and rebuilds the tile pools for the new theme while the player is
 * inside it; Awake must run first, then init or init_async, before advance, and cleanup releases
 * the cells and destroys the pools.
 */
#region

using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

#endregion

public class RoadController : MonoBehaviour
{
	#region Instance

	private static RoadController _instance;

	/// <summary>
	/// Returns the instance that Awake stored. If called before any Awake, it constructs one
	/// directly, and that object has no queues, since they are created only in Awake. advance
	/// routes its release and generation calls through this accessor.
	/// </summary>
	public static RoadController GetInstance()
	{
		if (_instance == null)
		{
			_instance = new RoadController();
		}
		return _instance;
	}

	#endregion

	/// <summary>
	/// Capacity handed to the main queue's init in Awake; the two branch queues get 15 each.
	/// </summary>
	private const int _MAXCELLS = 30;


	#region Testing Variables

	/// <summary>
	/// Theme name read by the testing helpers, such as the context-menu init and theme-switch
	/// entries.
	/// </summary>
	public string d_themeName;
	/// <summary>
	/// Template read by d_addItem, which copies its type and quantity.
	/// </summary>
	public RoadCreationQueueItem d_queueItem;
	/// <summary>
	/// Tracks whether d_toggleGenerateCells has started repeated generation.
	/// </summary>
	private bool generateCellToggle;

	#endregion

	public RoadControllerConfig _config;

	#region Actions

	/// <summary>
	/// Raised by createCell after a cell is initialised, with the cell, the running created count,
	/// its queue and which queue it is. The queue's last created cell still points at the previous
	/// cell during this call.
	/// </summary>
	public static Action<RoadCell, int, CellQueue, CellQueueType> OnCellCreated;

	/// <summary>
	/// Raised at the end of advance with the cell the player now stands on, after any theme and
	/// tunnel events.
	/// </summary>
	public static Action<RoadCell> OnCellAdvanced;

	/// <summary>
	/// Raised by releaseCell before the cell's model goes back to its pool and the cell is reset,
	/// so listeners still see its state.
	/// </summary>
	public static Action<RoadCell> OnBeginCellRelease;

	/// <summary>
	/// Raised when the player steps onto a tunnel entrance while a theme switch is pending, with
	/// the pending theme name.
	/// </summary>
	public static Action<string> OnBeginThemeLoad;

	/// <summary>
	/// Raised when the player reaches the first interior-after tile of a switch tunnel, after the
	/// interior-before pool is rebuilt and the floor material changed.
	/// </summary>
	public static Action<string> OnEnteredNewTheme;

	/// <summary>
	/// Raised on every step onto a tunnel exit tile, with the current theme name.
	/// </summary>
	public static Action<string> OnExitedTunnel;

	/// <summary>
	/// Raised as the last step of init and init_async.
	/// </summary>
	public static Action OnInited;

	#endregion

	#region Cell Queues

	/// <summary>
	/// The main queue holds the road outside branch mode; after a T tile, the two branch queues
	/// each take one side, seeded from the main queue's state.
	/// </summary>
	private CellQueue _mainQueue;
	private CellQueue _TQueue_1;
	private CellQueue _TQueue_2;

	#endregion

	/// <summary>
	/// Set when a T tile is created and cleared by advance once the player moves off the T tile.
	/// While set, each generation step builds one cell in each branch queue, random draws exclude T
	/// tiles, and the public add methods write to both branch lists.
	/// </summary>
	private bool isInTTileMode;

	/// <summary>
	/// The cell the player stands on. init points it at the first slot of the main queue and
	/// advance moves it along the cell links; releaseVisitedCells reads its number.
	/// </summary>
	private RoadCell _currentCell = null;

	#region Queue Properties

	public CellQueue MainQueue
	{
		get { return _mainQueue; }
	}

	public CellQueue T1Queue
	{
		get { return _TQueue_1; }
	}

	public CellQueue T2Queue
	{
		get { return _TQueue_2; }
	}

	public bool IsInTTileMode
	{
		get { return isInTTileMode; }
	}

	#endregion

	#region Random Themes

	/// <summary>
	/// Set by switchTheme and cleared when the player reaches the first interior-before tile, at
	/// which point the new theme name is committed and the shared pools begin rebuilding.
	/// </summary>
	private bool _pendingSwitchTheme;
	/// <summary>
	/// Set at that same moment and cleared at the first interior-after tile, where the
	/// interior-before pool is swapped for the new theme's.
	/// </summary>
	private bool _pendingSwitchTheme_Interior_before;
	private string _pendingThemeName;
	private string _currentThemeName;
	/// <summary>
	/// Written only by init, not init_async, and copied back into the current theme name by
	/// cleanup.
	/// </summary>
	private string _startThemeName = string.Empty;

	/// <summary>
	/// Searched by themeName in getRoadTheme; each theme's meshPath is the folder the pools load
	/// prefabs from.
	/// </summary>
	public RoadTheme[] roadThemes;

	#endregion

	/// <summary>
	/// True after init or init_async completes, false again after cleanup.
	/// </summary>
	public bool inited;

	/// <summary>
	/// Moved to the current cell's position on each advance, shown or hidden per the theme's
	/// showFloor, and given the new theme's material on entering it.
	/// </summary>
	public GameObject floor;

	//the current cell created
	private int _createdCellCount = 0;
	//this float is used to space out our cell generation
	private float d_lastGen = 0;

	public RoadCell getCurrentCell()
	{
		return _currentCell;
	}

	#region Pool Handles

	/// <summary>
	/// Each pool holds model instances of one prefab. The opening, switch, tunnel and interior
	/// pools load only from the theme's A folder and serve both subsets; the A and B sets below are
	/// picked by the queue's current subset in getPool.
	/// </summary>
	private StaticModel_Pool _tile_opening;
	private StaticModel_Pool _tilesSwitch;
	private StaticModel_Pool _tilesTunnel;
	private StaticModel_Pool _tilesTunnel_Interior_after;
	private StaticModel_Pool _tilesTunnel_Interior_before;
	/// <summary>
	/// TILE_NAME_(THEME)
	/// </summary>
	private StaticModel_Pool[] _tilesA_I;
	private StaticModel_Pool _tilesA_I_Half_Wide;
	private StaticModel_Pool _tilesA_I_Broken;
	private StaticModel_Pool _tilesA_I_Jump;
	private StaticModel_Pool _tilesA_I_JumpDuck;
	private StaticModel_Pool _tilesA_I_Duck;
	private StaticModel_Pool _tilesA_L;
	private StaticModel_Pool _tilesA_T;
	private StaticModel_Pool _tilesA_I_Half_Mid;
	private StaticModel_Pool _tilesA_I_Side;

	/// <summary>
	/// B-subset counterparts of the A pools, loaded from the theme's B folder. A switch tile flips
	/// a queue between the two sets.
	/// </summary>
	private StaticModel_Pool[] _tilesB_I;
	private StaticModel_Pool _tilesB_I_Half_Wide;
	private StaticModel_Pool _tilesB_I_Broken;
	private StaticModel_Pool _tilesB_I_Jump;
	private StaticModel_Pool _tilesB_I_JumpDuck;
	private StaticModel_Pool _tilesB_I_Duck;
	private StaticModel_Pool _tilesB_L;
	private StaticModel_Pool _tilesB_T;
	private StaticModel_Pool _tilesB_I_Half_Mid;
	private StaticModel_Pool _tilesB_I_Side;

	#endregion

	// we add this in to allow us to get random cell types
	// generated cells, for iTiles, LTiles, TTiles ect...
	private float[] _randomCellCreationChances = new float[]
	{
		6.6666665f,
		1f,
		1f,
		1f,
		1f,
		1f,
		1f,
		1f,
		1f,
		1f,
		1f,
		1f,
		1f,
		1f,
		1f,
		1f,
		1f,
		0f,
		0f,
		0f,
		0f,
		1f,
		1f,
		1f,
		1f,
		1f,
		0f,
		0f
	};

	#region Creation Variables

	#region Randomization Variables

	/// <summary>
	/// Row of the difficulty table used by the next random draw. getRandomCellType advances it
	/// after each draw and wraps it to 0 after 10, adding one to _randSet; for example, after 25
	/// draws from a reset, _randSet is 2 and _randIndex is 5.
	/// </summary>
	private int _randIndex = 0;
	/// <summary>
	/// Selects which of the diff1 to diff5 tables supplies the rows; values past the last table
	/// keep using diff5.
	/// </summary>
	private int _randSet = 0;

	#endregion

	#region Random Sections Variables

	//randZf = Random Z Factors

	private float[] randZf = new float[]
	{
		1f
	};

	/// <summary>
	/// testing distribution of random scales
	/// </summary>
	public int[] times = new int[8];

	#endregion

	#endregion

	#region Get & Set

	/// <summary>
	/// Returns the live array, so a caller's writes change the weights used here. It has 28
	/// entries, indexed by the int value of RoadCell.cellType.
	/// </summary>
	public float[] getRandomCellCreationChances()
	{
		return _randomCellCreationChances;
	}

	/// <summary>
	/// Overwrites one weight, indexed by the type's int value; the type must fall within the 28
	/// entries.
	/// </summary>
	public void updateRandomCellCreationChance(RoadCell.cellType type, float chance)
	{
		_randomCellCreationChances[(int) type] = chance;
	}

	#endregion

	#region Randomize

	/// <summary>
	/// Linear search returning the first theme whose name matches exactly, or null when none does.
	/// createPoolsNonAsync and createPool_interior_before return early on that null.
	/// </summary>
	public RoadTheme getRoadTheme(string name)
	{
		for (int i = 0; i < roadThemes.Length; i++)
		{
			if (roadThemes[i].themeName == name)
			{
				return roadThemes[i];
			}
		}
		return null;
	}

	/// <summary>
	/// Reloads the weights from one row of a difficulty table before each random draw. The row
	/// comes from table setToUse at position _randIndex, so each table needs at least ten rows and
	/// each row at least twelve entries. Entries 0 to 26 are zeroed, then only the listed slots are
	/// refilled; entry 27 is not touched.
	/// </summary>
	private void setRandomCellCreationChance()
	{
		float[] dif = GlobalSettings.GetInstance().diff1[_randIndex];

		// With d_doubleSet each table serves two sets: _randSet 3 gives (int)1.5 = 1 and so diff2,
		// and any _randSet of 8 or more gives 4 or more and so diff5. Without it, _randSet 4 or
		// more uses diff5.
		int setToUse = GlobalSettings.GetInstance().d_doubleSet ? (int) (_randSet/2f) : _randSet;

		if (setToUse == 0) dif = GlobalSettings.GetInstance().diff1[_randIndex];
		else if (setToUse == 1) dif = GlobalSettings.GetInstance().diff2[_randIndex];
		else if (setToUse == 2) dif = GlobalSettings.GetInstance().diff3[_randIndex];
		else if (setToUse == 3) dif = GlobalSettings.GetInstance().diff4[_randIndex];
		else dif = GlobalSettings.GetInstance().diff5[_randIndex];

		for (int i = 0; i < 27; i++) _randomCellCreationChances[i] = 0f;

		_randomCellCreationChances[0] = dif[0];
		_randomCellCreationChances[6] = dif[4]/2;
		_randomCellCreationChances[2] = dif[7];
		// A row value is halved across two slots so the pair together keeps the row's weight; for
		// example a value of 4 puts 2 in each slot.
		_randomCellCreationChances[22] = dif[2]/2f;
		_randomCellCreationChances[23] = dif[2]/2f;

		_randomCellCreationChances[15] = dif[1];
		_randomCellCreationChances[16] = dif[3];

		_randomCellCreationChances[1] = dif[5];
		_randomCellCreationChances[5] = dif[6];

		_randomCellCreationChances[24] = dif[8]/2f;
		_randomCellCreationChances[25] = dif[8]/2f;
		_randomCellCreationChances[4] = dif[4]/2;
		// The two row values are summed, so slot 3 gets their combined weight.
		_randomCellCreationChances[3] = dif[9] + dif[11];

		_randomCellCreationChances[21] = dif[10];
	}

	#endregion

	/// <summary>
	/// While playing, eases each of the first 27 weights toward its endDifficulty value every frame
	/// with interpolation factor difficultyLerp * deltaTime * 0.001. For example, difficultyLerp 10
	/// at 0.02 seconds per frame gives 0.0002, moving a weight 0.02% of the gap per frame.
	/// setRandomCellCreationChance overwrites the weights at each random draw.
	/// </summary>
	private void Update()
	{
		if (GameController.GetCurrentGameState() == GameController.gameState.playing)
		{
			for (var i = 0; i < 27; ++i)
				updateRandomCellCreationChance((RoadCell.cellType) i,
					Mathf.Lerp(_randomCellCreationChances[i], GlobalSettings.GetInstance().endDifficulty[i],
						GlobalSettings.GetInstance().difficultyLerp*Time.deltaTime*0.001f));
		}
	}

	/// <summary>
	/// Registers this component as the shared instance and creates the three queues. It has to run
	/// before init, which fills the main queue, and before any generation.
	/// </summary>
	private void Awake()
	{
		_instance = this;

		_mainQueue = new CellQueue();
		_mainQueue.init(_MAXCELLS);
		_TQueue_1 = new CellQueue();
		_TQueue_1.init(15);
		_TQueue_2 = new CellQueue();
		_TQueue_2.init(15);
	}

	#region Generate & Create Cells

	/// <summary>
	/// One generation step. In branch mode it builds in T_1 and then T_2, so both cells receive the
	/// same created count, which goes up once per step. d_lastGen records the real time of the
	/// step.
	/// </summary>
	private void generateNewCell()
	{
		d_lastGen = Time.realtimeSinceStartup;

		if (isInTTileMode)
		{
			generateNewCell(CellQueueType.T_1);
			generateNewCell(CellQueueType.T_2);
		}
		else
		{
			generateNewCell(CellQueueType.Main);
		}
		_createdCellCount++;
	}

	private void generateNewCell(CellQueueType type)
	{
		CellQueue queue = _mainQueue;

		if (type == CellQueueType.Main)
		{
			queue = _mainQueue;
		}
		else if (type == CellQueueType.T_1)
		{
			queue = _TQueue_1;
		}
		else if (type == CellQueueType.T_2)
		{
			queue = _TQueue_2;
		}

		float zScale = 1;

		RoadCell.cellType typeToCreate = RoadCell.cellType.I_Tile;
		bool halfCopy = false;

		// The front item is shared by reference and counted down in place; it is removed once its
		// quantity reaches zero or less, so an item queued with quantity 0 still yields one cell.
		if (queue._creationQueue.Count > 0)
		{
			typeToCreate = queue._creationQueue[0].type;
			// Only the copy that doubles a half tile is queued as a half tile with enableZScale.
			halfCopy = RoadCell.IsHalfType(typeToCreate) && queue._creationQueue[0].enableZScale;
			queue._creationQueue[0].quantity--;

			if (typeToCreate == RoadCell.cellType.I_Tile && queue._creationQueue[0].enableZScale)
			{
				zScale = getRandZScale();
			}

			if (queue._creationQueue[0].quantity <= 0)
			{
				queue._creationQueue.RemoveAt(0);
			}
		}
		else
		{
			if (GameController.GetInstance().mode == GameMode.Tutorial)
			{
				typeToCreate = RoadCell.cellType.I_Tile;
			}
			else
			{
				typeToCreate = getRandomCellType(queue);

				if (typeToCreate == RoadCell.cellType.I_Tile)
				{
					zScale = getRandZScale();
				}
			}
		}

		// init starts the count at -1, so the five steps with counts -1 to 3 always use scale 1.
		if (_createdCellCount < 4)
		{
			zScale = 1;
		}

		// A queue with no previous cell starts facing north, as the player does after reset. Otherwise
		// the direction follows from the last cell, and only the first branch passes the useD1 flag.
		RoadCell.cellDirection cellDir = queue._lastCreatedCell == null
			? RoadCell.cellDirection.north
			: getDirectionAfter(queue, typeToCreate, type == CellQueueType.T_1);

		// The coin check receives the cell length as a whole number, the scale times
		// roadDistancePerCell truncated; a coin tile is then built at scale 1.
		if (CoinsController.GetInstance()
			.isCoinTile(queue, type, (int) (zScale*GlobalSettings.GetInstance().roadDistancePerCell)))
		{
			zScale = 1;
		}

		createCell(typeToCreate, cellDir, queue, type, zScale);

		// Seeds both branch queues from this queue's state at the T tile, including its pending
		// creation items. The corner counter is copied before it is advanced for the T tile itself
		// below.
		if (typeToCreate == RoadCell.cellType.T_Tile)
		{
			isInTTileMode = true;

			_TQueue_1._lastCreatedCell = queue._lastCreatedCell;
			_TQueue_2._lastCreatedCell = queue._lastCreatedCell;

			_TQueue_1._currentSubset = queue._currentSubset;
			_TQueue_2._currentSubset = queue._currentSubset;

			_TQueue_1._createdCellsSinceLastCorner = queue._createdCellsSinceLastCorner;
			_TQueue_2._createdCellsSinceLastCorner = queue._createdCellsSinceLastCorner;

			_TQueue_1._creationQueue.Clear();
			_TQueue_2._creationQueue.Clear();

			_TQueue_1.currentMeter = queue.currentMeter;
			_TQueue_2.currentMeter = queue.currentMeter;

			// T_1 receives the same item objects as this queue, while T_2 gets fresh copies, so
			// decrements in T_2 do not change the counts T_1 sees.
			for (int i = 0; i < queue._creationQueue.Count; i++)
			{
				_TQueue_1._creationQueue.Add(queue._creationQueue[i]);
				_TQueue_2._creationQueue.Add(new RoadCreationQueueItem(queue._creationQueue[i].type, queue._creationQueue[i].quantity, queue._creationQueue[i].enableZScale));
			}

			// T_1 starts as if its last turn went left and T_2 as if right, each with a same-side
			// count of 1, which getDirectionForL uses to limit runs of turns to one side.
			_TQueue_1.isLeftLastL = true;
			_TQueue_1.sameLCount = 1;
			_TQueue_2.isLeftLastL = false;
			_TQueue_2.sameLCount = 1;
		}

		// The switch tile is built from the pool chosen before the flip; every later cell in this
		// queue uses the other subset's pools.
		if (typeToCreate == RoadCell.cellType.I_Tile_Switch)
		{
			queue._currentSubset = queue._currentSubset == RoadThemeSubSet.A ? RoadThemeSubSet.B : RoadThemeSubSet.A;
		}

		// Every non-L tile, the T tile included, counts toward the gap before the next corner;
		// only an L tile resets it, and canCreateCell blocks L and T tiles until the count reaches
		// minTilesPerL.
		if (typeToCreate != RoadCell.cellType.L_Tile)
		{
			queue._createdCellsSinceLastCorner++;
		}
		else
		{
			queue._createdCellsSinceLastCorner = 0;
		}
		if (_config.doubleHalfTileLength && RoadCell.IsHalfType(typeToCreate) && !halfCopy)
		{
			// The item is inserted at the front, so it is built on the next step, ahead of any
			// other queued item. The copy itself is not doubled again.
			queue._creationQueue.Insert(0, new RoadCreationQueueItem(typeToCreate, 1, true));
		}
		else if (_config.alwaysITilesBetweenObstacles && RoadCell.IsObstacle(typeToCreate))
		{
			queue._creationQueue.Insert(0, new RoadCreationQueueItem(RoadCell.cellType.I_Tile, 1, true));
		}
	}

	/// <summary>
	/// Draws a cell type by weight after reloading the weights; the total and the walk cover
	/// indexes 0 to 25 and skip the T tile while in branch mode. The walk picks the first index
	/// whose running sum exceeds r and whose weight is non-zero: for weights 2, 0, 1 the total is
	/// 3, and r = 2.5 passes index 0 (sum 2) and the empty index 1, then stops at index 2 (sum 3).
	/// The draw repeats until canCreateCell accepts it or the retries run out.
	/// </summary>
	private RoadCell.cellType getRandomCellType(CellQueue queue)
	{
		int type = 0;

		int retries = _config.randomCellRetries;
		setRandomCellCreationChance();

		float chancesTotal = 0;

		for (int i = 0; i < 26; i++)
		{
			//no T tile while already in T tile mode
			if (i == (int) RoadCell.cellType.T_Tile && isInTTileMode)
			{
				continue;
			}
			chancesTotal += _randomCellCreationChances[i];
		}

		float r = 0;
		float t = 0;

		do
		{
			r = UnityEngine.Random.Range(0, chancesTotal);
			t = 0;

			for (int i = 0; i < 26; i++)
			{
				if (i == (int) RoadCell.cellType.T_Tile && isInTTileMode)
				{
					continue;
				}

				t += _randomCellCreationChances[i];
				// If no index matches, for example when every weight is zero, type keeps the value
				// from the previous try, which is 0 on the first.
				if (r < t && _randomCellCreationChances[i] != 0)
				{
					type = i;
					break;
				}
			}

			retries--;
		} while (!canCreateCell((RoadCell.cellType) type, queue, 1) && retries > 0);

		if (retries == 0 && !canCreateCell((RoadCell.cellType) type, queue, 1)) type = 0;

		if (type == (int) RoadCell.cellType.L_Tile || type == (int) RoadCell.cellType.T_Tile) //L / T Tile
		{
			if (_config.numITilesAfterLTime > 0)
			{
				// Falls back to the start speed from GlobalSettings when no current player exists.
				float playerSpeed = GameController.GetInstance().getCurrentPlayer() != null
					? GameController.GetInstance().getCurrentPlayer().playerSpeed
					: GlobalSettings.GetInstance().playerSpeedStart;

				addToCurrentCreationQueueFirst(queue,
					new RoadCreationQueueItem(RoadCell.cellType.I_Tile, (int) (_config.numITilesAfterLTime*playerSpeed),
						false));
			}
			else if (_config.numITilesAfterL > 0)
			{
				addToCurrentCreationQueueFirst(queue, new RoadCreationQueueItem(RoadCell.cellType.I_Tile, 1, false));
				addToCurrentCreationQueueFirst(queue,
					new RoadCreationQueueItem(RoadCell.cellType.I_Tile, _config.numITilesAfterL - 1, true));
			}
		}
		else if (type == 0) //I Tile
		{
			if (_config.numITilesAfterRandI > 0)
			{
				addToCurrentCreationQueueFirst(queue,
					new RoadCreationQueueItem(RoadCell.cellType.I_Tile, _config.numITilesAfterRandI, true));
			}
		}


		// Advances the difficulty row once per random draw; tutorial and queued cells do not
		// advance it.
		_randIndex++;

		if (_randIndex >= 10)
		{
			_randSet++;
			_randIndex = 0;
		}

		return (RoadCell.cellType) type;
	}

	/// <summary>
	/// Accepts a type when its pool has a free model for the queue's subset, the queue has an
	/// unused cell slot, an L or T tile has at least minTilesPerL cells since the last corner, and
	/// no T tile is requested in branch mode. getRandomCellType always checks at scale 1.
	/// </summary>
	private bool canCreateCell(RoadCell.cellType cellType, CellQueue queue, float zScale)
	{
		if (!canFetchTile(cellType, queue, zScale))
		{
			return false;
		}

		RoadCell freeCell = queue._roadCells.Find(obj => obj.inUse == false);
		//max amount of cells created by queue
		if (freeCell == null)
		{
			return false;
		}

		if ((cellType == RoadCell.cellType.L_Tile || cellType == RoadCell.cellType.T_Tile) &&
		    queue._createdCellsSinceLastCorner < _config.minTilesPerL)
		{
			return false;
		}

		if (cellType == RoadCell.cellType.T_Tile && isInTTileMode)
		{
			return false;
		}

		return true;
	}

	private void createCell(RoadCell.cellType cellType, RoadCell.cellDirection cellDir, CellQueue queue,
		CellQueueType queueType, float zScale = 1f)
	{
		StaticModel_PoolItem poolItem = fetchTile(cellType, queue._currentSubset, zScale);

		RoadCell emptyCell = null;

		if (cellType == RoadCell.cellType.I_Tile)
		{
			for (int i = 0; i < queue._roadCells.Count; i++)
			{
				if (!queue._roadCells[i].inUse && queue._roadCells[i].type == RoadCell.cellType.I_Tile)
				{
					emptyCell = queue._roadCells[i];
					if (queue._roadCells[i].zScale == zScale)
					{
						break;
					}
				}
			}
		}

		if (emptyCell == null)
		{
			emptyCell = queue._roadCells.Find(obj => obj.inUse == false);
		}

		// With no free cell, nothing is built, and the fetched pool item goes back to its pool.
		if (emptyCell == null)
		{
			if (poolItem != null)
				getPool(cellType, queue._currentSubset, zScale).release(poolItem);
			return;
		}

		// The first cell of a queue sits at the origin. After a T tile, the position depends on
		// the branch direction, since both branches start from the same T tile.
		Vector3 pos = Vector3.zero;

		if (queue._lastCreatedCell != null)
		{
			if (queue._lastCreatedCell.type == RoadCell.cellType.T_Tile)
			{
				pos = RoadCell.GetRelativeMeshPositionT(queue._lastCreatedCell, cellDir, zScale);
			}
			else
			{
				pos = RoadCell.GetRelativeMeshPosition(queue._lastCreatedCell, zScale);
			}
		}

		emptyCell.initialise(_createdCellCount, poolItem.prefabInstance, pos, cellDir, cellType, queue._currentSubset,
			queue._lastCreatedCell, queueType, zScale);

		// Length added to the queue's meter; for example, scale 1 with roadDistancePerCell 10 adds
		// 10.
		float distance = emptyCell.zScale*GlobalSettings.GetInstance().roadDistancePerCell;

		if (OnCellCreated != null)
		{
			OnCellCreated.Invoke(emptyCell, _createdCellCount, queue, queueType);
		}

		//meter used for creating new cells
		queue.currentMeter += distance;
		// Updated after the event, so the next cell is placed and oriented from this one.
		queue._lastCreatedCell = emptyCell;
	}

	/// <summary>
	/// Maps a cardinal heading to its T-tile variant; any other input gives north_T.
	/// </summary>
	private RoadCell.cellDirection getDirectionForT(RoadCell.cellDirection lastResultDirection)
	{
		RoadCell.cellDirection result = RoadCell.cellDirection.north_T;

		if (lastResultDirection == RoadCell.cellDirection.north)
		{
			result = RoadCell.cellDirection.north_T;
		}
		if (lastResultDirection == RoadCell.cellDirection.east)
		{
			result = RoadCell.cellDirection.east_T;
		}
		if (lastResultDirection == RoadCell.cellDirection.south)
		{
			result = RoadCell.cellDirection.south_T;
		}
		if (lastResultDirection == RoadCell.cellDirection.west)
		{
			result = RoadCell.cellDirection.west_T;
		}

		return result;
	}

	/// <summary>
	/// Picks the turn side for an L tile. After two turns to the same side, the next turn is forced
	/// to the other side, and the tutorial's first phase always turns left.
	/// </summary>
	private RoadCell.cellDirection getDirectionForL(RoadCell.cellDirection lastResultDirection, CellQueue queue)
	{
		// Drawn on each call, but it decides the side only when no rule forces it.
		float randomNumber = UnityEngine.Random.Range(0f, 1f);

		RoadCell.cellDirection result = RoadCell.cellDirection.north;
		bool forced = false;
		bool turnLeft = false;

		// The tutorial's first phase is checked before the run rule, so it overrides it.
		if (GameController.GetInstance().mode == GameMode.Tutorial && TutorialController.Instance.phaseProgress == 0)
		{
			forced = true;
			turnLeft = true;
		}
		else if (queue.isLeftLastL == false && queue.sameLCount >= 2)
		{
			forced = true;
			turnLeft = true;
		}
		else if (queue.isLeftLastL == true && queue.sameLCount >= 2)
		{
			forced = true;
			turnLeft = false;
		}

		if (!forced)
		{
			turnLeft = randomNumber < 0.5f;
		}

		// Turning left maps each heading to the same-named turn listed first, for example north to
		// north_west and west to west_south.
		if (turnLeft)
		{
			if (lastResultDirection == RoadCell.cellDirection.north)
			{
				result = RoadCell.cellDirection.north_west;
			}
			if (lastResultDirection == RoadCell.cellDirection.east)
			{
				result = RoadCell.cellDirection.east_north;
			}
			if (lastResultDirection == RoadCell.cellDirection.south)
			{
				result = RoadCell.cellDirection.south_east;
			}
			if (lastResultDirection == RoadCell.cellDirection.west)
			{
				result = RoadCell.cellDirection.west_south;
			}
		}
		else
		{
			if (lastResultDirection == RoadCell.cellDirection.north)
			{
				result = RoadCell.cellDirection.north_east;
			}
			if (lastResultDirection == RoadCell.cellDirection.east)
			{
				result = RoadCell.cellDirection.east_south;
			}
			if (lastResultDirection == RoadCell.cellDirection.south)
			{
				result = RoadCell.cellDirection.south_west;
			}
			if (lastResultDirection == RoadCell.cellDirection.west)
			{
				result = RoadCell.cellDirection.west_north;
			}
		}

		// The same-side count resets to 0 on a change of side and otherwise grows by one, and a
		// count of 2 forces the other side next. From T_1's seed (left, count 1): a left turn
		// makes it 2, so the next turn is forced right, which resets the count to 0.
		if (turnLeft)
		{
			if (queue.isLeftLastL)
			{
				queue.sameLCount += 1;
			}
			else
			{
				queue.sameLCount = 0;
			}
		}
		else
		{
			if (queue.isLeftLastL)
			{
				queue.sameLCount = 0;
			}
			else
			{
				queue.sameLCount += 1;
			}
		}

		queue.isLeftLastL = turnLeft;
		return result;
	}

	/// <summary>
	/// Works out the new cell's heading from the queue's last cell. RoadCell.getResultDir gives the
	/// heading leaving that cell; L and T tiles turn it into a corner or T direction, and other
	/// types take it unchanged. The last cell must not be null, which generateNewCell checks before
	/// calling.
	/// </summary>
	private RoadCell.cellDirection getDirectionAfter(CellQueue queue, RoadCell.cellType cellType, bool useD1)
	{
		RoadCell.cellDirection lastDir = queue._lastCreatedCell.direction;
		RoadCell.cellDirection result = RoadCell.getResultDir(lastDir, useD1);

		RoadCell.cellDirection resultDirection = RoadCell.cellDirection.invalid;

		if (cellType == RoadCell.cellType.L_Tile)
		{
			resultDirection = getDirectionForL(result, queue);
		}
		else if (cellType == RoadCell.cellType.T_Tile)
		{
			resultDirection = getDirectionForT(result);
		}
		else
		{
			resultDirection = result;
		}

		return resultDirection;
	}

	/// <summary>
	/// Appends to one queue's list.
	/// </summary>
	private void addToCurrentCreationQueue(CellQueue queue, RoadCreationQueueItem item)
	{
		queue._creationQueue.Add(item);
	}

	/// <summary>
	/// Appends to whichever list is being built: both branch lists in branch mode, holding the same
	/// item object, otherwise the main list. switchTheme and endSequence use this.
	/// </summary>
	public void addToCurrentCreationQueue(RoadCreationQueueItem item)
	{
		if (isInTTileMode)
		{
			_TQueue_1._creationQueue.Add(item);
			_TQueue_2._creationQueue.Add(item);
		}
		else
		{
			_mainQueue._creationQueue.Add(item);
		}
	}

	/// <summary>
	/// Inserts at the front of one queue's list so the item is built next.
	/// </summary>
	private void addToCurrentCreationQueueFirst(CellQueue queue, RoadCreationQueueItem item)
	{
		queue._creationQueue.Insert(0, item);
	}

	/// <summary>
	/// Front-insert counterpart of the public append, with the same branch-mode rule.
	/// </summary>
	public void addToCurrentCreationQueueFirst(RoadCreationQueueItem item)
	{
		if (isInTTileMode)
		{
			_TQueue_1._creationQueue.Insert(0, item);
			_TQueue_2._creationQueue.Insert(0, item);
		}
		else
		{
			_mainQueue._creationQueue.Insert(0, item);
		}
	}

	#endregion

	public void switchTheme(string name)
	{
		_pendingSwitchTheme = true;
		_pendingThemeName = name;

		addToCurrentCreationQueue(new RoadCreationQueueItem(RoadCell.cellType.I_Tile_Tunnel_Entrance, 1, false));
		addToCurrentCreationQueue(new RoadCreationQueueItem(RoadCell.cellType.I_Tile_TunnelInterior_before,
			_config.numITilesInteriorBefore, false));
		addToCurrentCreationQueue(new RoadCreationQueueItem(RoadCell.cellType.I_Tile_TunnelInterior_after,
			_config.numITilesInteriorAfter, false));
		addToCurrentCreationQueue(new RoadCreationQueueItem(RoadCell.cellType.I_Tile_Tunnel_Exit, 1, false));
		addToCurrentCreationQueue(new RoadCreationQueueItem(RoadCell.cellType.I_Tile, _config.numITilesAfterTunnel, false));
	}

	/// <summary>
	/// Appends only a tunnel entrance and interior-before tiles; no switch is flagged, so advance
	/// raises no theme events for them.
	/// </summary>
	public void endSequence()
	{
		addToCurrentCreationQueue(new RoadCreationQueueItem(RoadCell.cellType.I_Tile_Tunnel_Entrance, 1, false));
		addToCurrentCreationQueue(new RoadCreationQueueItem(RoadCell.cellType.I_Tile_TunnelInterior_before,
			_config.numITilesInteriorBefore, false));
	}

	/// <summary>
	/// Moves the player onto the next cell. Visited cells are released before the new step is
	/// generated, so freed slots and models can be reused by it. The cell being left is marked
	/// visited only afterwards, so it survives until the next call. init must have set
	/// _currentCell, as its type is read below.
	/// </summary>
	public void advance(RoadCell.cellDirection pendingDir = RoadCell.cellDirection.invalid)
	{
		GetInstance().releaseVisitedCells();

		GetInstance().generateNewCell();

		if (_currentCell != null)
		{
			_currentCell.visited = true;
			_currentCell.current = false;
		}

		RoadCell.cellType previousType = _currentCell.type;

		// The current cell picks its successor from the direction it returns for progress 0.75 and
		// pendingDir; after a T tile, the successor's queue type tells which branch was taken.
		_currentCell = _currentCell.getNext(_currentCell._getCellProgressDirection(0.75f, pendingDir));

		_currentCell.current = true;

		// Leaving a T tile ends branch mode: the branch taken becomes the main line by copying its
		// last cell, subset, corner counter, meter and pending items into the main queue. Its
		// already built cells stay in the branch queue and are released as they are visited.
		if (previousType == RoadCell.cellType.T_Tile)
		{
			isInTTileMode = false;
			CellQueueType currentCellQueueType = _currentCell.queueType;

			CellQueue TQueue = _TQueue_1;
			if (currentCellQueueType == CellQueueType.T_1)
			{
				TQueue = _TQueue_1;
			}
			else
			{
				TQueue = _TQueue_2;
			}

			_mainQueue._lastCreatedCell = TQueue._lastCreatedCell;
			_mainQueue._creationQueue.Clear();
			_mainQueue._currentSubset = TQueue._currentSubset;
			_mainQueue._createdCellsSinceLastCorner = TQueue._createdCellsSinceLastCorner;
			_mainQueue.currentMeter = TQueue.currentMeter;
			for (int i = 0; i < TQueue._creationQueue.Count; i++)
			{
				_mainQueue._creationQueue.Add(TQueue._creationQueue[i]);
			}

			if (currentCellQueueType == CellQueueType.T_1)
			{
				// Started by method name so releaseAllCells can stop it by name; Unity stops a
				// string-started coroutine only through its name.
				StartCoroutine("releaseAllCellsInQueueAsync", _TQueue_2);
			}
			else
			{
				StartCoroutine("releaseAllCellsInQueueAsync", _TQueue_1);
			}
		}

		floor.transform.position = _currentCell.position;
		Debug.DrawRay(_currentCell.position, Vector3.up, Color.red, 1);

		// Theme switch stages, driven by the cell the player reaches. The interior-before pool is
		// not part of the rebuild started here; it is replaced at the first interior-after tile.
		if (_pendingSwitchTheme)
		{
			if (_currentCell.type == RoadCell.cellType.I_Tile_Tunnel_Entrance)
			{
				if (OnBeginThemeLoad != null)
				{
					OnBeginThemeLoad.Invoke(_pendingThemeName);
				}
			}

			if (_currentCell.type == RoadCell.cellType.I_Tile_TunnelInterior_before)
			{
				_pendingSwitchTheme = false;
				_currentThemeName = _pendingThemeName;

				// Deletes and rebuilds the shared pools over several frames for the new theme.
				StartCoroutine(recreatePoolsAsync(_currentThemeName));

				_pendingSwitchTheme_Interior_before = true;
			}
		}

		// Swaps the interior-before pool for the new theme's, changes the floor material and
		// announces the new theme.
		if (_pendingSwitchTheme_Interior_before && _currentCell.type == RoadCell.cellType.I_Tile_TunnelInterior_after)
		{
			_pendingSwitchTheme_Interior_before = false;
			deletePool_interior_before();
			createPool_interior_before(_currentThemeName);
			floor.renderer.sharedMaterial = getCurrentTheme().floorMaterial;

			if (OnEnteredNewTheme != null)
			{
				OnEnteredNewTheme.Invoke(_currentThemeName);
			}
		}

		// Of the sequences queued here, only switchTheme's includes an exit tile.
		if (_currentCell.type == RoadCell.cellType.I_Tile_Tunnel_Exit)
		{
			if (OnExitedTunnel != null)
			{
				OnExitedTunnel.Invoke(_currentThemeName);
			}
		}

		if (OnCellAdvanced != null)
		{
			OnCellAdvanced.Invoke(_currentCell);
		}
	}

	#region Init

	public IEnumerator init_async(string name)
	{
		// Starting at -1 gives the first built cell number -1, and the first five steps use scale
		// 1.
		_createdCellCount = -1;
		_randIndex = 0;
		_randSet = 0;
		_currentThemeName = name;

		// Waits for the pools to finish building, as generation below fetches from them.
		yield return StartCoroutine(createPoolsAsync(name));

		createPool_interior_before(name);

		_mainQueue.currentMeter = 0;
		_mainQueue._createdCellsSinceLastCorner = 0;
		_mainQueue._lastCreatedCell = null;

		_mainQueue._currentSubset = RoadThemeSubSet.A;

		_pendingSwitchTheme = false;
		_pendingSwitchTheme_Interior_before = false;

		isInTTileMode = false;

		_mainQueue._creationQueue.Add(new RoadCreationQueueItem(RoadCell.cellType.Opening_Tile, 1, false));
		_mainQueue._creationQueue.Add(new RoadCreationQueueItem(RoadCell.cellType.I_Tile, _config.initITileCount, false));

		for (int i = 0; i < 27; i++)
			updateRandomCellCreationChance((RoadCell.cellType) i, GlobalSettings.GetInstance().startDifficulty[i]);

		if (GameController.GetInstance().mode == GameMode.Tutorial)
		{
			for (int i = 0; i < _config.initTileCount_tutorial; i++)
			{
				generateNewCell();
			}
		}
		else
		{
			for (int i = 0; i < _config.initTileCount; i++)
			{
				generateNewCell();
			}
		}

		// The player starts on the main queue's first slot.
		_currentCell = _mainQueue._roadCells[0];

		floor.SetActive(getCurrentTheme().showFloor);
		floor.transform.position = _currentCell.position;

		inited = true;

		if (OnInited != null)
		{
			OnInited.Invoke();
		}

		yield break;
	}

	/// <summary>
	/// Same start-up in a single frame, also recording the theme as the start theme for cleanup. It
	/// always pre-generates initTileCount cells, tutorial or not.
	/// </summary>
	public void init(string name)
	{
		_createdCellCount = -1;
		_randIndex = 0;
		_randSet = 0;
		_startThemeName = _currentThemeName = name;

		createPoolsNonAsync(name);
		createPool_interior_before(name);

		_mainQueue.currentMeter = 0;
		_mainQueue._createdCellsSinceLastCorner = 0;
		_mainQueue._lastCreatedCell = null;

		_mainQueue._currentSubset = RoadThemeSubSet.A;

		_pendingSwitchTheme = false;
		_pendingSwitchTheme_Interior_before = false;

		isInTTileMode = false;

		_mainQueue._creationQueue.Add(new RoadCreationQueueItem(RoadCell.cellType.Opening_Tile, 1, false));
		_mainQueue._creationQueue.Add(new RoadCreationQueueItem(RoadCell.cellType.I_Tile, _config.initITileCount, false));

		for (int i = 0; i < 27; i++)
			updateRandomCellCreationChance((RoadCell.cellType) i, GlobalSettings.GetInstance().startDifficulty[i]);

		for (int i = 0; i < _config.initTileCount; i++)
		{
			generateNewCell();
		}

		_currentCell = _mainQueue._roadCells[0];

		floor.SetActive(getCurrentTheme().showFloor);
		floor.transform.position = _currentCell.position;

		inited = true;

		if (OnInited != null)
		{
			OnInited.Invoke();
		}
	}

	/// <summary>
	/// Ends a run: restores the start theme name, releases every cell, then destroys the pools.
	/// Cells go first, since releasing a cell looks up its model in its pool.
	/// </summary>
	public void cleanup()
	{
		_currentThemeName = _startThemeName;

		releaseAllCells();
		deletePools();
		deletePool_interior_before();

		// The creation lists are cleared so the next init starts from its own seed items.
		_mainQueue._creationQueue.Clear();
		_TQueue_1._creationQueue.Clear();
		_TQueue_2._creationQueue.Clear();

		inited = false;
	}

	#endregion

	#region Pool

	/// <summary>
	/// Loads each prefab from Resources at themeResPath plus the theme's meshPath plus /A or /B and
	/// the tile name, and fills a pool with instances. Pausing until the end of the frame between
	/// groups spreads the work over several frames. The I-tile arrays have seven slots, but only
	/// the first randZf.Length are created and loaded, each cut to its scale by initCutMesh.
	/// </summary>
	private IEnumerator createPoolsAsync(string name)
	{
		RoadTheme t = getRoadTheme(name);

		string themeName = t.meshPath;

		_tile_opening = new StaticModel_Pool();
		_tile_opening.initialise(1,
			Resources.Load(
				_config.themeResPath + themeName + "/A/I-Tile_Start") as GameObject);

		yield return new WaitForEndOfFrame();

		_tilesSwitch = new StaticModel_Pool();
		_tilesSwitch.initialise(_config.poolInstanceCount,
			Resources.Load(
				_config.themeResPath + themeName + "/A/I-Tile_Switch") as GameObject);

		yield return new WaitForEndOfFrame();

		_tilesTunnel = new StaticModel_Pool();
		_tilesTunnel.initialise(_config.poolInstanceCount,
			Resources.Load(
				_config.themeResPath + themeName + "/A/I-Tile_Tunnel") as GameObject);

		yield return new WaitForEndOfFrame();

		_tilesTunnel_Interior_after = new StaticModel_Pool();
		_tilesTunnel_Interior_after.initialise(_config.poolInstanceCount_Interior,
			Resources.Load(
				_config.themeResPath + themeName + "/A/I-Tile_Tunnel_Interior") as GameObject);

		yield return new WaitForEndOfFrame();

		_tilesA_I = new StaticModel_Pool[7];
		for (int i = 0; i < randZf.Length; i++)
		{
			_tilesA_I[i] = new StaticModel_Pool();
		}
		_tilesA_I_Half_Wide = new StaticModel_Pool();

		_tilesA_I_Broken = new StaticModel_Pool();
		_tilesA_I_Jump = new StaticModel_Pool();
		_tilesA_I_JumpDuck = new StaticModel_Pool();
		_tilesA_I_Duck = new StaticModel_Pool();
		_tilesA_L = new StaticModel_Pool();
		_tilesA_T = new StaticModel_Pool();
		_tilesA_I_Half_Mid = new StaticModel_Pool();
		_tilesA_I_Side = new StaticModel_Pool();

		yield return new WaitForEndOfFrame();

		for (int i = 0; i < randZf.Length; i++)
		{
			_tilesA_I[i].initialise(_config.poolInstanceCount_I,
				Resources.Load(_config.themeResPath + themeName + "/A/I-Tile") as GameObject);
			initCutMesh(_tilesA_I[i], i);
		}

		_tilesA_I_Half_Wide.initialise(_config.poolInstanceCount,
			Resources.Load(_config.themeResPath + themeName + "/A/I-Tile_Half_Wide") as GameObject);

		_tilesA_I_Broken.initialise(_config.poolInstanceCount,
			Resources.Load(_config.themeResPath + themeName + "/A/I-Tile_Broken") as GameObject);

		_tilesA_I_Jump.initialise(_config.poolInstanceCount,
			Resources.Load(_config.themeResPath + themeName + "/A/I-Tile_Jump") as GameObject);

		_tilesA_I_JumpDuck.initialise(_config.poolInstanceCount,
			Resources.Load(_config.themeResPath + themeName + "/A/I-Tile_Duck_Jump") as GameObject);

		_tilesA_I_Duck.initialise(_config.poolInstanceCount,
			Resources.Load(_config.themeResPath + themeName + "/A/I-Tile_Duck") as GameObject);

		_tilesA_L.initialise(_config.poolInstanceCount,
			Resources.Load(_config.themeResPath + themeName + "/A/L-Tile") as GameObject);

		_tilesA_T.initialise(_config.poolInstanceCount,
			Resources.Load(_config.themeResPath + themeName + "/A/T-Tile") as GameObject);

		_tilesA_I_Half_Mid.initialise(_config.poolInstanceCount,
			Resources.Load(_config.themeResPath + themeName + "/A/I-Tile_Half_Mid") as GameObject);

		_tilesA_I_Side.initialise(_config.poolInstanceCount,
			Resources.Load(_config.themeResPath + themeName + "/A/I-Tile_Side") as GameObject);

		yield return new WaitForEndOfFrame();

		_tilesB_I = new StaticModel_Pool[7];
		for (int i = 0; i < randZf.Length; i++)
		{
			_tilesB_I[i] = new StaticModel_Pool();
		}
		_tilesB_I_Half_Wide = new StaticModel_Pool();
		_tilesB_I_Broken = new StaticModel_Pool();
		_tilesB_I_Jump = new StaticModel_Pool();
		_tilesB_I_JumpDuck = new StaticModel_Pool();
		_tilesB_I_Duck = new StaticModel_Pool();
		_tilesB_L = new StaticModel_Pool();
		_tilesB_T = new StaticModel_Pool();
		_tilesB_I_Half_Mid = new StaticModel_Pool();
		_tilesB_I_Side = new StaticModel_Pool();

		yield return new WaitForEndOfFrame();

		for (int i = 0; i < randZf.Length; i++)
		{
			_tilesB_I[i].initialise(_config.poolInstanceCount_I,
				Resources.Load(_config.themeResPath + themeName + "/B/I-Tile") as GameObject);
			initCutMesh(_tilesB_I[i], i);
		}

		_tilesB_I_Half_Wide.initialise(_config.poolInstanceCount,
			Resources.Load(_config.themeResPath + themeName + "/B/I-Tile_Half_Wide") as GameObject);

		_tilesB_I_Broken.initialise(_config.poolInstanceCount,
			Resources.Load(_config.themeResPath + themeName + "/B/I-Tile_Broken") as GameObject);

		_tilesB_I_Jump.initialise(_config.poolInstanceCount,
			Resources.Load(_config.themeResPath + themeName + "/B/I-Tile_Jump") as GameObject);

		_tilesB_I_JumpDuck.initialise(_config.poolInstanceCount,
			Resources.Load(_config.themeResPath + themeName + "/B/I-Tile_Duck_Jump") as GameObject);

		_tilesB_I_Duck.initialise(_config.poolInstanceCount,
			Resources.Load(_config.themeResPath + themeName + "/B/I-Tile_Duck") as GameObject);

		_tilesB_L.initialise(_config.poolInstanceCount,
			Resources.Load(_config.themeResPath + themeName + "/B/L-Tile") as GameObject);

		_tilesB_T.initialise(_config.poolInstanceCount,
			Resources.Load(_config.themeResPath + themeName + "/B/T-Tile") as GameObject);

		_tilesB_I_Half_Mid.initialise(_config.poolInstanceCount,
			Resources.Load(_config.themeResPath + themeName + "/B/I-Tile_Half_Mid") as GameObject);

		_tilesB_I_Side.initialise(_config.poolInstanceCount,
			Resources.Load(_config.themeResPath + themeName + "/B/I-Tile_Side") as GameObject);

		yield return new WaitForEndOfFrame();
	}

	/// <summary>
	/// Builds the same pools as createPoolsAsync in one call, and returns without building anything
	/// when the theme name is unknown. All seven I-tile pool objects are constructed, but only the
	/// first randZf.Length are initialised.
	/// </summary>
	private void createPoolsNonAsync(string name)
	{
		RoadTheme t = getRoadTheme(name);

		if (t == null) return;

		string themeName = t.meshPath;

		_tile_opening = new StaticModel_Pool();
		_tile_opening.initialise(1,
			Resources.Load(
				_config.themeResPath + themeName + "/A/I-Tile_Start") as GameObject);

		_tilesSwitch = new StaticModel_Pool();
		_tilesSwitch.initialise(_config.poolInstanceCount,
			Resources.Load(
				_config.themeResPath + themeName + "/A/I-Tile_Switch") as GameObject);

		_tilesTunnel = new StaticModel_Pool();
		_tilesTunnel.initialise(_config.poolInstanceCount,
			Resources.Load(
				_config.themeResPath + themeName + "/A/I-Tile_Tunnel") as GameObject);

		_tilesTunnel_Interior_after = new StaticModel_Pool();
		_tilesTunnel_Interior_after.initialise(_config.poolInstanceCount_Interior,
			Resources.Load(
				_config.themeResPath + themeName + "/A/I-Tile_Tunnel_Interior") as GameObject);

		_tilesA_I = new StaticModel_Pool[7];
		for (int i = 0; i < 7; i++)
		{
			_tilesA_I[i] = new StaticModel_Pool();
		}
		_tilesA_I_Half_Wide = new StaticModel_Pool();
		_tilesA_I_Broken = new StaticModel_Pool();
		_tilesA_I_Jump = new StaticModel_Pool();
		_tilesA_I_JumpDuck = new StaticModel_Pool();
		_tilesA_I_Duck = new StaticModel_Pool();
		_tilesA_L = new StaticModel_Pool();
		_tilesA_T = new StaticModel_Pool();
		_tilesA_I_Half_Mid = new StaticModel_Pool();
		_tilesA_I_Side = new StaticModel_Pool();

		for (int i = 0; i < randZf.Length; i++)
		{
			_tilesA_I[i].initialise(_config.poolInstanceCount_I,
				Resources.Load(_config.themeResPath + themeName + "/A/I-Tile") as GameObject);
			initCutMesh(_tilesA_I[i], i);
		}

		_tilesA_I_Half_Wide.initialise(_config.poolInstanceCount,
			Resources.Load(_config.themeResPath + themeName + "/A/I-Tile_Half_Wide") as GameObject);

		_tilesA_I_Broken.initialise(_config.poolInstanceCount,
			Resources.Load(_config.themeResPath + themeName + "/A/I-Tile_Broken") as GameObject);

		_tilesA_I_Jump.initialise(_config.poolInstanceCount,
			Resources.Load(_config.themeResPath + themeName + "/A/I-Tile_Jump") as GameObject);

		_tilesA_I_JumpDuck.initialise(_config.poolInstanceCount,
			Resources.Load(_config.themeResPath + themeName + "/A/I-Tile_Duck_Jump") as GameObject);

		_tilesA_I_Duck.initialise(_config.poolInstanceCount,
			Resources.Load(_config.themeResPath + themeName + "/A/I-Tile_Duck") as GameObject);

		_tilesA_L.initialise(_config.poolInstanceCount,
			Resources.Load(_config.themeResPath + themeName + "/A/L-Tile") as GameObject);

		_tilesA_T.initialise(_config.poolInstanceCount,
			Resources.Load(_config.themeResPath + themeName + "/A/T-Tile") as GameObject);

		_tilesA_I_Half_Mid.initialise(_config.poolInstanceCount,
			Resources.Load(_config.themeResPath + themeName + "/A/I-Tile_Half_Mid") as GameObject);

		_tilesA_I_Side.initialise(_config.poolInstanceCount,
			Resources.Load(_config.themeResPath + themeName + "/A/I-Tile_Side") as GameObject);

		_tilesB_I = new StaticModel_Pool[7];
		for (int i = 0; i < 7; i++)
		{
			_tilesB_I[i] = new StaticModel_Pool();
		}
		_tilesB_I_Half_Wide = new StaticModel_Pool();
		_tilesB_I_Broken = new StaticModel_Pool();
		_tilesB_I_Jump = new StaticModel_Pool();
		_tilesB_I_JumpDuck = new StaticModel_Pool();
		_tilesB_I_Duck = new StaticModel_Pool();
		_tilesB_L = new StaticModel_Pool();
		_tilesB_T = new StaticModel_Pool();
		_tilesB_I_Half_Mid = new StaticModel_Pool();
		_tilesB_I_Side = new StaticModel_Pool();

		for (int i = 0; i < randZf.Length; i++)
		{
			_tilesB_I[i].initialise(_config.poolInstanceCount_I,
				Resources.Load(_config.themeResPath + themeName + "/B/I-Tile") as GameObject);
			initCutMesh(_tilesB_I[i], i);
		}

		_tilesB_I_Half_Wide.initialise(_config.poolInstanceCount,
			Resources.Load(_config.themeResPath + themeName + "/B/I-Tile_Half_Wide") as GameObject);

		_tilesB_I_Broken.initialise(_config.poolInstanceCount,
			Resources.Load(_config.themeResPath + themeName + "/B/I-Tile_Broken") as GameObject);

		_tilesB_I_Jump.initialise(_config.poolInstanceCount,
			Resources.Load(_config.themeResPath + themeName + "/B/I-Tile_Jump") as GameObject);

		_tilesB_I_JumpDuck.initialise(_config.poolInstanceCount,
			Resources.Load(_config.themeResPath + themeName + "/B/I-Tile_Duck_Jump") as GameObject);

		_tilesB_I_Duck.initialise(_config.poolInstanceCount,
			Resources.Load(_config.themeResPath + themeName + "/B/I-Tile_Duck") as GameObject);

		_tilesB_L.initialise(_config.poolInstanceCount,
			Resources.Load(_config.themeResPath + themeName + "/B/L-Tile") as GameObject);

		_tilesB_T.initialise(_config.poolInstanceCount,
			Resources.Load(_config.themeResPath + themeName + "/B/T-Tile") as GameObject);

		_tilesB_I_Half_Mid.initialise(_config.poolInstanceCount,
			Resources.Load(_config.themeResPath + themeName + "/B/I-Tile_Half_Mid") as GameObject);

		_tilesB_I_Side.initialise(_config.poolInstanceCount,
			Resources.Load(_config.themeResPath + themeName + "/B/I-Tile_Side") as GameObject);
	}

	/// <summary>
	/// Builds the interior-before pool apart from the others, from the same interior prefab as the
	/// interior-after pool but sized by poolInstanceCount_I, so advance can replace it at a
	/// different time from the shared pools.
	/// </summary>
	private void createPool_interior_before(string name)
	{
		RoadTheme t = getRoadTheme(name);

		if (t == null) return;

		string themeName = t.meshPath;

		_tilesTunnel_Interior_before = new StaticModel_Pool();
		_tilesTunnel_Interior_before.initialise(_config.poolInstanceCount_I,
			Resources.Load(
				_config.themeResPath + themeName + "/A/I-Tile_Tunnel_Interior") as GameObject);
	}

	/// <summary>
	/// Destroys and clears every pool built by the create methods except interior-before, which
	/// deletePool_interior_before handles. Only the first randZf.Length I-tile pools are destroyed,
	/// matching those that were initialised.
	/// </summary>
	private void deletePools()
	{
		_tile_opening.destroy();
		_tile_opening = null;
		_tilesSwitch.destroy();
		_tilesSwitch = null;
		_tilesTunnel.destroy();
		_tilesTunnel = null;
		_tilesTunnel_Interior_after.destroy();
		_tilesTunnel_Interior_after = null;
		for (int i = 0; i < randZf.Length; i++)
		{
			_tilesA_I[i].destroy();
		}
		_tilesA_I_Half_Wide.destroy();
		_tilesA_I_Broken.destroy();
		_tilesA_I_Jump.destroy();
		_tilesA_I_JumpDuck.destroy();
		_tilesA_I_Duck.destroy();
		_tilesA_L.destroy();
		_tilesA_T.destroy();
		_tilesA_I_Half_Mid.destroy();
		_tilesA_I_Side.destroy();
		_tilesA_I = null;
		_tilesA_I_Half_Wide = null;
		_tilesA_I_Broken = null;
		_tilesA_I_Jump = null;
		_tilesA_I_JumpDuck = null;
		_tilesA_I_Duck = null;
		_tilesA_L = null;
		_tilesA_T = null;
		_tilesA_I_Half_Mid = null;
		_tilesA_I_Side = null;
		for (int i = 0; i < randZf.Length; i++)
		{
			_tilesB_I[i].destroy();
		}
		_tilesB_I_Half_Wide.destroy();
		_tilesB_I_Broken.destroy();
		_tilesB_I_Jump.destroy();
		_tilesB_I_JumpDuck.destroy();
		_tilesB_I_Duck.destroy();
		_tilesB_L.destroy();
		_tilesB_T.destroy();
		_tilesB_I_Half_Mid.destroy();
		_tilesB_I_Side.destroy();
		_tilesB_I = null;
		_tilesB_I_Half_Wide = null;
		_tilesB_I_Broken = null;
		_tilesB_I_Jump = null;
		_tilesB_I_JumpDuck = null;
		_tilesB_I_Duck = null;
		_tilesB_L = null;
		_tilesB_T = null;
		_tilesB_I_Half_Mid = null;
		_tilesB_I_Side = null;
	}

	/// <summary>
	/// Same teardown as deletePools, spread over frames with a pause after each group.
	/// </summary>
	private IEnumerator deletePoolsAsync()
	{
		_tile_opening.destroy();
		_tile_opening = null;

		yield return new WaitForEndOfFrame();

		_tilesSwitch.destroy();
		_tilesSwitch = null;

		yield return new WaitForEndOfFrame();

		_tilesTunnel.destroy();
		_tilesTunnel = null;

		yield return new WaitForEndOfFrame();

		_tilesTunnel_Interior_after.destroy();
		_tilesTunnel_Interior_after = null;

		yield return new WaitForEndOfFrame();

		for (int i = 0; i < randZf.Length; i++)
		{
			_tilesA_I[i].destroy();
		}
		_tilesA_I_Half_Wide.destroy();
		_tilesA_I_Broken.destroy();
		_tilesA_I_Jump.destroy();
		_tilesA_I_JumpDuck.destroy();
		_tilesA_I_Duck.destroy();
		_tilesA_L.destroy();
		_tilesA_T.destroy();
		_tilesA_I_Half_Mid.destroy();
		_tilesA_I_Side.destroy();
		_tilesA_I = null;
		_tilesA_I_Half_Wide = null;
		_tilesA_I_Broken = null;
		_tilesA_I_Jump = null;
		_tilesA_I_JumpDuck = null;
		_tilesA_I_Duck = null;
		_tilesA_L = null;
		_tilesA_T = null;
		_tilesA_I_Half_Mid = null;
		_tilesA_I_Side = null;

		yield return new WaitForEndOfFrame();

		for (int i = 0; i < randZf.Length; i++)
		{
			_tilesB_I[i].destroy();
		}
		_tilesB_I_Half_Wide.destroy();
		_tilesB_I_Broken.destroy();
		_tilesB_I_Jump.destroy();
		_tilesB_I_JumpDuck.destroy();
		_tilesB_I_Duck.destroy();
		_tilesB_L.destroy();
		_tilesB_T.destroy();
		_tilesB_I_Half_Mid.destroy();
		_tilesB_I_Side.destroy();
		_tilesB_I = null;
		_tilesB_I_Half_Wide = null;
		_tilesB_I_Broken = null;
		_tilesB_I_Jump = null;
		_tilesB_I_JumpDuck = null;
		_tilesB_I_Duck = null;
		_tilesB_L = null;
		_tilesB_T = null;
		_tilesB_I_Half_Mid = null;
		_tilesB_I_Side = null;
	}

	/// <summary>
	/// Destroys the interior-before pool, which must exist at this point.
	/// </summary>
	private void deletePool_interior_before()
	{
		_tilesTunnel_Interior_before.destroy();
		_tilesTunnel_Interior_before = null;
	}

	/// <summary>
	/// Waits for the teardown to finish, then starts the rebuild by name without waiting, so the
	/// new pools are still loading after this coroutine ends.
	/// </summary>
	private IEnumerator recreatePoolsAsync(string themeName)
	{
		yield return StartCoroutine(deletePoolsAsync());
		StartCoroutine("createPoolsAsync", themeName);
	}

	#endregion

	#region Fetch & Release

	/// <summary>
	/// Returns a cells pool
	/// </summary>
	private StaticModel_Pool getPool(RoadCell.cellType cellType, RoadThemeSubSet cellSubSet, float zScale)
	{
		switch (cellType)
		{
			case RoadCell.cellType.Opening_Tile:
				return _tile_opening;
			case RoadCell.cellType.I_Tile_Switch:
				return _tilesSwitch;
			case RoadCell.cellType.I_Tile_Tunnel_Entrance:
			case RoadCell.cellType.I_Tile_Tunnel_Exit:
				return _tilesTunnel;
			case RoadCell.cellType.I_Tile_TunnelInterior_after:
				return _tilesTunnel_Interior_after;
			case RoadCell.cellType.I_Tile_TunnelInterior_before:
				return _tilesTunnel_Interior_before;

			case RoadCell.cellType.I_Tile:
				int zIndex = 0;

				for (int i = 0; i < randZf.Length; i++)
				{
					if (zScale == randZf[i])
					{
						zIndex = i;
						break;
					}
				}

				if (cellSubSet == RoadThemeSubSet.A)
				{
					return _tilesA_I[zIndex];
				}
				else if (cellSubSet == RoadThemeSubSet.B)
				{
					return _tilesB_I[zIndex];
				}

				break;
			case RoadCell.cellType.I_Tile_Half_Wide_L:
				if (cellSubSet == RoadThemeSubSet.A)
				{
					return _tilesA_I_Half_Wide;
				}
				else if (cellSubSet == RoadThemeSubSet.B)
				{
					return _tilesB_I_Half_Wide;
				}
				break;
			case RoadCell.cellType.I_Tile_Half_Wide_R:
				if (cellSubSet == RoadThemeSubSet.A)
				{
					return _tilesA_I_Half_Wide;
				}
				else if (cellSubSet == RoadThemeSubSet.B)
				{
					return _tilesB_I_Half_Wide;
				}
				break;
			case RoadCell.cellType.I_Tile_Broken:
				if (cellSubSet == RoadThemeSubSet.A)
				{
					return _tilesA_I_Broken;
				}
				else if (cellSubSet == RoadThemeSubSet.B)
				{
					return _tilesB_I_Broken;
				}
				break;
			case RoadCell.cellType.I_Tile_Jump:
				if (cellSubSet == RoadThemeSubSet.A)
				{
					return _tilesA_I_Jump;
				}
				else if (cellSubSet == RoadThemeSubSet.B)
				{
					return _tilesB_I_Jump;
				}

				break;
			case RoadCell.cellType.I_Tile_JumpDuck:
				if (cellSubSet == RoadThemeSubSet.A)
				{
					return _tilesA_I_JumpDuck;
				}
				else if (cellSubSet == RoadThemeSubSet.B)
				{
					return _tilesB_I_JumpDuck;
				}

				break;
			case RoadCell.cellType.I_Tile_Duck:
				if (cellSubSet == RoadThemeSubSet.A)
				{
					return _tilesA_I_Duck;
				}
				else if (cellSubSet == RoadThemeSubSet.B)
				{
					return _tilesB_I_Duck;
				}
				break;
			case RoadCell.cellType.L_Tile:
				if (cellSubSet == RoadThemeSubSet.A)
				{
					return _tilesA_L;
				}
				else if (cellSubSet == RoadThemeSubSet.B)
				{
					return _tilesB_L;
				}
				break;
			case RoadCell.cellType.T_Tile:
				if (cellSubSet == RoadThemeSubSet.A)
				{
					return _tilesA_T;
				}
				else if (cellSubSet == RoadThemeSubSet.B)
				{
					return _tilesB_T;
				}
				break;
			case RoadCell.cellType.I_Tile_Half_Mid_L:
				if (cellSubSet == RoadThemeSubSet.A)
				{
					return _tilesA_I_Half_Mid;
				}
				else if (cellSubSet == RoadThemeSubSet.B)
				{
					return _tilesB_I_Half_Mid;
				}
				break;
			case RoadCell.cellType.I_Tile_Half_Mid_R:
				if (cellSubSet == RoadThemeSubSet.A)
				{
					return _tilesA_I_Half_Mid;
				}
				else if (cellSubSet == RoadThemeSubSet.B)
				{
					return _tilesB_I_Half_Mid;
				}
				break;
			case RoadCell.cellType.I_Tile_Side_L:
				if (cellSubSet == RoadThemeSubSet.A)
				{
					return _tilesA_I_Side;
				}
				else if (cellSubSet == RoadThemeSubSet.B)
				{
					return _tilesB_I_Side;
				}
				break;
			case RoadCell.cellType.I_Tile_Side_R:
				if (cellSubSet == RoadThemeSubSet.A)
				{
					return _tilesA_I_Side;
				}
				else if (cellSubSet == RoadThemeSubSet.B)
				{
					return _tilesB_I_Side;
				}
				break;
		}

		return null;
	}

	/// <summary>
	/// fetches tiles by cell type
	/// </summary>
	public StaticModel_PoolItem fetchTile(RoadCell.cellType cellType, RoadThemeSubSet subset, float zScale)
	{
		// Takes a free model from the type's pool, or returns null when the type has no pool.
		StaticModel_Pool pool = getPool(cellType, subset, zScale);

		if (pool != null)
		{
			return (StaticModel_PoolItem) pool.fetch();
		}

		return null;
	}

	/// <summary>
	/// Finds the pool item whose instance is this cell's mesh; if the pool holds no such item,
	/// nothing is released.
	/// </summary>
	private void releaseTile(RoadCell cell)
	{
		StaticModel_Pool pool = getPool(cell.type, cell.roadThemeSubSet, cell.zScale);

		IPoolItem poolItemToRelease =
			pool.items.Find(i => i.prefabInstance == cell.mesh);

		if (poolItemToRelease != null)
		{
			pool.release(poolItemToRelease);
		}
	}

	/// <summary>
	/// releases a cell and puts it back into the pool
	/// </summary>
	private void releaseCell(RoadCell cell)
	{
		if (OnBeginCellRelease != null)
		{
			OnBeginCellRelease.Invoke(cell);
		}

		// releaseTile reads the cell's type, subset, scale and mesh, so it has to run before the
		// reset.
		releaseTile(cell);
		cell.reset();
	}

	/// <summary>
	/// releases every cell that has been visited
	/// </summary>
	private void releaseVisitedCells()
	{
		// Nothing is released until the current cell's number reaches minCellVisitedBeforeRelease;
		// with 3, for example, the first releases happen once the player is on a cell numbered 3
		// or higher. Then every visited cell in all three queues is released.
		if (_currentCell == null || _currentCell.num < _config.minCellVisitedBeforeRelease)
		{
			return;
		}

		for (int i = 0; i < _TQueue_1._roadCells.Count; i++)
		{
			if (_TQueue_1._roadCells[i].visited)
			{
				releaseCell(_TQueue_1._roadCells[i]);
			}
		}

		for (int i = 0; i < _TQueue_2._roadCells.Count; i++)
		{
			if (_TQueue_2._roadCells[i].visited)
			{
				releaseCell(_TQueue_2._roadCells[i]);
			}
		}

		for (int i = 0; i < _mainQueue._roadCells.Count; i++)
		{
			if (_mainQueue._roadCells[i].visited)
			{
				releaseCell(_mainQueue._roadCells[i]);
			}
		}
	}

	/// <summary>
	/// Releases all cell in queue
	/// </summary>
	private void releaseAllCellsInQueue(CellQueue queue)
	{
		// Calls releaseCell on every slot in the list, in use or not.
		for (int i = 0; i < queue._roadCells.Count; i++)
		{
			releaseCell(queue._roadCells[i]);
		}
	}

	/// <summary>
	/// Releases one cell per frame; the count is reread on each pass.
	/// </summary>
	private IEnumerator releaseAllCellsInQueueAsync(CellQueue queue)
	{
		for (int i = 0; i < queue._roadCells.Count; i++)
		{
			releaseCell(queue._roadCells[i]);
			yield return null;
		}
	}

	/// <summary>
	/// releases every cell in all queues
	/// </summary>
	private void releaseAllCells()
	{
		// Stops any branch release still running, as it was started by this name, before releasing
		// everything synchronously.
		StopCoroutine("releaseAllCellsInQueueAsync");

		releaseAllCellsInQueue(_mainQueue);
		releaseAllCellsInQueue(_TQueue_1);
		releaseAllCellsInQueue(_TQueue_2);
	}

	/// <summary>
	/// Checks to see if thiss type of cell can be fetched from the pool
	/// </summary>
	public bool canFetchTile(RoadCell.cellType cellType, CellQueue queue, float zScale)
	{
		// True when the type's pool for the queue's current subset still has a free model.
		return getPool(cellType, queue._currentSubset, zScale).itemsFree > 0;
	}

	#endregion

	#region Theming

	public RoadTheme getCurrentTheme()
	{
		// Returns null when the current name is not among roadThemes.
		return getRoadTheme(_currentThemeName);
	}

	#endregion

	/// <summary>
	/// Cuts every instance of an I-tile pool to the scale randZf[index]: fetches
	/// poolInstanceCount_I models, the count the callers initialise the pool with, applies
	/// RoadCell.cutMesh to each, then returns them all.
	/// </summary>
	private void initCutMesh(StaticModel_Pool pool, int index)
	{
		for (int i = 0; i < _config.poolInstanceCount_I; i++)
		{
			GameObject go = pool.fetch().prefabInstance;
			RoadCell.cutMesh(go, randZf[index]);
		}
		pool.releaseAll();
	}

	#region Testing

	private void d_createPool()
	{
		createPoolsNonAsync(d_themeName);
	}

	private void d_createPoolAsync()
	{
		StartCoroutine("createPoolsAsync", d_themeName);
	}

	private void d_createPool_Int_before()
	{
		createPool_interior_before(d_themeName);
	}

	public void d_addItem()
	{
		// Copies the template's type and quantity but always with enableZScale off.
		addToCurrentCreationQueue(new RoadCreationQueueItem(d_queueItem.type, d_queueItem.quantity, false));
	}

	public void d_generateCell()
	{
		generateNewCell();
	}

	public void d_releaseAllCells()
	{
		releaseAllCells();
	}

	/// <summary>
	/// Starts or stops calling d_generateCell once a second, by method name.
	/// </summary>
	public void d_toggleGenerateCells()
	{
		generateCellToggle = !generateCellToggle;

		if (generateCellToggle)
		{
			InvokeRepeating("d_generateCell", 0, 1);
		}
		else
		{
			CancelInvoke("d_generateCell");
		}
	}

	/// <summary>
	/// Runs the same delete-then-rebuild as a theme switch for d_themeName, without touching the
	/// interior-before pool.
	/// </summary>
	public void d_recreatPoolAsync()
	{
		StartCoroutine(recreatePoolsAsync(d_themeName));
	}

	/// <summary>
	/// ContextMenu entries run from the component's menu in the Unity Inspector.
	/// </summary>
	[ContextMenu("Init")]
	public void d_init()
	{
		init(d_themeName);
	}

	[ContextMenu("Init Async")]
	public void d_init_async()
	{
		StartCoroutine(init_async(d_themeName));
	}

	[ContextMenu("Switch Theme")]
	public void d_switchTheme()
	{
		switchTheme(d_themeName);
	}

	#endregion

	#region Zf


	/// <summary>
	/// Averages randZRolls uniform draws over [0, randZf.Length], then shifts the result by half
	/// the table length and wraps anything at or past the end back to the start. With the one-entry
	/// table, each average lies in [0, 1], the shift gives [0.5, 1.5], values from 1 wrap to [0,
	/// 0.5], and the index is therefore always 0, which gives a scale of 1.
	/// </summary>
	private float getRandZScale()
	{
		// randZRolls must be at least 1, as the sum is divided by it.
		int rolls = _config.randZRolls;
		float totalRand = 0;

		for (int i = 0; i < rolls; i++)
		{
			totalRand += UnityEngine.Random.Range(0f, randZf.Length);
		}

		totalRand = totalRand/rolls;

		totalRand += randZf.Length/2f;

		if (totalRand >= randZf.Length)
		{
			totalRand -= randZf.Length;
		}

		// Tallies each chosen index in times for checking the distribution.
		times[(int) totalRand]++;

		return randZf[(int) totalRand];

	}

	#endregion
}
