/*
 * Plays background music, sound effects and coin pickups through three audio sources, and drives
 * music pitch and crossfades from game events. Handlers registered in Awake only set targets and
 * flags such as _nextMusic, goalPitch and _musicLerp. Update then runs the fade-out, the fade-in
 * and the pitch easing each frame. A fade-out ends by loading _nextMusic and handing over to the
 * fade-in, which raises the volume to the player's music setting. Clips are looked up by ID in
 * AudioContainer, and the last instance to wake is exposed through GetInstance.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class AudioController : MonoBehaviour {
#region Vars
	// prop
	public bool setPitchContinuously = false;
	public bool setPitchProgressively = false;
	public bool setPitchPerStage = false;
	public bool SetPitchContinuously
	{
		set
		{
			setPitchContinuously = value;
		}
		get
		{
			return setPitchContinuously;
		}
	}
	public bool SetPitchProgressively
	{
		set
		{
			setPitchProgressively = value;
		}
		get
		{
			return setPitchProgressively;
		}
	}
	public bool SetPitchPerStage
	{
		set
		{
			setPitchPerStage = value;
		}
		get
		{
			return setPitchPerStage;
		}
	}
	public float maxPitchChangePerProgress = 0.2f;
	public float maxPitch = 1.5f;
	public float MaxPitch
	{
		set
		{
			maxPitch = value;
		}
		get
		{
			return maxPitch;
		}
	}
	public float pitchLerp = 25f;
	public float PitchLerp
	{
		set
		{
			pitchLerp = value;
		}
		get
		{
			return pitchLerp;
		}
	}
	/// <summary>
	/// Target pitch that Update eases bgmAudio toward; 1 is normal speed.
	/// </summary>
	private float goalPitch = 1f;
	
	// audio source
	public AudioSource bgmAudio = null;
	public AudioSource coinAudio = null;
	public AudioSource seAudio = null;

    public string titleMusic = string.Empty;
    public string charShopMusic;
    
    public float menuMusicLerp = 3;
    public float gameMusicLerp = 1;
	private float _musicLerp = 1;
	
	/// <summary>
	/// Seconds left before the coin pitch drops back to 1.
	/// </summary>
	private float _coinPitchReset = 0;

	// private
	private float progress = 0;		// per 1f

    private bool _isFadingOutMusic;
    private bool _isFadingInMusic;
    private int _nextThemeMusicIndex = 0;
    private string _nextMusic;

	private static AudioController _instance;
#endregion
	
#region Unity LifeCycle
	void Awake()
	{
		_instance = this;

		// register events
		GameController.OnPrepareRun += onPrepareRun;
        RoadController.OnEnteredNewTheme += onThemeChangeCompleted;
		GameController.OnGameStateChanged += onGameStateChanged;
		CoinController.CoinEvent += coinEvent;
		
		PlayerData.OnMusicVolumeChanged += OnMusicVolumeChanged;
		PlayerData.OnSoundVolumeChanged += OnSoundVolumeChanged;

		// Keeps this object, and so the music, alive across scene loads.
		DontDestroyOnLoad(transform.gameObject);
	}
	
	void OnDestroy()
	{
		// unregister events
		GameController.OnPrepareRun -= onPrepareRun;
        RoadController.OnEnteredNewTheme -= onThemeChangeCompleted;
		GameController.OnGameStateChanged -= onGameStateChanged;
		CoinController.CoinEvent -= coinEvent;

		PlayerData.OnMusicVolumeChanged -= OnMusicVolumeChanged;
		PlayerData.OnSoundVolumeChanged -= OnSoundVolumeChanged;
	}

	private void OnMusicVolumeChanged(float volume)
	{
		bgmAudio.volume = volume;
	}

	private void OnSoundVolumeChanged(float volume)
	{
		seAudio.volume = volume;
		coinAudio.volume = volume;
	}

	void Start()
	{
		// default value
		bgmAudio.volume = PlayerData.settingsMusicVolume;
		// Relies on AudioContainer having filled its tables in Awake, which Unity runs before any
		// Start in the scene; an unknown ID sets the clip to null.
		bgmAudio.clip = AudioContainer.getMusic(titleMusic);
		bgmAudio.Play();
		
		seAudio.volume = PlayerData.settingsSoundVolume;
		coinAudio.volume = PlayerData.settingsSoundVolume;
	}
	
	void Update()
	{
        fadeOutMusic();
        fadeInMusic();

        // Fades keep running without a GameController, but pitch changes and the coin pitch reset
        // need one.
        if (GameController.GetInstance() == null)
		{
			return;
		}

		if(setPitchContinuously&&GameController.GetCurrentGameState() == GameController.gameState.playing)
		{
			// Maps player speed linearly onto pitch, so playerSpeedStart gives 1 and
			// playerSpeedMax gives maxPitch. For example, with start 10, max 30, speed 20 and
			// maxPitch 1.5: 1 - 10/20 = 0.5, so the goal is 1 + 0.5*0.5 = 1.25.
			goalPitch = 1f + (maxPitch-1f)*(1f - (GlobalSettings.GetInstance().playerSpeedMax - GameController.GetInstance().getCurrentPlayer().playerSpeed)/(GlobalSettings.GetInstance().playerSpeedMax-GlobalSettings.GetInstance().playerSpeedStart));
		}else if(setPitchProgressively&&bgmAudio.isPlaying)
		{
			// Adds this frame's share of the clip's playing time at the current pitch, so progress
			// passes 1 about once per loop of the clip, and the pitch steps only then.
			progress += Time.deltaTime/(bgmAudio.clip.length / bgmAudio.pitch);
			if(progress>1)
			{
				progress--;
				if(GameController.GetCurrentGameState() == GameController.gameState.playing)
				{
					goalPitch = 1f + (maxPitch-1f)*(1f - (GlobalSettings.GetInstance().playerSpeedMax - GameController.GetInstance().getCurrentPlayer().playerSpeed)/(GlobalSettings.GetInstance().playerSpeedMax-GlobalSettings.GetInstance().playerSpeedStart));
					// Caps each step so pitch stays at 1 or above and rises at most
					// maxPitchChangePerProgress above the current pitch, e.g. from 1.0 to no more
					// than 1.2.
					goalPitch = Mathf.Clamp(goalPitch,1f,bgmAudio.pitch+maxPitchChangePerProgress);
				}
			}
		}
		
		if(bgmAudio.pitch != goalPitch&&bgmAudio.isPlaying)
		{
			// The 0.001 factor makes the easing slow: with pitchLerp 25 at 60 fps, each frame
			// closes about 0.04% of the gap.
			bgmAudio.pitch = Mathf.Lerp(bgmAudio.pitch, goalPitch, Time.deltaTime*0.001f*pitchLerp);
		}
		
		if(_coinPitchReset>0)
		{
			_coinPitchReset -= Time.deltaTime;
			// Coins picked up less than 0.7 s apart keep the raised pitch; a longer gap returns it
			// to 1.
			if(_coinPitchReset<=0)
			{
				coinAudio.pitch = 1;
			}
		}
	}

    private void fadeOutMusic()
    {
        if (!_isFadingOutMusic)
            return;

        // Eases down only until the volume reaches 0.1, then cuts to silence.
        if (bgmAudio.volume > .1f)
        { 

			bgmAudio.volume = Mathf.Lerp(bgmAudio.volume, 0, Time.deltaTime * _musicLerp);
		}
		else
        {
			// With no next track, the fade simply ends in silence.
			if(!string.IsNullOrEmpty(_nextMusic)) 
			{
				bgmAudio.clip = AudioContainer.getMusic(_nextMusic);
				bgmAudio.Play();
				_isFadingInMusic = true;
			}
			
			_isFadingOutMusic = false;
			bgmAudio.volume = 0;
			// This stops the clip that was just started; fadeInMusic runs next in the same Update,
			// sees it is not playing and restarts it from volume 0.
			bgmAudio.Stop();
        }
    }

    private void fadeInMusic()
    {
        if (!_isFadingInMusic)
            return;

		if(!bgmAudio.isPlaying)
		{
			bgmAudio.Play();
		}

		float maxVolume = PlayerData.settingsMusicVolume;
        // Lerp only approaches the target, so easing stops within 0.01 of it and then snaps to the
        // exact value.
        if (bgmAudio.volume <= maxVolume - .01f)
        {
			bgmAudio.volume = Mathf.Lerp(bgmAudio.volume, maxVolume, Time.deltaTime * _musicLerp);
        }
		else
		{
			bgmAudio.volume = maxVolume;
			_isFadingInMusic = false;
		}
    }

    private void onPrepareRun()
    {
		// A new run cancels any fade and starts the theme's music at once, at full setting volume
		// and normal pitch.
		_isFadingInMusic = false;
		_isFadingOutMusic = false;
		bgmAudio.pitch = 1;
		goalPitch = 1;
		progress = 0;
		_musicLerp = gameMusicLerp;
		bgmAudio.volume = PlayerData.settingsMusicVolume;
		bgmAudio.clip = AudioContainer.getMusic(RoadController.GetInstance().getCurrentTheme().BGM);
		bgmAudio.Play();
    }

    private void onGameStateChanged(GameController.gameState lastGameState, GameController.gameState currentGameState)
    {
        if (currentGameState == GameController.gameState.menu)
        {
			_musicLerp = menuMusicLerp;
            // This only reacts to entering the menu while another clip is playing. The clip's name
            // is compared with an ID, so IDs must match clip names, as ResetAllNames sets them.
            if (bgmAudio.clip != null && bgmAudio.clip.name != titleMusic)
            {
                _isFadingInMusic = false;
                _isFadingOutMusic = true;

                if (!string.IsNullOrEmpty(titleMusic))
                {
                    _nextMusic = titleMusic;
                }
            }
        }
    }

    private void onThemeChangeCompleted(string themeName)
    {
        var roadTheme = RoadController.GetInstance().getRoadTheme(themeName);
        if (roadTheme == null)
            return;

        // Fades over only when the theme's BGM differs from the clip now playing.
        if (bgmAudio.clip == null || roadTheme.BGM != bgmAudio.clip.name)
        {
            _nextMusic = roadTheme.BGM;
            _isFadingOutMusic = true;
            _isFadingInMusic = false;
        }

		// With per-stage pitch, the target is set once on entering each theme, and Update then
		// eases toward it.
		if(setPitchPerStage) 
		{
			goalPitch = 1f + (maxPitch-1f)*(1f - (GlobalSettings.GetInstance().playerSpeedMax - GameController.GetInstance().getCurrentPlayer().playerSpeed)/(GlobalSettings.GetInstance().playerSpeedMax-GlobalSettings.GetInstance().playerSpeedStart));
		}
	}
#endregion

#region Public Methods
	public static AudioController GetInstance()
	{
		return _instance;
	}
	
	public void PlaySE(string name)
	{
		seAudio.PlayOneShot(AudioContainer.getAudioClip(name));
	}
#endregion

#region Coin Sound
	private void coinEvent(CoinController.CoinValue coinValue, Vector3 worldPos)	// pitch increase when coin picked up in quick succession
	{
		// Pitch rises before the clip plays, so three quick coins play at 1.05, 1.10 and 1.15,
		// with a cap of 3.
		_coinPitchReset = 0.7f;
		if(coinAudio.pitch<3) coinAudio.pitch += 0.05f;
		
		coinAudio.PlayOneShot(AudioContainer.getAudioClip("game_coin"));
	}
#endregion
}
