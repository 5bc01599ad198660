/*
 * Runs the player character along a road made of cells. While the game is playing, Update calls
 * updateProgress once per frame. updateProgress counts down powerup timers, asks the current
 * cell's collider for a collision result and moves cellProgress forward by speed. When
 * cellProgress reaches 1 it moves to the next cell through RoadController, then places the
 * transform from the cell's position and rotation. Swipe input comes in through InputEvent, which
 * Update hooks once; it sets pendingDirection or starts a jump, duck or stumble, each a 0..1
 * counter that updateProgress runs down. die starts a timeout that Update turns into either a wing
 * resurrection or the dead state. LateUpdate chains the run, idle and standby clips, and static
 * Actions tell listeners about deaths, boosts, resurrections and clip starts.
 */
using System;
using UnityEngine;
using System.Collections.Generic;


public class PlayerController : MonoBehaviour
{

	public bool debug = false;
	/// <summary>
	/// When true, killPlayer does nothing, updateProgress skips the cell collider check, and turns
	/// are chosen automatically at half cell progress.
	/// </summary>
	public bool auto = false;

	public string playerCharacter;

	public Transform rootTransform;

    public List<AnimationClip> clipsRun;
    public List<AnimationClip> clipsJump;
	/// <summary>
	/// Used only when hasCustomJumpCurve is true. It is evaluated at 1 minus the remaining jump
	/// fraction, and the result is multiplied by playerJumpHeight to give the lift for that frame.
	/// </summary>
	public AnimationCurve		curveJump;
	public bool hasCustomJumpCurve=false;
    public List<AnimationClip> clipsDuck;
    public List<AnimationClip> clipsStumble;
    public List<AnimationClip> clipsIdle;
	/// <summary>
	/// Pool of alternate idle clips, filled in Start from clipsIdle starting at index 1.
	/// playRandomIdleAnimation draws from it and takes out the clip it plays, then returns that
	/// clip on the next draw, so one alternate never plays twice in a row.
	/// </summary>
	List<AnimationClip> _clipsRemainingIdle=new List<AnimationClip>();
	public bool autoRandomPlayIdle = true; // set to false during interactions with NPC etc
	/// <summary>
	/// The idle clip last picked from the pool; it goes back into the pool when the next idle is
	/// chosen.
	/// </summary>
	AnimationClip _clipsCurrentIdle;

	/// <summary>
	/// Clips that do one-off actions; LateUpdate switches to an idle clip once any of them passes
	/// 90% of its normalized time.
	/// </summary>
	public List<AnimationClip> clipsActivated;

	public AnimationClip clipDieGap;
    public AnimationClip clipDieWall;
    public AnimationClip clipDieDuck;
    public AnimationClip clipDieJump;
    public AnimationClip clipDieBomb;
    public AnimationClip clipDieMonster;

    public AnimationClip clipStandby;
    /// <summary>
    /// Alternates that LateUpdate rotates with clipStandby; when this list is empty, standby
    /// chaining is skipped entirely.
    /// </summary>
    public List<AnimationClip> clipsStandbyAlternate;
    public AnimationClip clipActive;


	

    AudioClip audioSlide;
    AudioClip audioFall;
    AudioClip audioJump;
    AudioClip audioSplat;
    AudioClip audioStumble;
    AudioClip audioTurn;
    AudioClip audioCaughtByBear;
	/// <summary>
	/// Looked up in AudioContainer once in Start, so changing it after Start does not change the
	/// pickup sound.
	/// </summary>
	public string pickUpPowerUpSFXName = "penguin_yeah";
	AudioClip audioPickPowerup;
	AudioClip audioShield;

	public GameObject boostingBird;

	public EffectParticle effect_boost;
	public EffectParticle effect_magnet;
	public EffectParticle effect_invisible;
	public GameObject effect_slide;
	public GameObject effect_crash;
	public GameObject effect_splash;
	public GameObject effect_resurrection;
	public GameObject effect_enableWings;
	public GameObject effect_thruObstacleAtBoost;

	public GameObject effect_pickPowerup;
	public GameObject effect_pickStamina;
	
	/// <summary>
	/// Renderer and material sets that setMat, d_setMat, restoreMat and reset swap between.
	/// </summary>
	public DynamicMat[]	dynamicMats;

	public GameObject angelWings;

	public GameObject p_helmetCollision;
	public GameObject p_shieldCollision;
	public GameObject p_bootsCollision;

	/// <summary>
	/// Time.time of the last wacky run clip; with alternativeRunAnimationTime it sets the minimum
	/// number of seconds between two alternates.
	/// </summary>
	float lastAlternativeRunAnimationTime=0;
	/// <summary>
	/// Chance from 0 to 1, rolled each time a run cycle ends, of picking an alternate run clip
	/// instead of clipsRun[0].
	/// </summary>
	public float alternativeRunAnimationWeight=0.2f;
	public float alternativeRunAnimationTime=3.0f;

	/// <summary>
	/// Grace period in seconds after a shield pass-through; during it, updateProgress ignores
	/// further non-stumble collision results.
	/// </summary>
	public float		upgradeInvincibleInterval=.2f;

	// temporary parents for the new player animation
	public Transform parent_helmet;
	public Transform parent_shield;
	public Transform parent_boots;

	//temporary upgrades including shields
	public List<Transform> helmetUpgrades;
	public List<Transform> shieldUpgrades;
	public List<Transform> bootsUpgrades;

	/// <summary>
	/// Bird object made by startBoost and parented to the player. It is destroyed when the
	/// invincibility that follows a boost ends, or just before a new boost makes a fresh one.
	/// </summary>
	private GameObject _bird;

	private GameObject _helmet;
	private GameObject _shield;
	private GameObject _boots;

	private Animation _bootsAnimation;
	/// <summary>
	/// Every loop over this list starts at index 1, so element 0 is never enabled, disabled or
	/// crossfaded by this class.
	/// </summary>
	public List<Animation> bootsAnimation;
	public List<SkinnedMeshRenderer> boots;
    /// <summary>
    /// When true, LateUpdate leaves animation.enabled alone; otherwise the animation runs only
    /// while the game state is playing.
    /// </summary>
    public bool                 isRenderCharacter = false;
    #region cell management

    /// <summary>
    /// Direction the character currently travels; updateProgress copies pendingDirection into it
    /// once progress in the cell passes 0.6.
    /// </summary>
    private RoadCell.cellDirection      _currentDirection;
	public RoadCell.cellDirection		currentDirection{
		get{ return _currentDirection;}
		set{
			_currentDirection = value;
		}
	}
	/// <summary>
	/// Direction the player means to leave the current cell by. It goes to RoadController.advance
	/// and to the cell's position and rotation queries.
	/// </summary>
	RoadCell.cellDirection				_pendingDirection;
	public RoadCell.cellDirection		pendingDirection{
		get{ return _pendingDirection;}
		set{
			_pendingDirection = value; 
		}
	}
	/// <summary>
	/// A turn that arrived too early for the current cell but is valid on the next one.
	/// updateProgress puts it into pendingDirection right after advancing.
	/// </summary>
	RoadCell.cellDirection 				_nextPendingDirection;
	bool								_isPendingNextDirection=false;

	playerAction _currentAction;
	public playerAction currentAction
	{
		get{ return _currentAction;}
		set{ _currentAction = value;}
	}

	playerCollisionResult _deathReason;
	public playerCollisionResult deathReason
	{
		get{ return _deathReason;}
		set{ _deathReason = value;}
	}

	/// <summary>
	/// Position within the current cell: 0 at entry, 1 at exit. It is advanced by distance divided
	/// by the cell's zScale, so longer cells take proportionally longer.
	/// </summary>
	float _cellProgress;
	public float cellProgress
	{
		get{ return _cellProgress;}
		set{ _cellProgress = value;}
	}
	/// <summary>
	/// Progress at the start of this frame's movement step; the distanceTravelledThisFrame property
	/// measures from it.
	/// </summary>
	float _cellProgressLastFrame;
	public float cellProgressLastFrame
	{
		get{ return _cellProgressLastFrame;}
		set{ _cellProgressLastFrame = value;}
	}
    /// <summary>
    /// True only on frames where updateProgress crossed into a new cell.
    /// </summary>
    bool _cellProgressAdvancedThisFrame=false;
    public bool cellProgressAdvancedThisFrame
    {
        get { return _cellProgressAdvancedThisFrame; }
        set { _cellProgressAdvancedThisFrame = value; }
    }

    public RoadCell currentCell
    {
        get { return RoadController.GetInstance().getCurrentCell(); }
    }
    #endregion

    #region movement variables
    /// <summary>
    /// Jump, duck and stumble counters start at 1 and fall to 0 over the action's duration; a value
    /// above 0 means that action is still running.
    /// </summary>
    float _playerJump;
	float _playerDuck;
	float _playerStumble;
	/// <summary>
	/// Height fraction from 0 to 1 produced by the built-in parabola when no jump curve is set.
	/// </summary>
	float _playerVelocityY;

	/// <summary>
	/// Set when the progressive turn trigger snaps progress on an L or T tile. Cleared on each new
	/// cell and passed to the cell's position and rotation queries.
	/// </summary>
	bool _turnedThisCell=false;

	/// <summary>
	/// Reset to zero at the top of every Update and set only by the movement step, so frames
	/// outside playing leave it at zero.
	/// </summary>
	float _distanceTravelledThisFrame;

