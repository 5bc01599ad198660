/*
 * Runs the numbers for one stage run: every StageStatType has a base value and six modifier slots,
 * and a stat is worked out on request by resetting its slots, raising OnModifyStat and then
 * applying a fixed formula. While the game state is playing, Update adds up distance and exp, caps
 * distance, and runs the wing and coin-boost timers. Coin pickups add to the coin score and gold
 * totals. Awake subscribes to static events from the game, coin, powerup, input, menu and
 * stage-modifier controllers, and those handlers start boosts, magnets, invisibility and the two
 * consumables. Modifier descriptions are read from an XML text resource, built by a string-driven
 * factory and grouped by item ID; prepareRun constructs the ones for activated items, and endRun
 * applies the exp modifiers before raising OnResetStage.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class StageController : MonoBehaviour {

	// instance to script itself
	private static StageController _instance;

	/// <summary>
	/// Raised by queryStat for the stat being recalculated, after that stat's slots are set back to
	/// 0, 0, 1, 0, 0, 1, so anything added through UpdateMod during the call starts from neutral
	/// slots.
	/// </summary>
	public static Action<StageStatType> OnModifyStat;
	/// <summary>
	/// Raised at the end of endRun, after the run's exp has been passed through its modifiers.
	/// </summary>
	public static Action OnResetStage;
	/// <summary>
	/// Raised first in prepareRun, before initStats restores the bases and before item modifiers
	/// are constructed.
	/// </summary>
	public static Action OnPrepareNewStage;

	// --------------------------------------
	// Stat Base List
	// --------------------------------------
	public StageControllerConfig _config;
	/// <summary>
	/// Base value per stat. Awake inserts a key for every enum value, so queryStat never looks up a
	/// missing key, and initStats overwrites most of them from the config at each run start.
	/// </summary>
	Dictionary<StageStatType, float> _statBases = new Dictionary<StageStatType, float>();
	/// <summary>
	/// Six slots per stat in two stages: slots 0 to 2 are added to, scale by a percentage and
	/// multiply the base, and slots 3 to 5 do the same to that result; see queryStat for the
	/// formula.
	/// </summary>
	Dictionary<StageStatType, float[]> _statMods = new Dictionary<StageStatType, float[]>();
	/// <summary>
	/// Running totals for the current run. initStats resets them, and QueryAndUpdateStat returns
	/// most of them directly instead of applying modifiers.
	/// </summary>
	private float _curCSBase;
	private float _curDSBase;
	/// <summary>
	/// A copy of the distance score, taken only when _curDSBase_Accum_Timer runs down; initStats
	/// and Update refill the timer from distScoreUpdateSec.
	/// </summary>
	private float _curDSBase_Accum;
	private float _curDSBase_Accum_Timer;
	private float _curDistBase;
	private float _curExpBase;
	private float _curGoldBase;
	/// <summary>
	/// Seconds spent in the playing state since the last initStats.
	/// </summary>
	private float timeSincePlay;

	// --------------------------------------
	// Modifiers (used during run)
	// --------------------------------------
	List<StageModifierInfo> _stageModInfos = new List<StageModifierInfo>();
	// map:  item id >> list of modifiers (because one item may have multiple modifiers)
	Dictionary<string, List<StageModifier>> _stageMods = new Dictionary<string, List<StageModifier>>();

	/// <summary>
	/// Returns the component whose Awake ran last; it is null before any Awake has run.
	/// </summary>
	public static StageController GetInstance () {
		return _instance;
	}
	
	// --------------------------------------------------------------------
	// Query various distances and scores
	// --------------------------------------------------------------------
	public float CurrentCoinScoreBase {
		get { return _curCSBase; }
	}
	/// <summary>
	/// Set every playing frame from QueryAndUpdateStat(DistScore), which returns the distance
	/// travelled truncated to an int.
	/// </summary>
	public float CurrentDistanceScoreBase {
		get { return _curDSBase; }
	}
	public float CurrentDistanceBase {
		get { return _curDistBase; }
	}
	public float CurrentExpBase {
		get { return _curExpBase; }
	}
	public float CurrentGoldBase {
		get { return _curGoldBase; }
	}

	// --------------------------------------------------------------------
	// Wing status values (used for GUI)
	// --------------------------------------------------------------------
	public static Action<string, bool> OnConsumableUsable;
	/// <summary>
	/// In this class these events name consumables by the strings "wing" and "cbst"; the bool
	/// carries the new active or usable state.
	/// </summary>
	public static Action<string, bool> OnConsumableActive;
	public static Action<string, bool> OnPowerupActive;
	public static Action<string> OnConsumableUsed;
	
	/// <summary>
	/// While _wingActive is true, _wingActiveCD counts down the active time; after that,
	/// _wingUnusableCD counts down until _wingUsable becomes true again. Both timers only move in
	/// Update, during play, while the player is neither dying nor dead.
	/// </summary>
	private bool _wingActive;
	public bool WingActive { get { return _wingActive; } }
	private float _wingActiveCD;
	public float WingActiveCD { get { return _wingActiveCD; } }
	private bool _wingUsable;
	public bool WingUsable { get { return _wingUsable; } }
	private float _wingUnusableCD;
	public float WingUnusableCD { get { return _wingUnusableCD; } }	
	
	/// <summary>
	/// The coin boost is offered only for a window. _bstUsable starts true with bstUsableStartCD
	/// seconds when the run has boosts in stock, and turns false when _bstUsableCD reaches zero or
	/// the boost is used.
	/// </summary>
	private bool _bstUsable;
	public bool BstUsable { get { return _bstUsable; } }
	private float _bstUsableCD;
	public float BstUsableCD { get { return _bstUsableCD; } }

	/// <summary>
	/// Makes the wing usable straight away with no cooldown, which is the state prepareRun sets
	/// when wings are in stock.
	/// </summary>
	private void ev_wingBought(){
		_wingUsable = true;
		_wingUnusableCD = 0f;
		_wingActive = false;
	}

	/// <summary>
	/// Order matters here: initStats writes into both _statBases and _statMods, so every stat needs
	/// a base key and a modifier array before it runs.
	/// </summary>
	void Awake () {
		_instance = this;
		
		// The events are static, so each subscription here has a matching removal in OnDestroy;
		// without it a destroyed controller would keep receiving them.
		CoinController.CoinEvent += coinEvent;
		GameController.OnPrepareRun += prepareRun;
		GameController.OnEndRun += endRun;
		PowerupsController.PowerupEvent += powerupEvent;
		StageEventModifierMono.OnActivate += stageModEvent;
		MenuController.OnUseConsumable += onUseConsumable;
		InputController.InputEvent += inputEvent;
		GameController.OnWingBought += ev_wingBought;
		
		// Enum.GetValues yields every StageStatType, including ones initStats never assigns, such
		// as DistScore, so each of them still gets a base of 0 and a neutral modifier array.
		Array statVariablesArray = Enum.GetValues(typeof(StageStatType));

		for (int i = 0; i < statVariablesArray.Length; i++) {
			_statBases.Add((StageStatType)statVariablesArray.GetValue(i), 0f);
		}

		// Starts at the unmodified config value; checkUseWings and forceUseWings later replace it
		// with the modified active duration.
		currentWingActiveStartCD = _config.wingActiveStartCD;
		
		for (int i = 0; i < statVariablesArray.Length; i++) {
			StageStatType type = (StageStatType)statVariablesArray.GetValue(i);
			float[] mods = new float[6];
			mods[0] = 0;	// additive increase
			mods[1] = 0;	// percentage increase
			mods[2] = 1;	// multiplicative
			mods[3] = 0;	// additive increase
			mods[4] = 0;	// percentage increase
			mods[5] = 1;	// multiplicative
			_statMods.Add(type, mods);
		}
		
		initStats();

		loadStageModInfos();
	}

	void OnDestroy () {
		CoinController.CoinEvent -= coinEvent;
		GameController.OnPrepareRun -= prepareRun;
		GameController.OnEndRun -= endRun;
		PowerupsController.PowerupEvent -= powerupEvent;
		StageEventModifierMono.OnActivate -= stageModEvent;
		MenuController.OnUseConsumable -= onUseConsumable;
		InputController.InputEvent -= inputEvent;
		GameController.OnWingBought -= ev_wingBought;
	}

	/// <summary>
	/// Resets a run: all slots go back to neutral, bases are reloaded from the config, and the
	/// running totals start again. Distance, exp and gold start from their bases, while coin score
	/// and distance score start at 0. Stats not listed here keep the base they already have.
	/// </summary>
	void initStats () {
		timeSincePlay = 0;
		foreach (KeyValuePair<StageStatType, float[]> pair in _statMods) {
			pair.Value[0] = 0;
			pair.Value[1] = 0;
			pair.Value[2] = 1;
			pair.Value[3] = 0;
			pair.Value[4] = 0;
			pair.Value[5] = 1;
		}
		
		_statBases[StageStatType.Chance_CSpawn] = _config.chanceCSpawnBase;
		_statBases[StageStatType.Chance_ObsIgnore] = _config.chanceObsIgnore;
		_statBases[StageStatType.CS_B] = _config.csBBase;
		_statBases[StageStatType.CS_R] = _config.csRBase;
		_statBases[StageStatType.CS_Y] = _config.csYBase;
		
		_statBases[StageStatType.Dist] = _config.distBase;
		_statBases[StageStatType.Dur_Inv] = _config.durInvBase;
		_statBases[StageStatType.Dur_Mgt] = _config.durMgtBase;
		
		_statBases[StageStatType.Dur_Res] = _config.durResBase;
		
		_statBases[StageStatType.Dur_Bst] = _config.durBstBase;

		

		_statBases[StageStatType.Exp] = _config.expBase;
		_statBases[StageStatType.CS_Bst] = _config.durCSBstBase;
		
		_statBases[StageStatType.MaxDist] = _config.maxDistBase;


		_statBases[StageStatType.Chance_BstDeath] = _config.boostAtDeathChance;
		_statBases[StageStatType.Dur_BstDeath] = _config.boostAtDeathDist;

		_statBases[StageStatType.Chance_C_B] = _config.addChanceC_B_base;
		_statBases[StageStatType.Chance_C_R] = _config.addChanceC_R_base;
		_statBases[StageStatType.Chance_Bst] = _config.addChanceBst_base;
		_statBases[StageStatType.Chance_Mgt] = _config.addChanceMgt_base;
		_statBases[StageStatType.Chance_AutoRes] = _config.chanceAutoRes;

		_statBases[StageStatType.CScore] = 0;
		_statBases[StageStatType.Dur_WingCDAfterRes] = 0;
		
		_statBases[StageStatType.Gold] = 0;
		_statBases[StageStatType.Gold_Y] = _config.goldYBase;
		_statBases[StageStatType.Gold_R] = _config.goldRBase;
		_statBases[StageStatType.Gold_B] = _config.goldBBase;
		
		
		_curDistBase = _statBases[StageStatType.Dist];
		_curExpBase = _statBases[StageStatType.Exp];
		_curGoldBase = _statBases[StageStatType.Gold];
		_curCSBase = 0;
		_curDSBase = 0;
		_curDSBase_Accum = 0;
		// The timer starts full, so the first copy of the distance score is taken
		// distScoreUpdateSec seconds into play.
		_curDSBase_Accum_Timer = _config.distScoreUpdateSec;
		// Clearing endingSequence lets distance add up again and lets the max-distance check fire
		// once more in the new run.
		endingSequence = false;
	}

	/// <summary>
	/// Folds one value into a slot: slots 2 and 5 (slot % 3 == 2) multiply, and the others add.
	/// Slots above 5 are ignored. Values pile up, so the result is only right if the slots were
	/// reset first, which queryStat does before raising OnModifyStat. Example: two calls with 1.5
	/// on slot 2 leave it at 2.25.
	/// </summary>
	public void UpdateMod (StageStatType type, float value, int slot) {
		if (slot > 5) {
			return;
		}
		if (slot % 3 == 2) {	// multiplicative
			_statMods[type][slot] *= value;
		} else {	// additive and multiplied sum
			_statMods[type][slot] += value;
		}
	}
	
	/// <summary>
	/// With these neutral values queryStat returns the base unchanged.
	/// </summary>
	private void resetMod (StageStatType type) {
		_statMods[type][0] = 0;	// additive increase
		_statMods[type][1] = 0;	// percentage increase
		_statMods[type][2] = 1;	// multiplicative
		_statMods[type][3] = 0;	// additive increase
		_statMods[type][4] = 0;	// percentage increase
		_statMods[type][5] = 1;	// multiplicative
	}

	public float QueryAndUpdateStat (StageStatType type) {
		switch (type) {
		// Running totals are returned directly, truncated to int except for experience, whose
		// mods endRun adds. Every other type is recalculated from its base with the mods rebuilt.
		case StageStatType.Dist:		return (int)_curDistBase;
		case StageStatType.Exp:			return _curExpBase;
		case StageStatType.CScore:		return (int)_curCSBase;
		// DistScore has no separate total: it reports the same truncated distance as Dist.
		case StageStatType.DistScore:	return (int)_curDistBase;
		case StageStatType.Gold:		return (int)_curGoldBase;
		default: 						return queryStat(type, _statBases[type], true);
		}
	}

	/// <summary>
	/// Takes the base as a parameter so a stat's modifiers can be applied to a value other than
	/// _statBases. endRun passes the run's exp this way, and the wing code passes config and
	/// cooldown values. With updateMod false, it uses whatever the slots already hold.
	/// </summary>
	public float queryStat (StageStatType type, float bas, bool updateMod) {	// calculate the current mod
		if (updateMod) {
			resetMod(type);
			if (OnModifyStat != null) {
				OnModifyStat(type);
			}		
		}
		// Example: a base of 10 with slots 2, 50, 1, 0, 0, 2 gives ((10 + 2) * 1.5 * 1 + 0) * 1 *
		// 2 = 36. Percentage slots take whole percents, so 50 means +50%.
		return 
			( (bas + _statMods[type][0]) * (1 + _statMods[type][1]/100f) * _statMods[type][2] + _statMods[type][3] )
			* (1 + _statMods[type][4]/100f) * _statMods[type][5];
	}
	
	/// <summary>
	/// Returns the live array rather than a copy, so writes by the caller change the stat's slots.
	/// </summary>
	public float[] QueryMod (StageStatType type) {
		return _statMods[type];
	}

	/// <summary>
	/// Listeners are told first, then stats are reset, and only after initStats are the activated
	/// items' modifiers constructed.
	/// </summary>
	private void prepareRun () {
		if (OnPrepareNewStage != null) {
			OnPrepareNewStage();
		}

		initStats();
		
		List<string> items = GameController.GetInstance().getActivatedItems();
		for (int i = 0; i < items.Count; i++) {
			// Items with no entry in _stageMods are skipped. One item can carry several modifiers,
			// and all of them are constructed in list order.
			if (_stageMods.ContainsKey(items[i])) {
				for (int j = 0; j < _stageMods[items[i]].Count; j++) {
					// The same modifier objects are reused every run, so the ID is set again and
					// Construct is called again on each preparation.
					_stageMods[items[i]][j].ID = items[i];
					_stageMods[items[i]][j].Construct();
				}
			}
		}
		// With wings in stock, the wing is usable at once. With none, the flags stay off, and the
		// countdown in Update never runs because it also checks the stock.
		if (GameController.GetInstance().util_wing_ingame > 0) {
			_wingUsable = true;
			_wingUnusableCD = 0f;
			_wingActive = false;
		} else {
			_wingUsable = false;
			_wingUnusableCD = 0f;
			_wingActive = false;
		}
		// The coin-boost window opens only when boosts are in stock, and only then is the GUI told
		// that it is usable.
		_bstUsable = false;
		if (GameController.GetInstance().util_bst_ingame > 0) {
			_bstUsable = true;
			_bstUsableCD = _config.bstUsableStartCD;
			if (OnConsumableUsable != null) {
				OnConsumableUsable("cbst", true);
			}
		}

		// Clears the boost-at-death cap so Update goes back to the MaxDist stat.
		isBoostingAtDeath = false;
	}

	private void endRun () {
		// The run's exp takes its mods while the modifiers last: they go with the stage reset.
		_curExpBase = queryStat(StageStatType.Exp, _curExpBase, true);
		if (OnResetStage != null) {
			OnResetStage();
		}
	}
	
	/// <summary>
	/// endingSequence stops distance from growing once the cap is hit and keeps endSequence from
	/// being called again. isBoostingAtDeath switches the cap to boostAtDeathDist, which
	/// activateBoostAtDeath sets.
	/// </summary>
	private bool endingSequence;
	private bool isBoostingAtDeath;
	private float boostAtDeathDist;
	
	/// <summary>
	/// Records distance for the session every playing frame before any of the run's counters are
	/// advanced.
	/// </summary>
	void Update () {
		if (GameController.GetCurrentGameState() == GameController.gameState.playing) {
			GameSessionDataController.GetInstance().setData(
				GameSessionDataType.Distance,
				(int)QueryAndUpdateStat(StageStatType.Dist)
			);
			
			timeSincePlay += Time.deltaTime;

			// Distance only grows on frames where cellProgress changed, while the player is alive
			// and on a gameplay cell, and before the ending sequence has started.
			if (
				endingSequence == false && 
				GameController.GetInstance().getCurrentPlayer().cellProgress != GameController.GetInstance().getCurrentPlayer().cellProgressLastFrame &&
				GameController.GetInstance().getCurrentPlayer().currentAction != PlayerController.playerAction.dying &&
				GameController.GetInstance().getCurrentPlayer().currentAction != PlayerController.playerAction.dead &&
				RoadCell.IsGameplayCell(RoadController.GetInstance().getCurrentCell().type)
			) {
				// Cells numbered below 0 give no distance or exp. Exp grows by 0.1 per unit, so 25
				// units in one frame add 2.5 exp.
				if (RoadController.GetInstance().getCurrentCell().num >= 0) {
					_curDistBase += GameController.GetInstance().getCurrentPlayer().distanceTravelledThisFrame;
					_curExpBase += GameController.GetInstance().getCurrentPlayer().distanceTravelledThisFrame * 0.1f;
				}

				if (_config.hasMaxDist) {
					// The cap is truncated to int, and MaxDist is recalculated with its modifiers
					// every frame. Example: with a cap of 1000 and 998 travelled, a 5-unit frame
					// makes 1003, which is clamped to 1000 and starts the ending sequence.
					int maxDist = isBoostingAtDeath ? (int)boostAtDeathDist : (int)QueryAndUpdateStat(StageStatType.MaxDist);
					if (_curDistBase >= maxDist) {
						_curDistBase = maxDist;
						endingSequence = true;
						RoadController.GetInstance().endSequence();
					}
				}
			}

			// distance score query and update
			_curDSBase = QueryAndUpdateStat(StageStatType.DistScore);
			// The distance score itself updates every frame; only the copy waits for the timer.
			// Any time left below zero is dropped when the timer is refilled.
			_curDSBase_Accum_Timer -= Time.deltaTime;
			if (_curDSBase_Accum_Timer <= 0) {
				_curDSBase_Accum = _curDSBase;
				_curDSBase_Accum_Timer = _config.distScoreUpdateSec;
			}

			// wing effect countdown
			if (
				_wingActive &&
				GameController.GetInstance().getCurrentPlayer().currentAction != PlayerController.playerAction.dead &&
				GameController.GetInstance().getCurrentPlayer().currentAction != PlayerController.playerAction.dying
			) {
				// Active time only ticks while the player is alive. When it runs out, the cooldown
				// is recalculated from its current value through Dur_WingCDAfterRes and raised to
				// at least 3 seconds. Example: a cooldown of 10 with -80 in slot 1 gives 2, which
				// becomes 3.
				_wingActiveCD -= Time.deltaTime;
				if (_wingActiveCD <= 0) {
					_wingActiveCD = 0;
					_wingActive = false;
					_wingUnusableCD = queryStat(StageStatType.Dur_WingCDAfterRes, _wingUnusableCD, true);
					if (_wingUnusableCD < 3) {
						_wingUnusableCD = 3;
					}
					if (OnConsumableActive != null) {
						OnConsumableActive("wing", false);
					}
				}
			}
			
			// wing usable cd counting down and refresh
			if (
				GameController.GetInstance().util_wing_ingame > 0 &&
				!_wingUsable && 
				GameController.GetInstance().getCurrentPlayer().currentAction != PlayerController.playerAction.dead && 
				GameController.GetInstance().getCurrentPlayer().currentAction != PlayerController.playerAction.dying &&
				!_wingActive
			) {
				// While the player is invincible, the cooldown is held only if it still equals
				// wingUnusableStartCD exactly. Once it has begun to tick, or the
				// Dur_WingCDAfterRes modifiers changed it, it keeps counting through
				// invincibility.
				if (!GameController.GetInstance().getCurrentPlayer().isInvincible || _wingUnusableCD != _config.wingUnusableStartCD) {
					_wingUnusableCD -= Time.deltaTime;
					if (_wingUnusableCD <= 0) {
						_wingUnusableCD = 0;
						_wingUsable = true;
						if (OnConsumableUsable != null) {
							OnConsumableUsable("wing", true);
						}
					}
				}
			}
			
			// boost cd counting down
			if (
				GameController.GetInstance().util_bst_ingame > 0 && 
				_bstUsable && 
				GameController.GetInstance().getCurrentPlayer().currentAction != PlayerController.playerAction.dead && 
				GameController.GetInstance().getCurrentPlayer().currentAction != PlayerController.playerAction.dying
			) {
				// This timer closes the coin-boost window. It runs while the boost is still
				// usable, and at zero it marks the boost unusable and tells the GUI.
				_bstUsableCD -= Time.deltaTime;
				if (_bstUsableCD <= 0) {
					_bstUsableCD = 0;
					_bstUsable = false;
					if (OnConsumableUsable != null) {
						OnConsumableUsable("cbst", false);
					}
				}
			}
		}
	}

	// -------------------------------------------------------------------
	// Stage modifier factory
	// -------------------------------------------------------------------
	public static StageModifier StageModifierFactory (string name, params string[] prms) {
		// Builds a modifier from a type name and string parameters. The three stat branches return
		// null on a wrong count or an entry that will not parse, and an unknown name also gives
		// null.
		if (name == PureStatStageModifier.name) {
			// Entries are (stat, slot, value) triples with an optional activate chance at the end,
			// so there must be at least 3 and the count must leave 0 or 1 when divided by 3.
			// Example: Exp, 1, 50 gives one modifier, and Exp, 1, 50, 0.5 adds a 0.5 chance.
			if (prms.Length < 3 || (prms.Length % 3 != 1 && prms.Length % 3 != 0)) {
				paramCountError(name, 3, prms.Length);
				return null;
			}
			
			PureStatStageModifier mod = new PureStatStageModifier();
			
			// Each pass reads three entries because the body advances i twice itself. The bound
			// leaves out the trailing chance when there is one, and stat names are matched
			// ignoring case.
			for (int i = 0; i < (prms.Length % 3 == 1 ? prms.Length - 1 : prms.Length); i++) {
				StageStatType statType;
				int slot = 0;
				float value = 0;
				
				try {
					statType = (StageStatType)Enum.Parse(typeof(StageStatType), prms[i], true);
				} catch (Exception) {
					paramParseError(name, i);
					return null;
				}
				
				i++;
				try {
					slot = Int32.Parse(prms[i]);
				} catch (Exception) {
					paramParseError(name, i);
					return null;
				}
				
				i++;
				try {
					value = float.Parse(prms[i]);
				} catch (Exception) {
					paramParseError(name, i, prms[i]);
					return null;
				}
				
				mod.AddModifier(statType, slot, value, 1);
			}
			
			if (prms.Length % 3 == 1) {
				float activateChance = 1;
				try {
					activateChance = float.Parse(prms[prms.Length-1]);
				} catch (Exception) {
					paramParseError(name, prms.Length-1);
					return null;
				}
				mod.SetActivateChance(activateChance);
			}
			
			return mod;
		} else if (name == OccasionStatStageModifier.name) {
			// Triples are followed by refresh values: two (reduction, change) when the count
			// leaves 2 when divided by 3, or three (reduction, change, gap) when it leaves 0.
			// Example: 5 entries are one triple plus two values, with the gap copied from the
			// reduction; 6 entries are one triple plus three values.
			if (prms.Length < 5 || (prms.Length % 3 != 0 && prms.Length % 3 != 2)) {
				paramCountError(name, 5, prms.Length);
				return null;
			}
			
			OccasionStatStageModifier mod = new OccasionStatStageModifier();
			
			// The bound stops before the refresh values: at length - 2 for the two-value form and
			// at length - 3 for the three-value form.
			for (int i = 0; i < (prms.Length % 3 != 0 ? prms.Length - 2 : prms.Length - 3); i++) {
				StageStatType statType;
				int slot = 0;
				float value = 0;
				
				try {
					statType = (StageStatType)Enum.Parse(typeof(StageStatType), prms[i], true);
				} catch (Exception) {
					paramParseError(name, i);
					return null;
				}
				
				i++;
				try {
					slot = Int32.Parse(prms[i]);
				} catch (Exception) {
					paramParseError(name, i);
					return null;
				}
				
				i++;
				try {
					value = float.Parse(prms[i]);
				} catch (Exception) {
					paramParseError(name, i);
					return null;
				}
				
				mod.AddModifier(statType, slot, value);
			}
			
			float refreshReduction = 0;
			float refreshChange = 1;
			float refreshGap = 0;
			try {
				refreshReduction = float.Parse(prms[prms.Length % 3 == 0 ? prms.Length-3 : prms.Length-2]);
			} catch (Exception) {
				paramParseError(name, prms.Length-2);
				return null;
			}
			try {
				refreshChange = float.Parse(prms[prms.Length % 3 == 0 ? prms.Length-2 : prms.Length-1]);
			} catch (Exception) {
				paramParseError(name, prms.Length-1);
				return null;
			}
			if (prms.Length % 3 == 0) {
				try {
					refreshGap = float.Parse(prms[prms.Length-1]);
				} catch (Exception) {
					paramParseError(name, prms.Length-1);
					return null;
				}
			} else {
				refreshGap = refreshReduction;
			}
			mod.SetRefreshValues(refreshReduction, refreshChange, refreshGap);

			return mod;
		} else if (name == VariableStatStageModifier.name) {
			// Triples are followed by a required activate chance, so valid counts are 4, 7, 10 and
			// so on.
			if (prms.Length < 4 || prms.Length % 3 != 1) {
				paramCountError(name, 4, prms.Length);
				return null;
			}
			
			VariableStatStageModifier mod = new VariableStatStageModifier();
			
			for (int i = 0; i < prms.Length-1; i++) {
				StageStatType statType;
				int slot = 0;
				float value = 0;
				
				try {
					statType = (StageStatType)Enum.Parse(typeof(StageStatType), prms[i], true);
				} catch (Exception) {
					paramParseError(name, i);
					return null;
				}
				
				i++;
				try {
					slot = Int32.Parse(prms[i]);
				} catch (Exception) {
					paramParseError(name, i);
					return null;
				}
				
				i++;
				try {
					value = float.Parse(prms[i]);
				} catch (Exception) {
					paramParseError(name, i);
					return null;
				}
				
				mod.AddModifier(statType, slot, value);
			}
			
			float activateChance = 1;
			try {
				activateChance = float.Parse(prms[prms.Length-1]);
			} catch (Exception) {
				paramParseError(name, prms.Length-1);
				return null;
			}
			mod.SetActivateChance(activateChance);

			return mod;
		} else if (name == StageEventModifier.name) {
			// prms[0] is passed to init, prms[1] names the condition, and the remaining entries
			// become the condition's parameters.
			StageEventModifier mod = new StageEventModifier();
			StageEventCondition cond = StageConditionFactory(prms[1], prms.Skip(2).Take(prms.Length - 2).ToArray());
			mod.init(prms[0], cond);
			
			return mod;
		}
		
		return null;
	}
	
	// -------------------------------------------------------------------
	// Stage event condition factory
	// -------------------------------------------------------------------
	public static StageEventCondition StageConditionFactory (string name, params string[] prms) {
		// Builds an event condition by name: BeginChanceCondition takes one chance, and the two
		// recurring conditions take an interval and a chance. A wrong count, a bad number or an
		// unknown name gives null.
		if (name == BeginChanceCondition.name) {
			if (prms.Length != 1) {
				paramCountError(name, 1, prms.Length);
				return null;
			}

			float chance = 0;

			try {
				chance = float.Parse(prms[0]);
			} catch (Exception) {
				paramParseError(name, 0);
				return null;
			}
			
			return new BeginChanceCondition(chance);
		} else if (name == DistChanceRecurringCondition.name) {
			if (prms.Length != 2) {
				paramCountError(name, 2, prms.Length);
				return null;
			}

			float accuInterval = 0;
			float chance = 0;
			
			try {
				accuInterval = float.Parse(prms[0]);
			} catch (Exception) {
				paramParseError(name, 0);
				return null;
			}
			try {
				chance = float.Parse(prms[1]);
			} catch (Exception) {
				paramParseError(name, 1);
				return null;
			}
			
			return new DistChanceRecurringCondition(accuInterval, chance);
		} else if (name == TimeChanceRecurringCondition.name) {
			if (prms.Length != 2) {
				paramCountError(name, 2, prms.Length);
				return null;
			}

			float accuInterval = 0;
			float chance = 0;
			
			try {
				accuInterval = float.Parse(prms[0]);
			} catch (Exception) {
				paramParseError(name, 0);
				return null;
			}
			try {
				chance = float.Parse(prms[1]);
			} catch (Exception) {
				paramParseError(name, 1);
				return null;
			}
			
			return new TimeChanceRecurringCondition(accuInterval, chance);
		}
		
		return null;
	}
	
	private static void paramParseError (string name, int index) {
	}
	private static void paramParseError (string name, int index, string val) {
	}
	private static void paramCountError (string name, int expectedCount, int count) {
	}
	
	
	// -------------------------------------------------------------------
	// Load mod info from XML
	// -------------------------------------------------------------------
	[ContextMenu("Load Stage Mod Infos")]
	void loadStageModInfos () {
		// Reads the XML from a Resources text asset named by _config.infoFile, then regroups it by
		// item ID, replacing whatever modifiers the map held before.
		_stageModInfos = ESXMLSerializer.Deserialize2<List<StageModifierInfo>>(((TextAsset)Resources.Load(_config.infoFile, typeof(TextAsset))).text);

		_stageMods.Clear();
		for (int i = 0; i < _stageModInfos.Count; i++) {
			// IDs may repeat: each later entry with the same ID adds another modifier to that
			// item's list, in file order.
			if (!_stageMods.ContainsKey(_stageModInfos[i].ID)) {
				_stageMods.Add(_stageModInfos[i].ID, new List<StageModifier>());
			}
			_stageMods[_stageModInfos[i].ID].Add(StageModifierFactory(_stageModInfos[i].name, _stageModInfos[i].prms));
		}
	}
	
	[ContextMenu("Save Stage Mod Infos")]
	void saveStageModInfos () {
		// Rebuilds the modifier list and writes it to _config.infoFile. Each ID ends in a
		// two-digit level, so i = 7 gives p_03_07. Slot 0 entries add to the stat, and slot 1
		// entries are percentages; for example, cs_exp (Exp, 1, 50) turns 200 exp into 300 when no
		// other modifiers apply.
		_stageModInfos.Clear();
		for (int i = 1; i <= 10; i++) {
			// speed up while boosting
			_stageModInfos.Add(new StageModifierInfo(
				"p_03_" + i.ToString("00"),
				PureStatStageModifier.name,
				StageStatType.CS_Bst.ToString(), "0", Values.CharSkillVal(3, i).ToString()
			));
			// wing lasts longer
			_stageModInfos.Add(new StageModifierInfo(
				"p_04_" + i.ToString("00"),
				PureStatStageModifier.name,
				StageStatType.Dur_Mgt.ToString(), "1", Values.CharSkillVal(4, i).ToString()
			));
			// boost lasts longer
			_stageModInfos.Add(new StageModifierInfo(
				"p_05_" + i.ToString("00"),
				PureStatStageModifier.name,
				StageStatType.Dur_Bst.ToString(), "1", Values.CharSkillVal(5, i).ToString()
			));
			// boost hit magnet
			_stageModInfos.Add(new StageModifierInfo(
				"p_06_" + i.ToString("00"),
				PureStatStageModifier.name,
				StageStatType.Dur_Mgt.ToString(), "1", Values.CharSkillVal(6, i).ToString(),
				StageStatType.Dur_Bst.ToString(), "1", Values.CharSkillVal(6, i).ToString()
			));
		}
		// Equipment values for chance stats are divided by 100 before saving, so a value of 5 is
		// saved as 0.05 and added in slot 0.
		for (int i = 1; i <= 10; i++) {
			// exp bonus
			_stageModInfos.Add(new StageModifierInfo(
				"e_01_" + i.ToString("00"),
				PureStatStageModifier.name,
				StageStatType.Exp.ToString(), "1", Values.EquSkillVal(1, i).ToString()
			));
			// cs boost
			_stageModInfos.Add(new StageModifierInfo(
				"e_03_" + i.ToString("00"),
				PureStatStageModifier.name,
				StageStatType.CS_Bst.ToString(), "0", Values.EquSkillVal(3, i).ToString()
			));
			// attract magnet
			_stageModInfos.Add(new StageModifierInfo(
				"e_04_" + i.ToString("00"),
				PureStatStageModifier.name,
				StageStatType.Chance_Mgt.ToString(), "0", (Values.EquSkillVal(4, i) / 100f).ToString()
			));
			// attract red coin
			_stageModInfos.Add(new StageModifierInfo(
				"e_05_" + i.ToString("00"),
				PureStatStageModifier.name,
				StageStatType.Chance_C_R.ToString(), "0", (Values.EquSkillVal(5, i) / 100f).ToString()
			));
			// attract boost
			_stageModInfos.Add(new StageModifierInfo(
				"e_06_" + i.ToString("00"),
				PureStatStageModifier.name,
				StageStatType.Chance_Bst.ToString(), "0", (Values.EquSkillVal(6, i) / 100f).ToString()
			));
			// attract pu
			_stageModInfos.Add(new StageModifierInfo(
				"e_07_" + i.ToString("00"),
				PureStatStageModifier.name,
				StageStatType.Chance_Bst.ToString(), "0", (Values.EquSkillVal(7, i) / 100f).ToString(),
				StageStatType.Chance_Mgt.ToString(), "0", (Values.EquSkillVal(7, i) / 100f).ToString()
			));
			// attract blue coin
			_stageModInfos.Add(new StageModifierInfo(
				"e_08_" + i.ToString("00"),
				PureStatStageModifier.name,
				StageStatType.Chance_C_B.ToString(), "0", (Values.EquSkillVal(8, i) / 100f).ToString()
			));
			// auto res
			_stageModInfos.Add(new StageModifierInfo(
				"e_09_" + i.ToString("00"),
				PureStatStageModifier.name,
				StageStatType.Chance_AutoRes.ToString(), "0", (Values.EquSkillVal(9, i) / 100f).ToString()
			));
			// cooldown reduction
			_stageModInfos.Add(new StageModifierInfo(
				"e_10_" + i.ToString("00"),
				PureStatStageModifier.name,
				StageStatType.Dur_Res.ToString(), "0", Values.EquSkillVal(10, i).ToString()
			));
		}
		
		// Fixed entries for item IDs that have no level suffix.
		_stageModInfos.Add(new StageModifierInfo(
			"cs_bst",
			PureStatStageModifier.name,
			StageStatType.CS_Bst.ToString(), "0", "500"
		));
		_stageModInfos.Add(new StageModifierInfo(
			"cs_exp",
			PureStatStageModifier.name,
			StageStatType.Exp.ToString(), "1", "50"
		));
		_stageModInfos.Add(new StageModifierInfo(
			"cs_color",
			PureStatStageModifier.name,
			StageStatType.Chance_C_R.ToString(), "0", "0.1",
			StageStatType.Chance_C_B.ToString(), "0", "0.1"
		));
		_stageModInfos.Add(new StageModifierInfo(
			"cs_pu",
			PureStatStageModifier.name,
			StageStatType.Chance_Bst.ToString(), "0", "0.05",
			StageStatType.Chance_Mgt.ToString(), "0", "0.05"
		));
		
		ESXMLSerializer.Serialize(_config.infoFile, _stageModInfos);
	}

	/// <summary>
	/// Each coin adds the score and gold stats for its colour, both recalculated with modifiers on
	/// every pickup, plus 1 exp. A coin value outside the three colours adds no score or gold but
	/// still gives the exp and counts as gold picked.
	/// </summary>
	private void coinEvent (CoinController.CoinValue typ, Vector3 pos) {
		float csBase = 0;
		float goldBase = 0;
		switch (typ) {
		case CoinController.CoinValue.Yellow:
			csBase = QueryAndUpdateStat(StageStatType.CS_Y);
			goldBase = QueryAndUpdateStat(StageStatType.Gold_Y);
			break;
		case CoinController.CoinValue.Red:
			csBase = QueryAndUpdateStat(StageStatType.CS_R);
			goldBase = QueryAndUpdateStat(StageStatType.Gold_R);
			break;
		case CoinController.CoinValue.Blue:
			csBase = QueryAndUpdateStat(StageStatType.CS_B);
			goldBase = QueryAndUpdateStat(StageStatType.Gold_B);
			break;
		}
		_curCSBase += csBase;
		_curGoldBase += goldBase;
		_curExpBase += 1;
		
		GameSessionDataController.GetInstance().incrementData(GameSessionDataType.GoldPicked);
	}

	private bool _isUsingCSBst;
	public bool IsUsingCSBst {
		get { return _isUsingCSBst; }
	}
	
	public float currentWingActiveStartCD;
	
	/// <summary>
	/// pickPowerup runs first for every type, and durations are the modified stats truncated to
	/// int. For Boost, a true result from startBoost clears the coin-boost flag, and only a false
	/// result counts FlyingBoosterPicked.
	/// </summary>
	void powerupEvent (PowerupsController.PowerupType powerupType, Vector3 worldPos) {
		GameController.GetInstance().getCurrentPlayer().pickPowerup(powerupType);
		switch (powerupType) {
		case PowerupsController.PowerupType.Boost:
			if (GameController.GetInstance().getCurrentPlayer().startBoost((int)QueryAndUpdateStat(StageStatType.Dur_Bst), true)) {
				_isUsingCSBst = false;
			} else {
				GameSessionDataController.GetInstance().incrementData(GameSessionDataType.FlyingBoosterPicked);
			}
			break;
		case PowerupsController.PowerupType.Invisible:
			GameController.GetInstance().getCurrentPlayer().makeInvisible((int)QueryAndUpdateStat(StageStatType.Dur_Inv), true);
			break;
		case PowerupsController.PowerupType.Magnet:
			GameController.GetInstance().getCurrentPlayer().startMagnet((int)QueryAndUpdateStat(StageStatType.Dur_Mgt), true);
			GameSessionDataController.GetInstance().incrementData(GameSessionDataType.MagnetPicked);
			break;
		}
	}

	/// <summary>
	/// Dispatches on the event string. For use_rand, Random.Range with int bounds excludes the
	/// maximum, so it picks 0, 1 or 2 for boost, invisibility or magnet.
	/// </summary>
	private void stageModEvent (StageModifierMono stageMod, string evtName) {
		if (evtName == "use_mgt") {
			GameController.GetInstance().getCurrentPlayer().startMagnet((int)QueryAndUpdateStat(StageStatType.Dur_Mgt), true);
		} else if (evtName == "use_rand") {
			int i = UnityEngine.Random.Range(0, 3);
			switch (i) {
			case 0:
				GameController.GetInstance().getCurrentPlayer().pickPowerup(PowerupsController.PowerupType.Boost);
				GameController.GetInstance().getCurrentPlayer().startBoost((int)QueryAndUpdateStat(StageStatType.Dur_Bst), true);
				break;
			case 1:
				GameController.GetInstance().getCurrentPlayer().pickPowerup(PowerupsController.PowerupType.Invisible);
				GameController.GetInstance().getCurrentPlayer().makeInvisible((int)QueryAndUpdateStat(StageStatType.Dur_Inv), true);
				break;
			case 2:
				GameController.GetInstance().getCurrentPlayer().pickPowerup(PowerupsController.PowerupType.Magnet);
				GameController.GetInstance().getCurrentPlayer().startMagnet((int)QueryAndUpdateStat(StageStatType.Dur_Mgt), true);
				break;
			}
		} else if (evtName.StartsWith("use_boost_")) {
			// The duration is whatever follows the 10-character prefix use_boost_, so use_boost_8
			// starts an 8-unit boost without the Dur_Bst modifiers. A tail that is not a number
			// makes Int32.Parse throw.
			int duration = Int32.Parse(evtName.Substring(10));
			GameController.GetInstance().getCurrentPlayer().pickPowerup(PowerupsController.PowerupType.Boost);
			GameController.GetInstance().getCurrentPlayer().startBoost (duration, true);
		} else if (evtName.StartsWith("use_cboost")) {
			// Clears the boost stock and calls useBst directly, skipping checkUseBst's game-state
			// and stock checks.
			GameController.GetInstance().util_bst_ingame = 0;
			useBst();
		} else if (evtName == "get_res") {
			// Starts the wing without the stock, state and cooldown checks of checkUseWings.
			forceUseWings();
		} else if (evtName == "spawn_mgt") {
			PowerupsController.GetInstance().attachPowerupToNewestCell(PowerupsController.PowerupType.Magnet);
			PowerupsController.GetInstance().attachPowerupToNewestCell(PowerupsController.PowerupType.Magnet);
			PowerupsController.GetInstance().attachPowerupToNewestCell(PowerupsController.PowerupType.Magnet);
		} else if (evtName == "spawn_rand") {
			// The cast maps 0 to 2 onto PowerupType, so only members with those underlying values
			// can be spawned.
			PowerupsController.GetInstance().attachPowerupToNewestCell((PowerupsController.PowerupType)(UnityEngine.Random.Range(0, 3)));
		}
	}

	/// <summary>
	/// Only a double tap, during play and with a controllable player, tries the wing; ActivateWing
	/// is counted only when checkUseWings succeeds.
	/// </summary>
	private void inputEvent (InputController.inputAction action) {
		if (GameController.GetCurrentGameState() != GameController.gameState.playing) {
			return;
		}
		
		if (!GameController.GetInstance().getCurrentPlayer().isControllable()) {
			return;
		}

		if (action == InputController.inputAction.doubleTap) {
			if (checkUseWings()) {
				GameSessionDataController.GetInstance().incrementData(GameSessionDataType.ActivateWing);
			}
		}
	}

	/// <summary>
	/// Routes a menu request by name to the same checked paths used for in-game input; any other
	/// name is ignored.
	/// </summary>
	private void onUseConsumable (string c) {
		if (c == "wing") {	// wing consumable for pop run
			checkUseWings();
		} else if (c == "cbst") {	// coin boost/consumable for pop run
			checkUseBst();
		}
	}
	
	/// <summary>
	/// Makes the same state change and raises the same events as the success path of checkUseWings.
	/// The active time is the Dur_Res stat applied to wingActiveStartCD, and
	/// currentWingActiveStartCD keeps that full length while _wingActiveCD counts down.
	/// </summary>
	public void forceUseWings () {
		_wingActive = true;
		_wingActiveCD = queryStat(StageStatType.Dur_Res, _config.wingActiveStartCD, true);
		currentWingActiveStartCD = _wingActiveCD;
		_wingUsable = false;
		_wingUnusableCD = _config.wingUnusableStartCD;
		if (OnConsumableUsable != null) {
			OnConsumableUsable("wing", false);
		}
		if (OnConsumableActive != null) {
			OnConsumableActive("wing", true);
		}
		if (OnConsumableUsed != null) {
			OnConsumableUsed("wing");
		}
	}

	/// <summary>
	/// Refuses outside play, with no wings in stock, while the player is dying or dead, or during
	/// the cooldown; otherwise it starts the wing and returns true.
	/// </summary>
	public bool checkUseWings () {
		if (GameController.GetCurrentGameState() != GameController.gameState.playing) {
			return false;
		}
		
		if (GameController.GetInstance().util_wing_ingame == 0) {
			return false;
		}
		
		if (
			GameController.GetInstance().getCurrentPlayer().currentAction == PlayerController.playerAction.dying ||
			GameController.GetInstance().getCurrentPlayer().currentAction == PlayerController.playerAction.dead
		) {
			return false;
		}
		
		if (!_wingUsable) {
			return false;
		}
		
		_wingActive = true;
		_wingActiveCD = queryStat(StageStatType.Dur_Res, _config.wingActiveStartCD, true);
		currentWingActiveStartCD = _wingActiveCD;
		_wingUsable = false;
		_wingUnusableCD = _config.wingUnusableStartCD;
		if (OnConsumableUsable != null) {
			OnConsumableUsable("wing", false);
		}
		if (OnConsumableActive != null) {
			OnConsumableActive("wing", true);
		}
		if (OnConsumableUsed != null) {
			OnConsumableUsed("wing");
		}

		return true;
	}

	/// <summary>
	/// Ends an active wing at once and recalculates the cooldown from its current value through
	/// Dur_WingCDAfterRes. Unlike the expiry in Update, it sets no 3-second minimum and leaves
	/// _wingUsable unchanged.
	/// </summary>
	public void activateWings () {
		_wingActive = false;
		_wingActiveCD = 0;
		_wingUnusableCD = queryStat(StageStatType.Dur_WingCDAfterRes, _wingUnusableCD, true);
		if (OnConsumableActive != null) {
			OnConsumableActive("wing", false);
		}
	}

	public void checkUseBst () {
		if (GameController.GetCurrentGameState() != GameController.gameState.playing) {
			return;
		}
		
		if (GameController.GetInstance().util_bst_ingame == 0) {
			return;
		}

		useBst();
	}

	/// <summary>
	/// Records StartDash with the modified CS_Bst value, then turns that distance into a boost
	/// duration by dividing it by boosting speed times road distance per cell; for example, 500
	/// over 10 * 5 gives 10. Each QueryAndUpdateStat call recalculates CS_Bst and raises
	/// OnModifyStat again.
	/// </summary>
	private void useBst () {
		GameSessionDataController.GetInstance().incrementData(GameSessionDataType.StartDash, (int)QueryAndUpdateStat(StageStatType.CS_Bst));

		GameController.GetInstance().getCurrentPlayer().pickPowerup (PowerupsController.PowerupType.Boost);
		GameController.GetInstance().getCurrentPlayer().startBoost ((int)QueryAndUpdateStat(StageStatType.CS_Bst) / (GlobalSettings.GetInstance().playerBoostingSpeed * GlobalSettings.GetInstance().roadDistancePerCell), true);
		// Marks the running boost as the coin boost; powerupEvent clears the flag when a picked-up
		// boost starts successfully.
		_isUsingCSBst = true;
		
		_bstUsableCD = 0;
		_bstUsable = false;
		if (OnConsumableUsable != null) {
			OnConsumableUsable("cbst", false);
		}
		if (OnConsumableUsed != null) {
			OnConsumableUsed("cbst");
		}
	}
	
	/// <summary>
	/// Sets the distance cap to the current distance plus the Dur_BstDeath stat, and Update uses it
	/// instead of MaxDist when the config has a max distance. Example: at 640 with a stat of 100,
	/// the run ends at 740. prepareRun clears it.
	/// </summary>
	public void activateBoostAtDeath () {
		boostAtDeathDist = _curDistBase + QueryAndUpdateStat(StageStatType.Dur_BstDeath);
		isBoostingAtDeath = true;
	}

}
