using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Owns the game state and the run. A run starts from MenuController.OnStageStart (or OnTutorial,
/// or OnStageRestart): prepareRun builds the road, the runner and the chaser, raises OnPrepareRun
/// and turns the state to playing. It ends when the runner dies for good, reaches the tunnel
/// interior that ends the road, or the player quits: the state turns to pause (the world stops),
/// OnEndRun and OnPrepareShowStageResult are raised, the rewards are paid and the Result view is
/// shown. OnRunReturnTitle clears the road, pays level-ups and turns the state to title, then menu.
/// </summary>
public class GameController : MonoBehaviour
{
	/// <summary>
	/// title: the title screen; menu: the menus after a run; playing and pause: during a run (the
	/// result is shown in pause, so the view stays Playing until the return to the title).
	/// </summary>
	public enum gameState
	{
		title,
		menu,
		playing,
		pause
	}

	/// <summary>
	/// The name MainViewController uses: VIEW is the state of browsing the menus.
	/// </summary>
	public class GAME_STATE
	{
		public const gameState VIEW = gameState.menu;
	}

	public static Action OnPrepareRun;
	public static Action OnEndRun;
	public static Action OnRestartRun;
	public static Action OnAutoRes;
	public static Action OnPrepareShowStageResult;
	public static Action OnWingBought;
	public static Action OnResetUtils;
	public static Action<int, int, int, int> OnLvlUp; // old level, new level, gold, gems
	public static Action<int, int> OnLvlUpReward; // gold, gems
	public static Action<string> OnItemPurchased;
	public static Action<gameState, gameState> OnGameStateChanged; // old, current

	public GameControllerConfig _config;
	public GameMode mode = GameMode.Story;

	public string chaserName = "Chaser";
	public int lvlUpGold = 500; // paid per level gained
	public int lvlUpGems = 1;

	// boosters bought in the item view for the next run, and the ones in hand during a run
	public int util_wing;
	public int util_bst;
	public int util_exp2;
	public int util_wing_ingame;
	public int util_bst_ingame;

	private static GameController _instance;
	private static gameState _currentGameState = gameState.title;

	private List<string> _activatedItems = new List<string>();
	private List<string> _runItems = new List<string>();
	private List<Values.CS_TYPE> _activatedConsumables = new List<Values.CS_TYPE>();

	private PlayerController _player;
	private int _playerCharNum;
	private ChaserController _chaser;

	private bool _running;
	private bool _switchingTheme;
	private bool _exp2ThisRun;
	private bool _resDialogOpen;
	private int _userLevelThisRun;
	private int _multiplierThisRun;

	public static GameController GetInstance()
	{
		return _instance;
	}

	public static gameState GetCurrentGameState()
	{
		return _currentGameState;
	}

	void Awake()
	{
		_instance = this;
		_currentGameState = gameState.title;

		MenuController.OnStageStart += ev_stageStart;
		MenuController.OnPause += ev_pause;
		MenuController.OnResume += ev_resume;
		MenuController.OnStageRestart += ev_stageRestart;
		MenuController.OnStageEnd += ev_stageEnd;
		MenuController.OnRunReturnTitle += ev_runReturnTitle;
		MenuController.OnPurchaseItem += ev_purchaseItem;
		MenuController.OnPurchaseGlobalAbilityUpgrade += ev_purchaseUpgrade;
		MenuController.OnStartDrawBooster += ev_startDrawBooster;
		MenuController.OnTutorial += ev_tutorial;
		MenuController.OnGuestLogin += ev_guestLogin;
		MenuController.OnUseConsumable += ev_useConsumable;
		PlayerController.PlayerEvent += ev_playerEvent;
		RoadController.OnCellAdvanced += ev_cellAdvanced;
		RoadController.OnBeginThemeLoad += ev_beginThemeLoad;
		RoadController.OnExitedTunnel += ev_exitedTunnel;
	}

	/// <summary>
	/// Once every object of the title scene is awake, the player browses the menus, as after a run.
	/// </summary>
	void Start()
	{
		setGameState(gameState.menu);
	}

	void OnDestroy()
	{
		MenuController.OnStageStart -= ev_stageStart;
		MenuController.OnPause -= ev_pause;
		MenuController.OnResume -= ev_resume;
		MenuController.OnStageRestart -= ev_stageRestart;
		MenuController.OnStageEnd -= ev_stageEnd;
		MenuController.OnRunReturnTitle -= ev_runReturnTitle;
		MenuController.OnPurchaseItem -= ev_purchaseItem;
		MenuController.OnPurchaseGlobalAbilityUpgrade -= ev_purchaseUpgrade;
		MenuController.OnStartDrawBooster -= ev_startDrawBooster;
		MenuController.OnTutorial -= ev_tutorial;
		MenuController.OnGuestLogin -= ev_guestLogin;
		MenuController.OnUseConsumable -= ev_useConsumable;
		PlayerController.PlayerEvent -= ev_playerEvent;
		RoadController.OnCellAdvanced -= ev_cellAdvanced;
		RoadController.OnBeginThemeLoad -= ev_beginThemeLoad;
		RoadController.OnExitedTunnel -= ev_exitedTunnel;
	}

	void setGameState(gameState state)
	{
		if (state == _currentGameState)
			return;
		gameState old = _currentGameState;
		_currentGameState = state;
		if (OnGameStateChanged != null)
			OnGameStateChanged(old, state);
	}

	#region getters
	public PlayerController getCurrentPlayer()
	{
		return _player;
	}

	/// <summary>
	/// The live list: characters, equipment, skills and daily effects edit it in place.
	/// </summary>
	public List<string> getActivatedItems()
	{
		return _activatedItems;
	}

	public List<Values.CS_TYPE> getActivatedConsumables()
	{
		return _activatedConsumables;
	}

	public int UserLevelThisRun { get { return _userLevelThisRun; } }

	/// <summary>
	/// The sum of the multipliers of the cleared stages.
	/// </summary>
	public int Multiplier { get { return StageInfoController.GetInstance().getMultiplier(); } }

	public int MultiplierThisRun { get { return _multiplierThisRun; } }

	/// <summary>
	/// Coin score plus distance, before any bonus.
	/// </summary>
	public int getOriginalScore()
	{
		StageController stage = StageController.GetInstance();
		return (int)(stage.QueryAndUpdateStat(StageStatType.CScore) + stage.QueryAndUpdateStat(StageStatType.DistScore));
	}

	/// <summary>
	/// The share of the score that the character's multiple gives.
	/// </summary>
	public int getPlayerScore()
	{
		return (int)scoreWith("CharScore");
	}

	/// <summary>
	/// The share of the score that the equipment's multiple gives.
	/// </summary>
	public int getEquScore()
	{
		return (int)scoreWith("EquScore");
	}

	/// <summary>
	/// Coin and distance scores times every multiple (character, equipment, stages), then the
	/// total-score bonuses.
	/// </summary>
	public int getTotalScore()
	{
		return (int)StageRewardController.Instance.QueryStat(StageRewardType.TotalScore, scoreWith());
	}

	float scoreWith(params string[] tags)
	{
		StageController stage = StageController.GetInstance();
		StageRewardController reward = StageRewardController.Instance;
		return reward.QueryStat(StageRewardType.CoinScore, stage.QueryAndUpdateStat(StageStatType.CScore), tags)
			+ reward.QueryStat(StageRewardType.DistScore, stage.QueryAndUpdateStat(StageStatType.DistScore), tags);
	}

	public int getTotalGold()
	{
		return (int)StageRewardController.Instance.QueryStat(StageRewardType.Gold, StageController.GetInstance().QueryAndUpdateStat(StageStatType.Gold));
	}

	/// <summary>
	/// The exp the result view shows (run exp and stage exp with their bonuses), doubled by an exp2
	/// booster.
	/// </summary>
	int getRunExp()
	{
		StageRewardController reward = StageRewardController.Instance;
		float exp = reward.QueryStat(StageRewardType.GameExp, StageController.GetInstance().QueryAndUpdateStat(StageStatType.Exp))
			+ reward.QueryStat(StageRewardType.StageExp, StageInfoController.GetInstance().getStageExpValue(StageInfoController.GetInstance().CurrentMission));
		exp = reward.QueryStat(StageRewardType.TotalExp, exp);
		return (int)exp * (_exp2ThisRun ? 2 : 1);
	}

	/// <summary>
	/// Exp is kept per level: leaving level lvl takes 100 * (lvl + 1).
	/// </summary>
	int expToNextLvl(int lvl)
	{
		return 100 * (lvl + 1);
	}

	public bool canLvlUp()
	{
		return AccountController.GetInstance().Data.exp >= expToNextLvl(AccountController.GetInstance().Data.lvl);
	}

	public float getCurrentLvlProgress()
	{
		return Mathf.Clamp01((float)AccountController.GetInstance().Data.exp / expToNextLvl(AccountController.GetInstance().Data.lvl));
	}

	/// <summary>
	/// Boosters: the wing by PriceController, the coin boost and exp2 at their consumable price, or
	/// free while a daily reward holds one. The abilities and the drawn boosters have no price row.
	/// </summary>
	public PriceSingle getItemPrice(string id)
	{
		switch (id)
		{
			case "wing":
				return PriceController.Wing();
			case "cbst":
				return AccountController.GetInstance().Data.fr_bt > 0 ? new PriceSingle() : PriceController.CS(Values.CS_TYPE.Boost);
			case "exp2":
				return AccountController.GetInstance().Data.fr_e2 > 0 ? new PriceSingle() : PriceController.CS(Values.CS_TYPE.Exp);
			default:
				return new PriceSingle();
		}
	}
	#endregion

	#region run
	/// <summary>
	/// A run costs a heart and the consumables that are not held free. False when the player cannot
	/// pay; the matching popup is then shown.
	/// </summary>
	bool canPayForRun(List<Values.CS_TYPE> consumables)
	{
		return buyable(consumablesPrice(consumables).Heart(1));
	}

	/// <summary>
	/// Buyable checks no hearts: a heart price is checked here first, with its popup.
	/// </summary>
	bool buyable(PriceSingle price)
	{
		if (AccountController.GetInstance().Data.hearts < price.heart)
		{
			MenuController.GetInstance().ShowNotEnoughHeartsPopup();
			return false;
		}
		return PriceController.Instance.Buyable(price, true);
	}

	PriceSingle consumablesPrice(List<Values.CS_TYPE> consumables)
	{
		int gold = 0;
		foreach (Values.CS_TYPE type in consumables)
		{
			if (AccountController.GetInstance().getAvailableCS(type) <= 0)
				gold += PriceController.CS(type).gold;
		}
		return new PriceSingle(gold, 0);
	}

	void payForRun(List<Values.CS_TYPE> consumables)
	{
		AccountController account = AccountController.GetInstance();
		PriceSingle price = consumablesPrice(consumables);
		foreach (Values.CS_TYPE type in consumables)
		{
			if (account.getAvailableCS(type) > 0)
				account.addCS(type, -1);
		}
		StartCoroutine(PriceController.Instance.Buy(price));
		account.useHeart(1);
		if (consumables.Count > 0)
			StartCoroutine(account.saveData(0));
	}

	void startRun(List<Values.CS_TYPE> consumables)
	{
		_activatedConsumables = consumables;
		foreach (Values.CS_TYPE type in consumables)
			GameSessionDataController.GetInstance().incrementData(GameSessionDataType.ConsumableUsed);
		prepareRun();
	}

	void prepareRun()
	{
		AccountController account = AccountController.GetInstance();

		// This run's boosters and consumables; an all-in-one gives every consumable.
		_runItems.Clear();
		util_wing_ingame = util_wing;
		util_bst_ingame = util_bst;
		_exp2ThisRun = util_exp2 > 0;
		foreach (Values.CS_TYPE type in Enum.GetValues(typeof(Values.CS_TYPE)))
		{
			if (type == Values.CS_TYPE.All_in_one)
				continue;
			if (!_activatedConsumables.Contains(type) && !_activatedConsumables.Contains(Values.CS_TYPE.All_in_one))
				continue;
			_runItems.Add(Values.CS_ID(type));
			if (type == Values.CS_TYPE.Wing)
				util_wing_ingame++;
			else if (type == Values.CS_TYPE.Boost)
				util_bst_ingame++;
		}
		_runItems.AddRange(DrawBoosterController.GetInstance().getCurrentBoosters());
		_activatedItems.AddRange(_runItems);
		util_wing = util_bst = util_exp2 = 0;
		if (OnResetUtils != null)
			OnResetUtils();

		_userLevelThisRun = account.Data.lvl;
		_multiplierThisRun = Multiplier;
		FacebookController.Instance.PostingScoreThisRun = false;

		RoadController road = RoadController.GetInstance();
		if (road.inited)
			road.cleanup();
		road.init(road.roadThemes[0].themeName);

		int charNum = Values.CharNum(account.Data.charID);
		if (_player != null && _playerCharNum != charNum)
			removePlayer();
		if (_player == null)
		{
			GameObject go = Instantiate(Resources.Load(_config.playerResPath + "p_" + charNum.ToString("00"))) as GameObject;
			_player = go.GetComponent<PlayerController>();
			_playerCharNum = charNum;
		}
		_player.reset();

		if (_chaser == null)
		{
			GameObject go = Instantiate(Resources.Load(_config.chaserResPath + chaserName)) as GameObject;
			_chaser = go.GetComponent<ChaserController>();
		}

		_running = true;
		_switchingTheme = false;
		if (OnPrepareRun != null)
			OnPrepareRun();
		setGameState(gameState.playing);
		_chaser.reset();
	}

	/// <summary>
	/// Stops a run without a result: the run's items leave the activated list.
	/// </summary>
	void stopRun()
	{
		if (_running)
		{
			_running = false;
			if (OnEndRun != null)
				OnEndRun();
		}
		for (int i = 0; i < _runItems.Count; i++)
			_activatedItems.Remove(_runItems[i]);
		_runItems.Clear();
	}

	/// <summary>
	/// Ends the run and shows its result: Result_clear when the stage was cleared by this run.
	/// </summary>
	void finishRun()
	{
		if (!_running)
			return;
		setGameState(gameState.pause);
		stopRun();
		if (OnPrepareShowStageResult != null)
			OnPrepareShowStageResult();

		bool cleared = false;
		if (mode != GameMode.Tutorial)
			cleared = payRewards();
		GameSessionDataController.GetInstance().flushSessionDataToPermanentSave();

		MenuController.GetInstance().PopAllViews();
		MenuController.GetInstance().AddView(cleared ? UIViewType.Result_clear : UIViewType.Result);
		if (mode != GameMode.Tutorial)
			StartCoroutine(AccountController.GetInstance().saveData(0));
	}

	/// <summary>
	/// Gold, exp and best score of the run, the stage clear with its gems, and the score for the
	/// friends' leaderboard. Levels are paid on the return to the title.
	/// </summary>
	bool payRewards()
	{
		RAD data = AccountController.GetInstance().Data;
		StageInfoController stages = StageInfoController.GetInstance();
		int total = getTotalScore();

		data.gold += getTotalGold();
		data.exp += getRunExp();
		if (total > data.bestScore)
			data.bestScore = total;

		bool cleared = false;
		if (mode != GameMode.Propellor && !stages.isCurrentMissionCleared())
		{
			stages.updateStageInfoSetRData();
			if (stages.isCurrentMissionCleared())
			{
				cleared = true;
				data.gems += stages.getGemReward(stages.CurrentMission);
			}
		}

		if (mode == GameMode.Story)
		{
			RequestsController.Instance.UpdateScore(total);
			if (FacebookController.Instance.IsLoggedIn() && total > FacebookController.Instance.UserScore)
			{
				FacebookController.Instance.PostingScoreThisRun = true;
				FacebookController.Instance.PostScore(total);
			}
		}
		return cleared;
	}

	void removePlayer()
	{
		_player.UnHook();
		Destroy(_player.gameObject);
		_player = null;
	}

	/// <summary>
	/// A death is undone by the auto-resurrect chance, then by the boost-at-death chance (a last
	/// boost, after which the road ends), then, in a story run, by buying a resurrection within
	/// deathTimeoutWithRes seconds. Otherwise the run ends.
	/// </summary>
	IEnumerator handleDeath()
	{
		PlayerController player = _player;
		StageController stage = StageController.GetInstance();
		if (UnityEngine.Random.value < stage.QueryAndUpdateStat(StageStatType.Chance_AutoRes))
		{
			player.resurrectWithWing();
			if (OnAutoRes != null)
				OnAutoRes();
			yield break;
		}
		if (UnityEngine.Random.value < stage.QueryAndUpdateStat(StageStatType.Chance_BstDeath))
		{
			player.resurrectBst();
			yield break;
		}
		if (mode == GameMode.Story)
		{
			PriceSingle price = PriceController.Res();
			_resDialogOpen = true;
			StartCoroutine(closeResDialogAfter(_config.deathTimeoutWithRes));
			yield return StartCoroutine(MenuController.GetInstance().ShowResurrectDialog(Localization.instance.Get("resurrect_confirm"),
				() => buyable(price)));
			_resDialogOpen = false;
			if (MenuController.GetInstance().confirmResponse)
			{
				yield return StartCoroutine(PriceController.Instance.Buy(price, true));
				player.resurrectWithWing();
				yield break;
			}
		}
		finishRun();
	}

	IEnumerator closeResDialogAfter(float seconds)
	{
		yield return new WaitForSeconds(seconds);
		if (_resDialogOpen)
			MenuController.GetInstance().CloseConfirmDialog(false);
	}

	/// <summary>
	/// Wings bought during a run, when none are in hand.
	/// </summary>
	IEnumerator buyWingInGame()
	{
		PriceSingle price = PriceController.Wing();
		yield return StartCoroutine(MenuController.GetInstance().ShowWingDialog(() => buyable(price)));
		if (!MenuController.GetInstance().confirmResponse)
			yield break;
		yield return StartCoroutine(PriceController.Instance.Buy(price, true));
		util_wing_ingame++;
		if (OnWingBought != null)
			OnWingBought();
		if (OnItemPurchased != null)
			OnItemPurchased("wing");
	}

	/// <summary>
	/// Pays every level the exp reaches, with its gold and gems, and shows the level popup.
	/// </summary>
	void payLevelUps()
	{
		RAD data = AccountController.GetInstance().Data;
		int lvl = data.lvl;
		while (canLvlUp())
		{
			data.exp -= expToNextLvl(data.lvl);
			data.lvl++;
		}
		int newLvl = data.lvl;
		if (newLvl == lvl)
			return;

		int gold = lvlUpGold * (newLvl - lvl);
		int gems = lvlUpGems * (newLvl - lvl);
		data.gold += gold;
		data.gems += gems;

		MenuController.GetInstance().AddView(UIViewType.Lvl_popup, false);
		if (OnLvlUp != null)
			OnLvlUp(lvl, newLvl, gold, gems);
		if (OnLvlUpReward != null)
			OnLvlUpReward(gold, gems);
		StartCoroutine(AccountController.GetInstance().saveData(0));
	}

	IEnumerator purchaseItem(string id)
	{
		PriceSingle price = getItemPrice(id);
		if (!buyable(price))
			yield break;
		yield return StartCoroutine(PriceController.Instance.Buy(price, true));
		if (id == "wing")
			util_wing++;
		else if (id == "cbst")
			util_bst++;
		else if (id == "exp2")
			util_exp2++;
		if (OnItemPurchased != null)
			OnItemPurchased(id);
	}

	IEnumerator purchaseUpgrade(string type)
	{
		AccountController account = AccountController.GetInstance();
		int lvl = account.getGlobalAbilityLvl(type);
		if (account.isGlobalAbilityMaxLvl(type, lvl))
			yield break;
		PriceSingle price = getItemPrice(type);
		if (!PriceController.Instance.Buyable(price, true))
			yield break;
		yield return StartCoroutine(PriceController.Instance.Buy(price, true));
		account.setGlobalAbilityLvl(type, lvl + 1);
		yield return StartCoroutine(account.saveData(0));
	}
	#endregion

	#region events
	void ev_stageStart(List<Values.CS_TYPE> consumables)
	{
		if (_running)
			return;
		if (mode == GameMode.Tutorial)
			mode = GameMode.Story;
		List<Values.CS_TYPE> list = consumables != null ? new List<Values.CS_TYPE>(consumables) : new List<Values.CS_TYPE>();
		if (!canPayForRun(list))
			return;
		MenuController.GetInstance().PopAllViews();
		payForRun(list);
		startRun(list);
	}

	void ev_tutorial()
	{
		if (_running)
			return;
		mode = GameMode.Tutorial;
		MenuController.GetInstance().PopAllViews();
		startRun(new List<Values.CS_TYPE>());
	}

	void ev_guestLogin()
	{
		mode = GameMode.Guest;
	}

	void ev_pause()
	{
		if (_running && _currentGameState == gameState.playing)
			setGameState(gameState.pause);
	}

	void ev_resume()
	{
		if (_running && _currentGameState == gameState.pause)
			setGameState(gameState.playing);
	}

	/// <summary>
	/// A restart is a new run with no consumables; it costs a heart outside the tutorial.
	/// </summary>
	void ev_stageRestart()
	{
		List<Values.CS_TYPE> none = new List<Values.CS_TYPE>();
		if (mode != GameMode.Tutorial && !canPayForRun(none))
			return;
		stopRun();
		MenuController.GetInstance().PopAllViews();
		if (mode != GameMode.Tutorial)
			payForRun(none);
		if (OnRestartRun != null)
			OnRestartRun();
		startRun(none);
	}

	void ev_stageEnd()
	{
		finishRun();
	}

	void ev_runReturnTitle()
	{
		stopRun();
		if (RoadController.GetInstance().inited)
			RoadController.GetInstance().cleanup();
		if (_player != null)
			removePlayer();

		setGameState(gameState.title);
		setGameState(gameState.menu);
		if (mode == GameMode.Tutorial)
			mode = GameMode.Story;
		payLevelUps();
	}

	void ev_purchaseItem(string id)
	{
		StartCoroutine(purchaseItem(id));
	}

	void ev_purchaseUpgrade(string type)
	{
		StartCoroutine(purchaseUpgrade(type));
	}

	void ev_startDrawBooster(int type)
	{
		DrawBoosterController draw = DrawBoosterController.GetInstance();
		draw.StartCoroutine(draw.StartDraw(type));
	}

	void ev_useConsumable(string id)
	{
		if (id == "wing" && _running && _currentGameState == gameState.playing && util_wing_ingame == 0)
			StartCoroutine(buyWingInGame());
	}

	void ev_playerEvent(PlayerController.playerEventType type, PlayerController player)
	{
		if (type == PlayerController.playerEventType.playerDied && _running && player == _player)
			StartCoroutine(handleDeath());
	}

	/// <summary>
	/// The road ends in a tunnel (RoadController.endSequence): reaching its interior ends the run. The
	/// tunnel of a theme switch, from its entrance to its exit, does not.
	/// </summary>
	void ev_cellAdvanced(RoadCell cell)
	{
		if (_running && !_switchingTheme && cell.type == RoadCell.cellType.I_Tile_TunnelInterior_before)
			finishRun();
	}

	void ev_beginThemeLoad(string theme)
	{
		_switchingTheme = true;
	}

	void ev_exitedTunnel(string theme)
	{
		_switchingTheme = false;
	}
	#endregion
}