    float _playerSpeed;
    public float playerSpeed
    {
        get { return _playerSpeed; }
    }

    /// <summary>
    /// Lateral offset applied with Translate each frame. Accelerometer input keeps it between -0.5
    /// and 0.5, and the turn trigger maps it to turn progress.
    /// </summary>
    float _tilt;
    public float tilt { get { return _tilt; } }

    public float distanceTravelledThisFrame
    {
        // Computed from the change in progress, not from the _distanceTravelledThisFrame field.
        // Example: progress from 0.4 to 0.5 with roadDistancePerCell 10 and zScale 2 gives 0.1 ×
        // 10 × 2 = 2.
        get { return (_cellProgress-_cellProgressLastFrame)*GlobalSettings.GetInstance().roadDistancePerCell*currentCell.zScale; }
    }

    public int distanceTravelled
    {
        // Reads the Dist stat from StageController and truncates it to an int; invisibility is
        // timed in these units.
        get { return (int)StageController.GetInstance().QueryAndUpdateStat(StageStatType.Dist); }
    }

    Vector3 _targetPosition;
    float _targetTilt;
    /// <summary>
    /// Largest target tilt: a fully clamped accelerometer reading maps to plus or minus 0.4.
    /// </summary>
    float _xExtent=.4f;
	/// <summary>
	/// Accelerometer x value that maps to full tilt. Example: a reading of 0.075 gives 0.5 × 0.4 =
	/// 0.2 target tilt.
	/// </summary>
	float _maxMobileAccelerationX = .15f;

	#endregion
	
	/// <summary>
	/// Makes sure InputEvent is added to InputController.InputEvent only once, on the first playing
	/// frame.
	/// </summary>
	bool _eventsHooked = false;

	public delegate void PlayerEventHandler(playerEventType eventType, PlayerController player);
   
    /// <summary>
    /// Static, so every subscriber hears events from every PlayerController instance; raiseEvent
    /// calls it.
    /// </summary>
    public static Action<playerEventType, PlayerController> PlayerEvent;
    /// <summary>
    /// Gets the clip name on every playAnimation call.
    /// </summary>
    public static Action<string> OnStartAnimation;

    public static Action OnBoostStarted;

    public static Action OnResurrected;

    public static Action OnDie;

    #region powerup controls

    /// <summary>
    /// Seconds left in the dying state before the player becomes dead or is revived by wings.
    /// </summary>
    float _deathTimeOut = 0;

    /// <summary>
    /// Buffered input: a jump or duck requested while the same action is still running fires as
    /// soon as its counter reaches 0.
    /// </summary>
    bool _pendingJump=false;
	bool _pendingDuck=false;
	
    /// <summary>
    /// Counts newCell events; reset sets it back to zero.
    /// </summary>
    int _cellsTraversed;
    public bool isInvisible
    {
        get { return _isInvisible; }
    }
    bool _isInvisible;

    /// <summary>
    /// Invisibility is measured in distance, not time: it ends once distanceTravelled passes
    /// _invisDistanceStart + _invisDist.
    /// </summary>
    int _invisDistanceStart;
    int _invisDist;

    public bool isBoosting
    {
        get { return _isBoosting; }
    }
    bool _isBoosting;

    /// <summary>
    /// Duration of the latest boost start or extension, kept so getBstPortionLeft can report the
    /// fraction left.
    /// </summary>
    float _boostTimeStart;
    float _boostTimer;

    public bool isInvincible
    {
        get { return _isInvincible; }
    }
    bool _isInvincible;
    float _invincibleTimer;
    bool _magnetActive;
    float _magnetTimeStart;
    float _magnetTimer;

    /// <summary>
    /// Set to 1 by wing activation and counted down by Time.deltaTime in updateWings.
    /// </summary>
    float _angelic;

	float _nextHelmVincibleTime;
	float _nextShieldVincibleTime;
	float _nextBootsVincibleTime;
	/// <summary>
	/// Time.time until which collision results are ignored after the shield or pass-through effect
	/// has fired.
	/// </summary>
	float _nextBoostVincibleTime;

	public bool magnetActive
    {
        get { return _magnetActive; }
    }

	/// <summary>
	/// At most one live particle effect per powerup type, parented to the player. pickPowerup fills
	/// it and removePowerupEffect destroys and removes entries.
	/// </summary>
	Dictionary<PowerupsController.PowerupType, EffectParticle> _effects = new Dictionary<PowerupsController.PowerupType, EffectParticle>();

	public float _magicNumForProjection=6.5f;	// The exactly unknown number is related with super fake shadowing, it was magic number.
	public GameObject	shadowProjector;
	public GameObject	shadowPlane;
	public GameObject charPivotPoint;	

	/// <summary>
	/// Shadow plane scale used at or below the 2.8 height threshold, and the base that updateShadow
	/// multiplies above it.
	/// </summary>
	public Vector3				orgShadowSize = new Vector3(1f,1f,1f);

	/// <summary>
	/// Last frame's position. Vector3.zero is treated as "no previous frame" by the flight-mode
	/// height smoothing.
	/// </summary>
	Vector3				_positionLastFrame = Vector3.zero;

	/// <summary>
	/// Resurrection speed recovery: the target speed, whether recovery is running, and its lerp
	/// timer or decaying acceleration.
	/// </summary>
	float _speedAtDeath;
	bool _usingResSpeedLerp;
	float _resSpeedLerpTimer;

	/// <summary>
	/// Start-of-run speed ramp from playerSpeedStartTemp to playerSpeedStart, turned on by reset.
	/// </summary>
	bool _usingStartSpeedLerp;
	float _startTempTimer;
	float _resAccel;

	/// <summary>
	/// Uniform pick by name. The integer Random.Range excludes its upper bound, so any index can
	/// come out, and an empty list throws when indexed.
	/// </summary>
	string getRandomAnimation(List<AnimationClip> anims){
		return anims[UnityEngine.Random.Range(0,anims.Count)].name;
	}

	void setAnimationSpeed(List<AnimationClip> anims, float speed){
		foreach(AnimationClip clip in clipsRun){
			animation[clip.name].speed = speed;
		}
	}
	#endregion
	
	/// <summary>
	/// Turns the legacy Animation components on and off together with this behaviour.
	/// </summary>
	void OnEnable(){
		animation.enabled = true;
		for( int i=1;i<bootsAnimation.Count;i++)
			bootsAnimation[i].enabled = true;
	}

	void OnDisable(){
		animation.enabled = false;
		for(int i=1;i<bootsAnimation.Count;i++){
			if(bootsAnimation[i]!=null)
				bootsAnimation[i].enabled = false;
		}
	}
	
	#region setup

    public Transform camPt;
    private float d_lastAdvance=0f;

    /// <summary>
    /// camPt follows the player in updateProgress. If none is assigned, a child object is made here
    /// so it exists before the first movement step writes to it.
    /// </summary>
    void Awake()
    {
        if (camPt == null)
        {
            camPt = new GameObject().transform;
            camPt.parent = transform;
        }
        camPt.position = transform.position;
        camPt.rotation = transform.rotation;
    }

	/// <summary>
	/// Audio clips are looked up once. configureAnimations sets run, jump, duck and stumble wrap
	/// modes and speeds before any of them plays.
	/// </summary>
	void Start()
	{
		audioSlide 	= AudioContainer.getAudioClip("game_slide");
		audioFall 	= AudioContainer.getAudioClip("game_fall_hole");
		audioJump 	= AudioContainer.getAudioClip("game_jump");
		audioSplat 	= AudioContainer.getAudioClip("game_hit_obstacle");
		audioStumble = AudioContainer.getAudioClip("game_tripping");
		audioTurn = AudioContainer.getAudioClip("game_hit_obstacle");
		audioCaughtByBear = AudioContainer.getAudioClip("game_be_caught");
		audioPickPowerup = AudioContainer.getAudioClip(pickUpPowerUpSFXName);
		audioShield = AudioContainer.getAudioClip("game_shield");
		
		configureAnimations();

		audio.volume = PlayerData.settingsSoundVolume;

		// The idle pool leaves out clipsIdle[0], so the default idle is never picked at random,
		// only by playDefaultIdleAnimation.
		_clipsRemainingIdle.Clear();
		for(int i=1;i<clipsIdle.Count;i++){
			_clipsRemainingIdle.Add(clipsIdle[i]);


		}
	}

	void Update()
	{
        _distanceTravelledThisFrame = 0f;

        if (GameController.GetCurrentGameState() == GameController.gameState.playing)
        {
            // InputEvent is hooked on the first playing frame rather than at Start, and only once;
            // UnHook removes it.
            if (!_eventsHooked)
            {
                InputController.InputEvent += new InputController.InputEventHandler(InputEvent);
                _eventsHooked = true;
            }

            updateProgress();
        }



		// death timeout		
		if(currentAction==playerAction.dying && GameController.GetCurrentGameState() == GameController.gameState.playing){
			_deathTimeOut -= Time.deltaTime;

			if(_deathTimeOut < 0.1f && StageController.GetInstance().WingActive){
				StageController.GetInstance().activateWings();
				resurrectWithWing();
			}
			else if(_deathTimeOut <= 0){
				currentAction = playerAction.dead;
				raiseEvent(playerEventType.playerDied, this);
			}
		}

		//dynamic shadow
		updateShadow();

	}
	/// <summary>
	/// Records the speed before cutting it, so recovery in updateProgress can climb back to it.
	/// Example: speed 20 with a reduction of 0.25 resumes at 15 and recovers toward 20, under
	/// resInvincibleTime of invincibility.
	/// </summary>
	public void resurrectWithWing(){
		_speedAtDeath = _playerSpeed;
		_angelic = 1.0f;

		_resSpeedLerpTimer = 0.0f;
		_usingResSpeedLerp = true;
		_resAccel = GlobalSettings.GetInstance().playerResAccelStart;

		makeInvincible(GlobalSettings.GetInstance().resInvincibleTime);

		_playerSpeed = _playerSpeed*(1.0f-GlobalSettings.GetInstance().playerResSpeedReduction);
		angelWings.SetActive(true);
		resurrect();
	}
	/// <summary>
	/// Clears progress to the start of a cell, advances RoadController with no preferred direction,
	/// counts the new cell and returns to running. The exit direction is the one the new cell gives
	/// at 0.75 progress.
	/// </summary>
	public void resurrect()
	{
		createEffect(effect_resurrection);

		//clamp progress at cell start
		_cellProgress = 0;
		_cellProgressLastFrame = _cellProgress;
		RoadController.GetInstance().advance(RoadCell.cellDirection.invalid);

		changeCell(RoadController.GetInstance().getCurrentCell().getNext(pendingDirection));

		currentAction = playerAction.running;

		if(!_isBoosting)
			playAnimation(clipsRun[0].name);

		// Asking with an invalid preference lets the cell choose its own exit, so the player is
		// never left facing a dead end right after coming back.
		currentDirection = pendingDirection = RoadController.GetInstance().getCurrentCell().
            _getCellProgressDirection(0.75f, RoadCell.cellDirection.invalid);

		AudioController.GetInstance().PlaySE("game_resurrect");

        if (OnResurrected != null)
        {
            OnResurrected();
        }
    }

    /// <summary>
    /// Resurrects, then starts a silent boost lasting the Dur_BstDeath stat plus 20, truncated to
    /// an int.
    /// </summary>
    public void resurrectBst()
    {
        resurrect();
        startBoost((int)(StageController.GetInstance().QueryAndUpdateStat(StageStatType.Dur_BstDeath) + 20), false);
        StageController.GetInstance().activateBoostAtDeath();
    }

	#endregion
	
	/// <summary>
	/// Chains clips once the current one is almost done: run clips at the end of a cycle, idle and
	/// activated clips at 90%, and standby clips at 90%.
	/// </summary>
	void LateUpdate(){
		if(!isRenderCharacter)
			animation.enabled = GameController.GetCurrentGameState() == GameController.gameState.playing;

		// RUN
		for(int i=0;i<clipsRun.Count;i++){
			if(animation[clipsRun[i].name].weight==1 &&
			   animation[clipsRun[i].name].normalizedTime>=1){
				playRandomRunAnimation();
				break;
			}
		}

		// IDLE
		for(int i=0;i<clipsIdle.Count;i++){
			if(animation[clipsIdle[i].name].weight==1 &&
			   animation[clipsIdle[i].name].normalizedTime>=.9f){
				if( autoRandomPlayIdle )
					playRandomIdleAnimation();
				else if(i!=0)
					playDefaultIdleAnimation();
				break;
			}
		}

		// ACTIVATED
		for(int i=0;i<clipsActivated.Count;i++){
			if(animation[clipsActivated[i].name].normalizedTime>=.9f){
				if( autoRandomPlayIdle )
					playRandomIdleAnimation();
				else
					playDefaultIdleAnimation();
				break;
			}
		}

		// Standby
		if(clipsStandbyAlternate.Count==0)
			return;
		
		// Index -1 stands for clipStandby and 0 upward for the alternates, so the loop checks all
		// Count + 1 standby clips.
		for(int i=-1;i<clipsStandbyAlternate.Count;i++){
			
			AnimationState cs;
			if(i==-1)
				cs = animation[clipStandby.name];
			else
				cs = animation[clipsStandbyAlternate[i].name];
			if(cs.normalizedTime>=.9f){
				// Picks another standby clip, never the current one. Draws at or below i shift
				// down by one. Example: Count 3 and current i = 1 map draws 0, 1, 2 to -1, 0, 2.
				// When i is -1 nothing shifts, so an alternate is always chosen.
				int idx = UnityEngine.Random.Range(0,clipsStandbyAlternate.Count);
				idx=  idx<=i?idx-1:idx;
				if(idx==-1)
					playAnimation(clipStandby.name, 1f);
				else
					playAnimation(clipsStandbyAlternate[idx].name, 1f);
				break;
			}
		}
	}
	/// <summary>
	/// Removing a freshly made delegate works because delegate equality compares target and method,
	/// so it matches the one added in Update.
	/// </summary>
	public void UnHook()
	{
		InputController.InputEvent -= new InputController.InputEventHandler(InputEvent);
	}

	/// <summary>
	/// Always passes this as the player, whatever is given as the second argument.
	/// </summary>
	void raiseEvent(playerEventType eventType, PlayerController player)
	{
        if (PlayerEvent != null)
        {
            PlayerEvent(eventType, this);
        }
	}

	#region inputs
	/// <summary>
	/// The same gates as InputEvent: no control before playerStartControlCellNum cells or inside a
	/// tunnel. updateProgress uses it to decide whether the accelerometer steers.
	/// </summary>
	public bool isControllable()
	{
		if(currentCell.num<GlobalSettings.GetInstance().playerStartControlCellNum)
			return false;

		if(RoadController.GetInstance().getCurrentCell().isTunnelInterior)
			return false;

		return true;
	}

	/// <summary>
	/// Turns swipes into actions. Left and right set pendingDirection counterclockwise and
	/// clockwise from currentDirection; up and down jump and duck. Nothing happens before control
	/// starts, and in a tunnel tilt is zeroed instead.
	/// </summary>
	public void InputEvent(InputController.inputAction action)
	{
		if (GameController.GetCurrentGameState() != GameController.gameState.playing)
			return;

		if (currentCell.num < GlobalSettings.GetInstance().playerStartControlCellNum)
			return;

		if (RoadController.GetInstance().getCurrentCell().isTunnelInterior){
			_tilt = 0;
			return;
		}

		switch (action)
		{
			case InputController.inputAction.swipeLeft:
				// Prevent to rotate by user input in any case except playing state.
				if( currentAction==playerAction.dead || currentAction==playerAction.dying )
					break;

			if(     currentDirection==RoadCell.cellDirection.north) pendingDirection=RoadCell.cellDirection.west;
				if(	currentDirection==RoadCell.cellDirection.east) pendingDirection=RoadCell.cellDirection.north;
				if(	currentDirection==RoadCell.cellDirection.south) pendingDirection=RoadCell.cellDirection.east;
				if(	currentDirection==RoadCell.cellDirection.west) pendingDirection=RoadCell.cellDirection.south;
				
				// prevents half turns
				RoadCell cell;
                // Looks ahead to the cell this one leads into (its exit direction at 0.75
                // progress, preferring the new direction) to see whether the turn can wait until
                // then.
                cell = RoadController.GetInstance().getCurrentCell().getNext(RoadController.GetInstance().getCurrentCell()._getCellProgressDirection(0.75f, pendingDirection));

				// If this cell can't turn that way, the turn is deferred when the next cell can,
				// or the player stumbles while running. Either way pendingDirection goes back to
				// currentDirection for now.
				if (!RoadController.GetInstance().getCurrentCell().isValidTurnDirection(pendingDirection))
				{
					if (cell != null && cell.isValidTurnDirection(pendingDirection))
					{
						_isPendingNextDirection = true;
						_nextPendingDirection = pendingDirection;
					}
					else
					{
                        if (currentAction==playerAction.running )
							stumble();
					}
					
					pendingDirection = currentDirection;
				}
				break;
			case InputController.inputAction.swipeRight:
				// Prevent to rotate by user input in any case except playing state.
				if( currentAction==playerAction.dead || currentAction==playerAction.dying )
					break;

				if(currentDirection==RoadCell.cellDirection.north) pendingDirection=RoadCell.cellDirection.east;
				if(	currentDirection==RoadCell.cellDirection.east) pendingDirection=RoadCell.cellDirection.south;
				if(	currentDirection==RoadCell.cellDirection.south) pendingDirection=RoadCell.cellDirection.west;
				if(	currentDirection==RoadCell.cellDirection.west) pendingDirection=RoadCell.cellDirection.north;
				
				// prevents half turns
				RoadCell cell2;
                // Same look-ahead as the left swipe, for the clockwise direction.
                cell2 = RoadController.GetInstance().getCurrentCell().getNext(RoadController.GetInstance().getCurrentCell()._getCellProgressDirection(0.75f, pendingDirection));
				if (!RoadController.GetInstance().getCurrentCell().isValidTurnDirection(pendingDirection))
				{
					if (cell2 != null && cell2.isValidTurnDirection(pendingDirection))
					{
						_isPendingNextDirection = true;
						_nextPendingDirection = pendingDirection;
					}
					else
					{
                        if ( currentAction==playerAction.running )
							stumble();
					}
					
					pendingDirection = currentDirection;
				}
				break;
			case InputController.inputAction.swipeUp:
				if( currentAction==playerAction.dead || currentAction==playerAction.dying )
					break;
	
				jump();
				break;
			case InputController.inputAction.swipeDown:
				if( currentAction==playerAction.dead || currentAction==playerAction.dying )
					break;

				duck();
				break;
		}
	}
	#endregion

	/// <summary>
	/// Maps turn progress from 0 to 1 onto tilt from -1 to 1 for the four corner directions and for
	/// T tiles turning to the clockwise neighbour, and onto 1 to -1 otherwise. Example: 0.25 gives
	/// -0.5 or 0.5.
	/// </summary>
	public float getTiltFromInvNorProg(float invNorProg, RoadCell.cellDirection dir, RoadCell.cellDirection pendingDir)
	{
		if ( dir==RoadCell.cellDirection.north_east 
			|| dir==RoadCell.cellDirection.east_south 
			|| dir==RoadCell.cellDirection.south_west 
			|| dir==RoadCell.cellDirection.west_north 
			|| ( dir==RoadCell.cellDirection.north_T && pendingDir==RoadCell.cellDirection.east ) 
			|| ( dir==RoadCell.cellDirection.east_T && pendingDir==RoadCell.cellDirection.south ) 
			|| ( dir==RoadCell.cellDirection.south_T && pendingDir==RoadCell.cellDirection.west ) 
			|| ( dir==RoadCell.cellDirection.west_T && pendingDir==RoadCell.cellDirection.north ) )
		{
			return -1f+ 2f*invNorProg;
		}
		else
		{
			return 1f - 2f*invNorProg; 
		}		
	}

	/// <summary>
	/// Inverse of getTiltFromInvNorProg. Example: tilt 0.4 gives 0.7 in the listed cases and 0.3
	/// otherwise. With tilt kept to plus or minus 0.5, results fall between 0.25 and 0.75.
	/// </summary>
	public float getNormalizedTurnProgress(float tilt, RoadCell.cellDirection dir, RoadCell.cellDirection pendingDir)
	{
		if ( dir==RoadCell.cellDirection.north_east 
		    || dir==RoadCell.cellDirection.east_south 
		    || dir==RoadCell.cellDirection.south_west 
		    || dir==RoadCell.cellDirection.west_north 
		    || ( dir==RoadCell.cellDirection.north_T && pendingDir==RoadCell.cellDirection.east ) 
		    || ( dir==RoadCell.cellDirection.east_T && pendingDir==RoadCell.cellDirection.south ) 
		    || ( dir==RoadCell.cellDirection.south_T && pendingDir==RoadCell.cellDirection.west ) 
		    || ( dir==RoadCell.cellDirection.west_T && pendingDir==RoadCell.cellDirection.north ) )
		{
			return (tilt + 1f)/2f;
		}
		else
		{
			return (tilt - 1f)/-2f; 
		}		
	}

	#region actions
	/// <summary>
	/// Puts the player back at the fixed start pose and starting speed, facing north, with all
	/// powerups and wings off. It also turns on the start-speed ramp, so updateProgress eases up
	/// from playerSpeedStartTemp.
	/// </summary>
	public void reset()
	{
		transform.position = new Vector3(0f, 0.8f, -3f);
		_playerSpeed = GlobalSettings.GetInstance().playerSpeedStart;
		configureAnimations();

		_cellProgress = 0f;
		_cellProgressLastFrame = 0f;
		_tilt = 0f;
		currentDirection = RoadCell.cellDirection.north;
		pendingDirection = RoadCell.cellDirection.north;
		transform.rotation=Quaternion.identity;
		currentAction = playerAction.running;
		_deathTimeOut = 0f;
		
		_cellsTraversed = 0;
		_isInvisible = false;
		_isInvincible = false;		
		//restore material 
		for (int i = 0; i < dynamicMats.Length; i++)
			dynamicMats[i].renderer.material = dynamicMats[i].matNormal;

		_magnetActive = false;
		_isBoosting = false;
		
		_angelic = 0;
		enableWings(false);

		_usingStartSpeedLerp = true;
		_startTempTimer = 0;

		_turnedThisCell=false;
	}

	/// <summary>
	/// Raises newCell and counts the cell; it is called after RoadController has already moved to
	/// the cell.
	/// </summary>
	public void changeCell(RoadCell newCell)
	{
		raiseEvent(playerEventType.newCell, this);
		_cellsTraversed++;
	}

	/// <summary>
	/// Kills the player with the given reason unless auto is on.
	/// </summary>
	public void killPlayer(playerCollisionResult dR)
	{
		if(auto)
			return;
		deathReason = dR;
		die();
	}

	/// <summary>
	/// Parents the spawned effect to the player so it moves with the character.
	/// </summary>
	GameObject createEffect(GameObject prefab)
	{
		GameObject effect = (GameObject)GameObject.Instantiate(prefab, transform.position, transform.rotation);

		effect.transform.parent = transform;
		return effect;
	}

	/// <summary>
	/// Invisibility lasts a distance, measured with distanceTravelled. Example: starting at 100
	/// with 50 ends at 150. A 20 pickup at 120 would end at 140 and is ignored; a 40 pickup
	/// restarts the count to end at 160.
	/// </summary>
	public void makeInvisible(int dist, bool playSE=true)
    {
		// replacing the invis timeout means it is invis for less time on average than ordering the powerups by distance.
		// (POWERUP ORDER => distance travelled, thus you would, in general, have the powerup for a longer period than
		// expected if you had more than one powerup active at a time.)
		//
		// E.g. consider getting an invis at 100m, magnet at 70, boost at 60, then magnet, then magnet then invis.
		// The getting a new magnet powerup would remove the invis even though they are the same length. Stopping
		// you from getting maximum invis time.

		// TLDR: Dont override whats already there if it has a longer time remaining. This allows
		// the user to collect powerups for the highest amount of time they will have (i.e. ordering in powerup lists
		// by distance doesn't make sense if you consider several types of powerups being added at the same time)
		if (_isInvisible && (distanceTravelled + dist < _invisDistanceStart + _invisDist))
		{
			return;
		}

        _invisDistanceStart = distanceTravelled;
		_invisDist = dist;
		
		if (!_isInvisible)
		{
			_isInvisible = true;
			setMat(1);
		}		
	}

	/// <summary>
	/// Invincibility is time-based. A new time replaces the remaining timer only if it is at least
	/// as long.
	/// </summary>
	public void makeInvincible(float time)
    {
		if (_isInvincible && (time < _invincibleTimer))
		{
			return;
		}

        _invincibleTimer = time;

		if (!_isInvincible)
		{
			_isInvincible = true;
			setMat(1);
		}
	}

    /// <summary>
    /// Returns false and does nothing when the new time is shorter than the boost left. Otherwise
    /// it plays the sound if asked, sets up the bird and boost animation only when no boost is
    /// running, restarts the timer and fires OnBoostStarted, including on extensions.
    /// </summary>
    public bool startBoost(float time, bool playSE = true)
    {
        if (_isBoosting && (time < _boostTimer))
        {
            return false;
        }

        if (playSE)
        {
            AudioController.GetInstance().PlaySE("game_boost");
        }

        if (!_isBoosting)
        { 
            _isBoosting = true;

            // A bird kept through the invincibility after the last boost goes before the new one.
            if (_bird)
                Destroy(_bird);
            _bird = GameObject.Instantiate(boostingBird) as GameObject;
            _bird.transform.position = transform.position;
            _bird.transform.rotation = transform.rotation;
            _bird.transform.parent = transform;
            _bird.transform.localScale = new Vector3(1, 1, 1);

            playAnimation("boost");
            setMat(1);


        }

        _boostTimer = time;
        // Both are set so getBstPortionLeft reads 1 right after a start or extension.
        _boostTimeStart = time;

        if (OnBoostStarted != null)
        {
            OnBoostStarted();
        }

        return true;
    }
	/// <summary>
	/// A new magnet replaces the timer only if it is at least as long as the time left; the sound
	/// plays only when it is accepted.
	/// </summary>
	public void startMagnet(float time, bool playSE=true)
    {
		if (_magnetActive && (time < _magnetTimer))
		{
			return;
		}

        if (playSE)
        {
            AudioController.GetInstance().PlaySE("game_magnet");
        }

		_magnetTimeStart = time;
		_magnetTimer = time;

		if (!_magnetActive)
			_magnetActive = true;
	}
	/// <summary>
	/// Turning wings off only hides the object and leaves _angelic unchanged.
	/// </summary>
	public void enableWings(bool state){
		if(state){
			_angelic = 1.0f;
		}
		if(angelWings!=null)
			angelWings.SetActive(state);
	}
	#endregion
	
	// cell based progression. In the future most of this logic
	// could be moved into cells, there should never be more than 2
	// in use at any given time and each cell will know how far it is traversed and how to
	// apply collision. This way we could have more powerful relationships with objects etc
	void updateProgress()
	{
        if (GameController.GetCurrentGameState() != GameController.gameState.playing)
        {
            return;
        }

        if (RoadController.GetInstance().getCurrentCell() == null)
        {
            return;
        }

		// Only while alive: raise stateChange, count down powerups, handle collisions, check for a
		// missed turn, run the turn trigger, update speed, move along the cell, place the
		// transform, then jump, tilt, duck, stumble and auto-turn.
		if (currentAction != playerAction.dying && currentAction != playerAction.dead)
		{
			raiseEvent(playerEventType.stateChange, this);

			//turn off powerups as they expire *note hit all powerups off died etc in stateChange event

			updateInvisibility();
			
			updateInvincibility();
			
			updateBoost();
			
			updateMagnet();
            
			updateWings();

			// Stumble-type results only trip the player. Any other result kills unless the grace
			// window is open or a powerup protects. With no powerup, a roll against the
			// Chance_ObsIgnore stat can still pass through. Example: a stat of 0.1 saves about one
			// hit in ten.
			playerCollisionResult res = playerCollisionResult.none;
			if (RoadController.GetInstance().getCurrentCell().cellCollider != null && !auto)
			{
				res = RoadController.GetInstance().getCurrentCell().cellCollider.getCollisionResult(this);
				if (res != playerCollisionResult.none)
				{
					if (res == playerCollisionResult.NoJumpGapOnlyJust 
						|| res == playerCollisionResult.noLeanStumble)
					{
						stumble();
					}
					else 
					{
						if (Time.time > _nextBoostVincibleTime)
						{
							if (!isInvisible && !_isBoosting && !_isInvincible)
							{
								float shieldChance = StageController.GetInstance().QueryAndUpdateStat(StageStatType.Chance_ObsIgnore);
								
								if (UnityEngine.Random.Range(0f, 1f) < shieldChance)
								{
									createEffect(effect_thruObstacleAtBoost); // Run one time effect
									audio.PlayOneShot(audioShield); // Run one time SE
									_nextBoostVincibleTime = Time.time + upgradeInvincibleInterval; // Wait some time. (prevent to use shield continuously)
								}
								else
								{
									killPlayer(res);								
									return;
								}
							}
							else if (!_isBoosting || !GlobalSettings.GetInstance().flightMode){
								// The next change has to be applied with boost or flight mode any time.
								createEffect(effect_thruObstacleAtBoost); // Run one time effect
								audio.PlayOneShot(audioShield); // Run one time SE
								_nextBoostVincibleTime = Time.time + upgradeInvincibleInterval; // Wait some time. (prevent to use shield continuously)
							}
						}
					}
				}
			}
			
			// experiment to make turning more arcade
			_cellProgressLastFrame = _cellProgress;
			
			// gone too far, didnt turn
			if (_cellProgress > 0.6f && !RoadController.GetInstance().getCurrentCell().isValidTurnDirection(pendingDirection))
			{
				deathReason = playerCollisionResult.noTurn;
				die();
				return;
			}
			
			// PC Progressive turn trigger
			if (_cellProgress > (1f/3f))
			{
				if (currentCell.type == RoadCell.cellType.L_Tile || currentCell.type == RoadCell.cellType.T_Tile)
				{
					// have intent to turn before 2/3, finished previous turn
					if (!_turnedThisCell && RoadController.GetInstance().getCurrentCell().isValidTurnDirection(pendingDirection))
					{
						float normPg = getNormalizedTurnProgress(_tilt, currentCell.direction, pendingDirection);
						float turnProg = 1f - (_cellProgress - 1f/3f)/(1f/3f);

						if (normPg >= turnProg)
						{
							// at turn progress will shifted steeply by the TUrn.
							_tilt = getTiltFromInvNorProg(turnProg, currentCell.direction, pendingDirection);
							_cellProgress = (1f/3f) + (1f/3f)*normPg;
							_turnedThisCell = true;
						}
					}
				}
			}
						
			// In recover-time mode, speed is first set back to the recorded target so the regular
			// speed change below builds on it.
			if(_usingResSpeedLerp){
				if(GlobalSettings.GetInstance().playerResUseRecoverTime){
					_playerSpeed = _speedAtDeath;
				}
			}


			//STARTING TEMP SPEED
			if(_usingStartSpeedLerp){
				_playerSpeed = Mathf.Lerp(GlobalSettings.GetInstance().playerSpeedStartTemp,GlobalSettings.GetInstance().playerSpeedStart,_startTempTimer/GlobalSettings.GetInstance().playerSpeedStartTempTime);
				_startTempTimer += Time.deltaTime;
				if(_startTempTimer>= GlobalSettings.GetInstance().playerSpeedStartTempTime){
					_startTempTimer=0;
					_usingStartSpeedLerp=false;
					_playerSpeed = GlobalSettings.GetInstance().playerSpeedStart;
				}
			}
			//SPEED INCREMENTER
			else if(GlobalSettings.GetInstance().playerSpeedUseLerp){
				_playerSpeed = Mathf.Lerp(_playerSpeed,GlobalSettings.GetInstance().playerSpeedMax,GlobalSettings.GetInstance().playerSpeedLerp * Time.deltaTime * 0.001f);
			}else{
				_playerSpeed+= Time.deltaTime*GlobalSettings.GetInstance().playerSpeedIncrement;
				_playerSpeed = Mathf.Clamp(_playerSpeed,GlobalSettings.GetInstance().playerSpeedStart,GlobalSettings.GetInstance().playerSpeedMax);
			}
			
			// Post-resurrection recovery either adds a decaying acceleration, or lerps from
			// playerResSpeed back to the target over playerResSpeedRecoverTime. It stops once
			// speed reaches the target, or in acceleration mode once the acceleration falls to
			// playerSpeedIncrement.
			if(_usingResSpeedLerp){
				if(GlobalSettings.GetInstance().playerResUseRecoverTime == false){
					_playerSpeed+=_resAccel*Time.deltaTime;
					_resAccel-=GlobalSettings.GetInstance().playerResAccelDecrease*Time.deltaTime;
				}else{
					_speedAtDeath = _playerSpeed;
					_playerSpeed = Mathf.Lerp(GlobalSettings.GetInstance().playerResSpeed,_speedAtDeath,_resSpeedLerpTimer/GlobalSettings.GetInstance().playerResSpeedRecoverTime);
					_resSpeedLerpTimer+=Time.deltaTime;
				}
				if(_playerSpeed>=_speedAtDeath || (!GlobalSettings.GetInstance().playerResUseRecoverTime && _resAccel<=(GlobalSettings.GetInstance().playerSpeedIncrement))){
					_usingResSpeedLerp =false;
				}
			}

			// Clamping to max speed, just in case we need it.
			_playerSpeed = Mathf.Clamp(_playerSpeed,0,GlobalSettings.GetInstance().playerSpeedMax);

			//travel along the cell


			// Stumble speed reduction
			float distStep = Time.deltaTime 
				* (_playerStumble > 0 																						
				   ? _playerSpeed / GlobalSettings.GetInstance().playerStumbleSlowFactor 
				   : _isBoosting ? GlobalSettings.GetInstance().playerBoostingSpeed : _playerSpeed);


            _cellProgressAdvancedThisFrame = false;

			// The step goes through StageController's Dist stat; the value it returns is what
			// actually moves the player.
			distStep = StageController.GetInstance().queryStat(StageStatType.Dist, distStep, true);

            // Dividing by zScale makes a cell with zScale 2 take twice as many seconds to cross.
            cellProgress += distStep / currentCell.zScale;

			// This value is used to time of reaching next cell.
            _distanceTravelledThisFrame = distStep * GlobalSettings.GetInstance().roadDistancePerCell;

            // Crossing the exit keeps the overshoot and rescales it to the new cell's length.
            // Example: progress 1.1 on a zScale 2 cell becomes 0.1 × 2 / 1 = 0.2 on a zScale 1
            // cell. The last-frame value is rebased the same way so the frame distance stays
            // consistent.
            if (_cellProgress >= 1)
			{
				_turnedThisCell = false;
                d_lastAdvance = Time.realtimeSinceStartup;
                float prev_cell_zscale = currentCell.zScale;

                RoadController.GetInstance().advance(pendingDirection);
                cellProgress = cellProgress - 1;
                cellProgressLastFrame = cellProgressLastFrame - 1;

                // rebase progress onto the new cell's z scale
                cellProgress = cellProgress * prev_cell_zscale / currentCell.zScale;
                cellProgressLastFrame = cellProgressLastFrame * prev_cell_zscale / currentCell.zScale;

                changeCell(RoadController.GetInstance().getCurrentCell());

                // The deferred turn is applied only after advance, which had to use the old
                // pendingDirection to leave the previous cell.
                if (_isPendingNextDirection)
                {
                    _isPendingNextDirection = false;
                    pendingDirection = _nextPendingDirection;
                }

                _cellProgressAdvancedThisFrame = true;

                // Running counters of turn and obstacle cells entered, kept in GlobalSettings.
                if (RoadCell.IsTurn(RoadController.GetInstance().getCurrentCell().type))
                {
                    GlobalSettings.GetInstance().d_turn++;
                }
                else if (RoadCell.IsObstacle(RoadController.GetInstance().getCurrentCell().type))
                {
                    GlobalSettings.GetInstance().d_obstacles++;
                }
            }

			if(_cellProgress>.6f)
            {
				currentDirection=pendingDirection;
            }



			// traverse cell, set position
			transform.position = RoadController.GetInstance().getCurrentCell().getCellProgressPosition(_cellProgress,pendingDirection,currentCell.zScale, _turnedThisCell);
			transform.rotation = RoadController.GetInstance().getCurrentCell().getCellProgressRotation(_cellProgress,pendingDirection, _turnedThisCell);
			transform.Translate(Vector3.up*0.8f);

			float yDiff = 0;

			// A flight-mode boost lifts the player by flightHeight except on tunnel tiles. The
			// jump counter still drains but adds no height.
			if(_isBoosting && GlobalSettings.GetInstance().flightMode){

					if( currentCell.type!=RoadCell.cellType.I_Tile_TunnelInterior_after && 
					   currentCell.type!=RoadCell.cellType.I_Tile_TunnelInterior_before && 
					   currentCell.type!=RoadCell.cellType.I_Tile_Tunnel_Entrance && 
					   currentCell.type!=RoadCell.cellType.I_Tile_Tunnel_Exit )
					{
						transform.Translate(Vector3.up*GlobalSettings.GetInstance().flightHeight);
					}

				// Lerping
				if(_playerJump > 0)
				{ 
					// Jump duration scales with speed. Example: playerJumpTime 0.8, start speed 10
					// and current speed 20 make the jump last 0.4 seconds.
					_playerJump -= Time.deltaTime / (GlobalSettings.GetInstance().playerJumpTime * GlobalSettings.GetInstance().playerSpeedStart / _playerSpeed);
					_playerJump = Mathf.Clamp01(_playerJump);
				}

			}else{
			
				if(_playerJump > 0)
				{ 
					_playerJump -= Time.deltaTime / (GlobalSettings.GetInstance().playerJumpTime * GlobalSettings.GetInstance().playerSpeedStart / _playerSpeed);
					_playerJump = Mathf.Clamp01(_playerJump);
					// Height comes from the player's curve, else the global default curve, else a
					// parabola. In the parabola, tmpJ runs from 1 to -1 and height is 1 - tmpJ²,
					// peaking at mid-jump. Example: _playerJump 0.75 gives 0.75 of
					// playerJumpHeight.
					if(hasCustomJumpCurve){
						yDiff = curveJump.Evaluate(1-_playerJump)*GlobalSettings.GetInstance().playerJumpHeight;

						transform.Translate(Vector3.up * yDiff);
					}else if(GlobalSettings.GetInstance().hasPlayerDefaultJumpCurve){
						yDiff = (GlobalSettings.GetInstance().playerDefaultJumpCurve.Evaluate(1-_playerJump))*GlobalSettings.GetInstance().playerJumpHeight;
						
						transform.Translate(Vector3.up * yDiff);
					}else{
						float tmpJ = (_playerJump-0.5f)*2;
						if(tmpJ>0)
							_playerVelocityY = 1-tmpJ*tmpJ;
						else
							_playerVelocityY = 1-Mathf.Abs(tmpJ)*Mathf.Abs(tmpJ);
						
						yDiff = _playerVelocityY*GlobalSettings.GetInstance().playerJumpHeight;
						
						transform.Translate(Vector3.up * yDiff);
					}
				} else if(_pendingJump){
					_pendingJump = false;
					jump();
				}
			}

			// In flight mode, large height changes are eased toward the new height at
			// _playerFlightLerp instead of jumping straight there, except during a normal jump.
			if(GlobalSettings.GetInstance().flightMode){
				if(_playerJump <= 0 || _isBoosting){
					if(_positionLastFrame!=Vector3.zero){
						if(Mathf.Abs(_positionLastFrame.y-transform.position.y)>0.01f){
							transform.position = new Vector3(transform.position.x,Mathf.Lerp(_positionLastFrame.y,transform.position.y,Time.deltaTime*GlobalSettings.GetInstance()._playerFlightLerp),transform.position.z);
						}
					}
				}
			}

			


			// lateral movement
			if(isControllable())
			{
				// Accelerometer x is scaled so _maxMobileAccelerationX gives full deflection,
				// clamped, then multiplied by _xExtent.
				_targetTilt = Mathf.Clamp(Input.acceleration.x/_maxMobileAccelerationX,-1f, 1f)*_xExtent;

				// Tilt moves toward the target at a rate set by the global sensitivity times the
				// player's sensitivity setting.
				_tilt = Mathf.Lerp(_tilt, _targetTilt, Time.deltaTime* GlobalSettings.GetInstance().playerTiltSensitivity * PlayerData.settingsSensitivity);
				_tilt = Mathf.Clamp(_tilt,-.5f,.5f);

				transform.Translate(Vector3.right*_tilt);
			}

			// ducking
			if(_playerDuck > 0)
			{ 
				// Duck duration scales with speed in the same way as the jump.
				_playerDuck -= Time.deltaTime / (GlobalSettings.GetInstance().playerDuckTime * GlobalSettings.GetInstance().playerSpeedStart / _playerSpeed);
				_playerDuck = Mathf.Clamp01(_playerDuck);
			} else if(_pendingDuck)
			{
				_pendingDuck = false;
				duck();
			}

            // Update Camera Boost Mode ( this only lerp checking to boost mode )
            CameraController.Instance.UpdateRunCam(_isBoosting, _playerJump > .25f, _playerDuck > 0);

			//stumble
			if(_playerStumble > 0)
			{ 
				_playerStumble -= Time.deltaTime / (GlobalSettings.GetInstance().playerStumbleTime * GlobalSettings.GetInstance().playerSpeedStart / _playerSpeed);
				_playerStumble = Mathf.Clamp01(_playerStumble);
				
				Camera.main.transform.Rotate(Vector3.up, UnityEngine.Random.Range(_playerStumble*-GlobalSettings.GetInstance().playerCameraWobbleFactor, _playerStumble*GlobalSettings.GetInstance().playerCameraWobbleFactor));
			}

			// action completed?
			if(_playerJump <= 0 && _playerDuck <= 0 && _playerStumble <= 0 && currentAction != playerAction.running && currentAction != playerAction.dead && currentAction != playerAction.dying)
			{
				currentAction = playerAction.running;
				if(!_isBoosting)
					playAnimation(clipsRun[0].name);
			}
		
			// Turn randomly at T tile if invincible state
			if(auto || _isBoosting || _isInvincible){
				if( _cellProgress >= 0.5f ){
					if( RoadController.GetInstance().getCurrentCell().type!=RoadCell.cellType.T_Tile )
						pendingDirection = RoadController.GetInstance().getCurrentCell().
						_getCellProgressDirection(0.75f, RoadCell.cellDirection.invalid);
					else{
						if( !RoadController.GetInstance().getCurrentCell().isValidTurnDirection(pendingDirection) ){
							// random choice
							RoadCell.cellDirection d1, d2;
							RoadCell.getAvailableDirectionT(RoadController.GetInstance().getCurrentCell().direction,
							                                out d1, out d2);
							pendingDirection = RoadController.GetInstance().getCurrentCell().
								_getCellProgressDirection(0.75f, UnityEngine.Random.value<0.5f?d1:d2);
						}
					}
				}

			}

            // The camera point follows the transform, but jump height is taken back out so the
            // camera does not bob with jumps.
            camPt.position = transform.position;
            camPt.rotation = transform.rotation;
            if (yDiff != 0)
                camPt.Translate(Vector3.down * yDiff);
		}

		Debug.DrawLine(_positionLastFrame, transform.position, Color.red, 1.0f);
		// Saved for the next frame's debug line and flight smoothing.
		_positionLastFrame = transform.position;
	}

	/// <summary>
	/// Assigns matNormal to every dynamic material.
	/// </summary>
	void restoreMat(){
		if(_isInvincible || _isInvisible || _isBoosting){
			for(int i = 0; i < dynamicMats.Length; i++)
				dynamicMats[i].renderer.material = dynamicMats[i].matNormal;
		}else if (StageController.GetInstance().WingActive){
			for(int i = 0; i < dynamicMats.Length; i++)
				dynamicMats[i].renderer.material = dynamicMats[i].matNormal;
		}else{
			for(int i = 0; i < dynamicMats.Length; i++)
				dynamicMats[i].renderer.material = dynamicMats[i].matNormal;
		}
	}

	
	/// <summary>
	/// Type codes are listed below. In this method every code assigns matNormal; d_setMat is the
	/// variant that applies matInvisible and matWing.
	/// </summary>
	void setMat(int type){
		// 0==Normal
		// 1==Invisible or Invincible
		// 2==Wing
		if(type==0){
			for(int i = 0; i < dynamicMats.Length; i++)
				dynamicMats[i].renderer.material = dynamicMats[i].matNormal;
		}else if(type==1){
			for(int i = 0; i < dynamicMats.Length; i++)
				dynamicMats[i].renderer.material = dynamicMats[i].matNormal;
		}else if(type==2){
			for(int i = 0; i < dynamicMats.Length; i++)
				dynamicMats[i].renderer.material = dynamicMats[i].matNormal;
		}

	}
	public void d_setMat(int type)
	{
		// 0==Normal
		// 1==Invisible or Invincible
		// 2==Wing
		if(type==0){
			for(int i = 0; i < dynamicMats.Length; i++)
				dynamicMats[i].renderer.material = dynamicMats[i].matNormal;
		}else if(type==1){
			for(int i = 0; i < dynamicMats.Length; i++)
				dynamicMats[i].renderer.material = dynamicMats[i].matInvisible;
		}else if(type==2){
			for(int i = 0; i < dynamicMats.Length; i++){
			  if( dynamicMats[i] != null )
					dynamicMats[i].renderer.material = dynamicMats[i].matWing;
				else
					dynamicMats[i].renderer.material = dynamicMats[i].matInvisible;
			}
		}
	}

	/// <summary>
	/// Ends invisibility once distanceTravelled is past the end distance. Invisibility and
	/// invincibility share the Invisible effect entry, so it is removed only when invincibility is
	/// also off.
	/// </summary>
	void updateInvisibility(){
		if (_isInvisible)
		{
			float startPlusDist = _invisDistanceStart + _invisDist;
			
			if (distanceTravelled > startPlusDist)
			{
				_isInvisible = false;
				if(!_isInvincible)
					removePowerupEffect(PowerupsController.PowerupType.Invisible);

				restoreMat();
			}
		}
	}

	/// <summary>
	/// Fraction of the invisibility distance left. Example: start 100, length 50, now at 130 gives
	/// 20 / 50 = 0.4.
	/// </summary>
	public float getInvPortionLeft()
	{
        if (!_isInvisible)
            return 0f;

		return ((float)(_invisDistanceStart + _invisDist - distanceTravelled)) / (float) _invisDist;
	}

	void updateInvincibility()
	{
		if (_isInvincible)
		{
			// When invincibility runs out, it also clears the post-boost bird and Boost effect
			// unless a new boost is running, and hides the angel wings.
			_invincibleTimer -= Time.deltaTime;
			
			if (_invincibleTimer <= 0)
			{
				_invincibleTimer = 0;
				_isInvincible = false;
				if(!_isInvisible)
					removePowerupEffect(PowerupsController.PowerupType.Invisible);

				if(!_isBoosting){
					if(_bird)
						Destroy(_bird);
					removePowerupEffect(PowerupsController.PowerupType.Boost);
				}
				
				angelWings.SetActive(false);
				

				restoreMat();

			}
        }
	}
	/// <summary>
	/// When a boost ends, the player gets boostInvincibleTime of invincibility; the bird stays
	/// until that invincibility ends.
	/// </summary>
	void updateBoost()
	{
		if(_isBoosting)
		{
			_boostTimer -= Time.deltaTime;
			if(_boostTimer <= 0)
			{
				_boostTimer = 0;
				_isBoosting = false;
				makeInvincible(GlobalSettings.GetInstance().boostInvincibleTime);
				playAnimation(clipsRun[0].name);

				restoreMat();
			}
		}
	}

	/// <summary>
	/// Fraction of boost time left, from 1 right after a start down to 0.
	/// </summary>
	public float getBstPortionLeft()
    {
		if (!_isBoosting)
			return 0;
		
		return _boostTimer / _boostTimeStart;
	}

	/// <summary>
	/// Counts the magnet down and removes its effect when it runs out.
	/// </summary>
	void updateMagnet()
	{
		if (_magnetActive)
		{
			_magnetTimer -= Time.deltaTime;
			
			if(_magnetTimer <= 0)
			{
				_magnetTimer = 0f;
				_magnetActive = false;
				removePowerupEffect(PowerupsController.PowerupType.Magnet);
			}
		}
	}


	/// <summary>
	/// Fraction of magnet time left, from 1 right after a start down to 0.
	/// </summary>
	public float getMgtPortionLeft()
    {
		if (!_magnetActive)
			return 0;

		return _magnetTimer / _magnetTimeStart;
	}

	/// <summary>
	/// Last frame's stage wing state, used to spot the moment wings turn on or off.
	/// </summary>
	private bool wingLastActive;
	// yep, I know this shouldnt be on a per frame basis
	void updateWings()
	{
		if(_angelic > 0)
		{
			_angelic -= Time.deltaTime;
		}

		if(wingLastActive && !StageController.GetInstance().WingActive){
			restoreMat();
		}
		if(!wingLastActive && StageController.GetInstance().WingActive){
			setMat(2);
		}

		// Keeps the angel wings shown while invincible even after the stage wing turns off, as
		// after a wing resurrection.
		if(StageController.GetInstance().WingActive &&
		   !angelWings.activeSelf){
			
			angelWings.SetActive(true);
		}else if(!StageController.GetInstance().WingActive && angelWings.activeSelf && !_isInvincible){
			angelWings.SetActive(false);
		}
		
		wingLastActive = StageController.GetInstance().WingActive;
	}


	#region actions


	/// <summary>
	/// No jumping during a flight-mode boost. A jump cancels any duck, and the clip speed is set so
	/// the clip lasts the jump. A swipe during a jump is buffered for when it ends.
	/// </summary>
	void jump()
    {
		if(GlobalSettings.GetInstance().flightMode && _isBoosting) return;
		if (_playerJump <= 0)
		{
			_playerJump = 1f;
            _playerVelocityY = 0f; 
			_playerDuck = 0f;
			currentAction = playerAction.jumping;

			if(!_isBoosting)
				playRandomAnimation(clipsJump,GlobalSettings.GetInstance().playerJumpTime*GlobalSettings.GetInstance().playerSpeedStart/_playerSpeed);

			transform.audio.clip=audioJump;
			audio.Play();
		}else
		{
			_pendingJump = true;
		}
    }

	/// <summary>
	/// Ducking starts only when neither jumping nor already ducking; otherwise it is buffered.
	/// </summary>
	void duck()
    {
		if(GlobalSettings.GetInstance().flightMode && _isBoosting) return;
		if (_playerJump <= 0 && _playerDuck <= 0)
		{
			_playerDuck = 1.0f;
			currentAction = playerAction.sliding;
			
			if(!_isBoosting)
				playRandomAnimation(clipsDuck,GlobalSettings.GetInstance().playerDuckTime*GlobalSettings.GetInstance().playerSpeedStart/_playerSpeed, 1f);

			createEffect(effect_slide);

			audio.clip=audioSlide;
			audio.Play();
		}else
		{
			_pendingDuck = true;
		}
    }

	/// <summary>
	/// A stumble cannot restart while one is running, and stumbling raises playerStumbled for
	/// listeners.
	/// </summary>
	void stumble()
    {
		// Don't allow to set this action while boosing and invincible.
		if(_isBoosting || _isInvisible || _isInvincible) 
			return;
		
		if (_playerStumble <= 0)
		{
			_playerStumble = 1f;
			currentAction = playerAction.stumble;
			
			playRandomAnimation(clipsStumble, -1f, 1f); // fixed speed at 100% (1f)

			transform.audio.clip=audioStumble;
			audio.Play();

			raiseEvent(playerEventType.playerStumbled, this);

		}
	}
	
	/// <summary>
	/// Clears powerup effects and enters dying for 2 seconds, or wingActiveTimeout when wings are
	/// active. It then plays the animation, effect and sound for the death reason and fires OnDie.
	/// </summary>
	void die()
    {
        removeAllPowerupEffects();

        currentAction = playerAction.dying;
		_deathTimeOut = 2f;

		if( StageController.GetInstance().WingActive )
			_deathTimeOut = GlobalSettings.GetInstance().wingActiveTimeout;

		// stop rotation and aim camera to what player saw
		transform.rotation = RoadController.GetInstance().getCurrentCell()._getCellProgressRotation(0.49f, RoadCell.cellDirection.invalid);

		switch (deathReason)
        {
			case playerCollisionResult.caughtByMonster:
			case playerCollisionResult.noStamina:
				playAnimation(clipDieMonster.name);

				transform.audio.clip=audioCaughtByBear;
				audio.Play();
				break;
			case playerCollisionResult.noDuck:
				playAnimation(clipDieDuck.name);
				createEffect(effect_crash);
				
				// The obstacle's own splatSound, when set, replaces the default hit sound.
				if( RoadController.GetInstance().getCurrentCell().cellCollider.splatSound!=string.Empty )
					transform.audio.clip = 
						AudioContainer.getAudioClip(RoadController.GetInstance().getCurrentCell().cellCollider.splatSound);
				else
					transform.audio.clip=audioSplat;

				audio.Play();
				break;
			case playerCollisionResult.noJumpGap:
				playAnimation(clipDieGap.name);
				createEffect(effect_splash);

				transform.audio.clip=audioFall;
				audio.Play();
				break;
			case playerCollisionResult.noJumpGapAlmost:
				playAnimation(clipDieJump.name);
				createEffect(effect_crash);
				
				// Nudges the body 0.25 forward and 0.25 down to sit against the edge for this
				// death.
				transform.Translate(Vector3.forward * 0.25f);
				transform.Translate(Vector3.down * 0.25f);

				if( RoadController.GetInstance().getCurrentCell().cellCollider.splatSound!=string.Empty )
					transform.audio.clip = 
						AudioContainer.getAudioClip(RoadController.GetInstance().getCurrentCell().cellCollider.splatSound);
				else
					transform.audio.clip=audioSplat;

				audio.Play();
				break;
			case playerCollisionResult.noJumpObstacle:
				playAnimation(clipDieJump.name);
				createEffect(effect_crash);
				
				if( RoadController.GetInstance().getCurrentCell().cellCollider.splatSound!=string.Empty )
					transform.audio.clip = 
						AudioContainer.getAudioClip(RoadController.GetInstance().getCurrentCell().cellCollider.splatSound);
				else
					transform.audio.clip=audioSplat;
				audio.Play();
				break;
			case playerCollisionResult.hitBomb:
				playAnimation(clipDieBomb.name);
				break;
			case playerCollisionResult.noLean:
				playAnimation(clipDieGap.name);
				createEffect(effect_splash);
				
				transform.audio.clip=audioFall;
				audio.Play();
				break;
			case playerCollisionResult.noTurn:
				playAnimation(clipDieWall.name);
				createEffect(effect_crash);	
				
				transform.audio.clip=audioTurn;
				audio.Play();
				break;
		}

        if (OnDie != null)
        {
            OnDie();
        }

	}

	/// <summary>
	/// Run clips loop at runSpeed; jump, duck and stumble clips play once at fixed base speeds,
	/// which playRandomAnimation can override.
	/// </summary>
	void configureAnimations()
	{
		foreach (AnimationClip clip in clipsRun)
		{
			animation[clip.name].speed = GlobalSettings.GetInstance().runSpeed;
			animation[clip.name].wrapMode = WrapMode.Loop;
		}

		foreach (AnimationClip clip in clipsJump)
		{
			animation[clip.name].wrapMode = WrapMode.Once;
			animation[clip.name].speed = 1.25f;
		}
		
		foreach (AnimationClip clip in clipsDuck)
		{
			animation[clip.name].wrapMode = WrapMode.Once;
			animation[clip.name].speed = .75f;
		}
		
		foreach (AnimationClip clip in clipsStumble)
		{
			animation[clip.name].wrapMode = WrapMode.Once;
			animation[clip.name].speed = 1.00f;
		}		
	}

	/// <summary>
	/// Needs at least one alternate idle clip. With none, Random.Range(0, 0) returns 0 and indexing
	/// the empty pool throws.
	/// </summary>
	public void playRandomIdleAnimation(){//called in LateUpdate

		if(_clipsCurrentIdle!=null){
			_clipsRemainingIdle.Add(_clipsCurrentIdle);
		}

		_clipsCurrentIdle = animation.GetClip( getRandomAnimation(_clipsRemainingIdle) );
		_clipsRemainingIdle.Remove(_clipsCurrentIdle);

		playAnimation(_clipsCurrentIdle.name, 1f);
	}

	public void playDefaultIdleAnimation(){
		playAnimation(clipsIdle[0].name, 1f);
	}

	/// <summary>
	/// True when no alternate idle (index 1 and up) has any blend weight, meaning only the default
	/// idle is showing.
	/// </summary>
	public bool isNotPlayingAlternateIdleAnimations(){
		for(int i=1;i<clipsIdle.Count;i++){
			if(animation[clipsIdle[i].name].weight>0)
				return false;
		}
		return true;
	}
	
	/// <summary>
	/// Speed is set so the clip lasts the given time, then divided by extraSlowf. Example: a
	/// 1.2-second clip with time 0.6 plays at speed 2. Any time of 0 or less keeps speed 1.
	/// </summary>
	public void playRandomAnimation(List<AnimationClip> anims, float time=-1, float extraSlowf=1)
	{
		AnimationClip clip = animation.GetClip( getRandomAnimation(anims) );
		float spd = 1f;
		if(time>0){
			spd = (clip.length/time);
		}
		
		playAnimation( clip.name, spd / extraSlowf );
	}

	/// <summary>
	/// Plays clipsRun[0] unless the roll succeeds, there is more than one run clip and enough time
	/// has passed since the last alternate.
	/// </summary>
	public void playRandomRunAnimation()
	{
		int animIndex = 0;

		// occasionally play a wacky animation
		if(UnityEngine.Random.Range(0f, 1f) < alternativeRunAnimationWeight
		   && clipsRun.Count > 1
		   && Time.time - lastAlternativeRunAnimationTime > alternativeRunAnimationTime)
		{
			animIndex = UnityEngine.Random.Range(1, clipsRun.Count);
			playAnimation(clipsRun[animIndex].name);
			lastAlternativeRunAnimationTime = Time.time;
		}else
			playAnimation(clipsRun[0].name);	
	}

	/// <summary>
	/// A speed of -1 keeps each clip's current speed. The same crossfade of 0.1 seconds goes to the
	/// boots animations from index 1 so they stay in step.
	/// </summary>
	public void playAnimation(string clip, float speed=-1)
    {
		if (speed != -1)
			animation[clip].speed = speed;

		animation.CrossFade(clip, 0.1f);

		for (int i = 1; i < bootsAnimation.Count; i++)
		{
			if (speed != -1)
				bootsAnimation[i][clip].speed = speed;
			bootsAnimation[i].CrossFade(clip, 0.1f);
		}

        if (OnStartAnimation != null)
        {
            OnStartAnimation(clip);
        }
	}

    public void playRandomAnimationQueued(List<AnimationClip> anims)
    {
		playAnimationQueued(getRandomAnimation(anims));
	}

	/// <summary>
	/// Queues the clip after whatever is playing, on the body and on the boots animations from
	/// index 1.
	/// </summary>
	public void playAnimationQueued(string clip)
    {
		animation.CrossFadeQueued(clip);

		for (int i = 1; i < bootsAnimation.Count; i++)
			bootsAnimation[i].CrossFadeQueued(clip);
	}



    /// <summary>
    /// A repeat pickup replaces that type's effect instead of stacking one more. Stamina gets a
    /// one-shot effect and never enters _effects, so only Boost, Magnet and Invisible are
    /// reparented here.
    /// </summary>
    public void pickPowerup(PowerupsController.PowerupType powerupType)
    {
		if(_effects.ContainsKey(powerupType))
			removePowerupEffect(powerupType);

        audio.PlayOneShot(audioPickPowerup);
	    GameObject go = GameObject.Instantiate(effect_pickPowerup, transform.position, transform.rotation) as GameObject;
	    go.transform.parent = transform;

		switch(powerupType)
		{
		    case PowerupsController.PowerupType.Boost:
			    _effects[powerupType] = GameObject.Instantiate(effect_boost, transform.position, transform.rotation) as EffectParticle;
			    break;
		    case PowerupsController.PowerupType.Magnet:
			    _effects[powerupType] = GameObject.Instantiate(effect_magnet, transform.position, transform.rotation) as EffectParticle;
			    break;
		    case PowerupsController.PowerupType.Invisible:
                _effects[powerupType] = GameObject.Instantiate(effect_invisible, transform.position, transform.rotation) as EffectParticle;
			    break;
			
			case PowerupsController.PowerupType.Stamina:
				GameObject g = GameObject.Instantiate(effect_pickStamina, transform.position, transform.rotation) as GameObject;
				g.transform.parent = transform;
				break;
		}

		if(_effects.ContainsKey(powerupType))
		   	_effects[powerupType].transform.parent = transform;
	}

	/// <summary>
	/// Safe to call when the type has no entry. An entry whose object is already gone is just
	/// removed.
	/// </summary>
	void removePowerupEffect(PowerupsController.PowerupType powerupType){
		if(_effects.ContainsKey(powerupType)){
			if(_effects[powerupType] != null)
				Destroy(_effects[powerupType].gameObject);
			_effects.Remove(powerupType);
		}
	}

	/// <summary>
	/// Covers every type pickPowerup stores in _effects.
	/// </summary>
	void removeAllPowerupEffects()
    {
		removePowerupEffect(PowerupsController.PowerupType.Invisible);
		removePowerupEffect(PowerupsController.PowerupType.Magnet);
		removePowerupEffect(PowerupsController.PowerupType.Boost);
	}

	/// <summary>
	/// Above a projector height of 2.8 the shadow scale is orgShadowSize times a factor that falls
	/// with height. Example: height 4.2 gives (1 - 1.4 / 2.8) × 6.5 = 3.25, and 5.6 or more gives
	/// 0. The plane always sits at y 0.85 under the pivot.
	/// </summary>
	void updateShadow(){
		// If the Depth of character is higher than 2.8f,
        float currHeight = shadowProjector.transform.position.y;
		GameObject pivot = charPivotPoint==null?shadowPlane:charPivotPoint;
        if (currHeight > 2.8f){
			float factor = (Mathf.Clamp((1f-(currHeight-2.8f)/2.8f), 0f, 1f))*_magicNumForProjection;
			shadowPlane.transform.localScale = new Vector3(orgShadowSize.x*factor, 1f, orgShadowSize.z*factor);
			shadowPlane.transform.position = new Vector3(pivot.transform.position.x, 0.85f, pivot.transform.position.z);
		}
		else{
			shadowPlane.transform.localScale = orgShadowSize;
			shadowPlane.transform.position = new Vector3(pivot.transform.position.x, 0.85f, pivot.transform.position.z);
		}

	}
	#endregion
	
	/// <summary>
	/// none means no hit; NoJumpGapOnlyJust and noLeanStumble only trip the player, and
	/// updateProgress treats every other value as a death reason.
	/// </summary>
	public enum playerCollisionResult
	{
		none,
		noTurn,
		noJumpObstacle,
		noJumpGap,
		noJumpGapAlmost,
		NoJumpGapOnlyJust,
		noLean,
		noLeanStumble,
		noDuck,
		hitBomb,
		caughtByMonster,
		noStamina
	}
	
	/// <summary>
	/// dying lasts until the death timeout runs out, and dead is final until reset or resurrect.
	/// </summary>
	public enum playerAction
	{
		running,
		jumping,
		sliding,
		stumble,
		dying,
		dead
	}
	
	/// <summary>
	/// updateProgress raises stateChange every live frame; newCell, playerStumbled and playerDied
	/// are raised by changeCell, stumble and the death timeout.
	/// </summary>
	public enum playerEventType
	{
		playerDied,
		CellMessage,
		stateChange,
		newCell,
		playerStumbled
	}
}
