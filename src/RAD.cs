/*
 * Holds the remote account values. Sensitive numbers such as exp, level, gold, gems, hearts and
 * the game-session counters are kept beside a hash of their text joined with a marker and the
 * encryption password. Each setter recomputes the hash, and each getter verifies it before
 * returning, calling handleError on a mismatch. The hash dictionaries for game-session data are
 * private and are filled only by init, which must run once on each instance before those getters
 * are used.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class RAD {
	
	public DateTime dailyMissionDate;
	[System.Xml.Serialization.XmlIgnore]
	public List< KeyValuePair<string, bool> > dailyMissionProgress = new List<KeyValuePair<string, bool>>();
	// XmlSerializer writes a KeyValuePair empty: the missions, unique ids in their order, are saved through this.
	public SerializableDictionary<string, bool> _dailyMissionProgress {
		// The getter builds a new dictionary on each read, and the setter copies its pairs back
		// into the list; duplicate mission ids make Add throw.
		get { SerializableDictionary<string, bool> d = new SerializableDictionary<string, bool>(); foreach (KeyValuePair<string, bool> p in dailyMissionProgress) d.Add(p.Key, p.Value); return d; }
		set { dailyMissionProgress = new List<KeyValuePair<string, bool>>(value); }
	}
	public double nextDayTime; // serialization problem
	public byte fr_bt; // free boost
	public byte fr_e2; // free exp2
	public byte fr_rb; // free full revive
	public byte fr_wg; // free wing

	private int _exp;
	private string _exph;

	public int exp {
		get {
			return verifyAndGet (_exp, _exph);
		}
		set {
			setAndSetH(ref _exp, ref _exph, value);
		}
	}

	private int _lvl;
	private string _lvlh;

	public int lvl { 
		get {
			return verifyAndGet (_lvl, _lvlh);
		}
		set {
			setAndSetH(ref _lvl, ref _lvlh, value);
		}
	}

	private int _gold;
	private string _goldsh;

	public static event System.Action<int> OnGoldSubtractedDelegate;

	/// <summary>
	/// diff is old minus new, so only decreases raise the event, e.g. 500 to 320 reports 180. The
	/// old value is read raw, without verification.
	/// </summary>
	public int gold {
		get {
			return verifyAndGet (_gold, _goldsh);
		}
		set {
			int diff = _gold - value;
			if(diff > 0 && OnGoldSubtractedDelegate != null)
				OnGoldSubtractedDelegate( diff );
			setAndSetH (ref _gold, ref _goldsh, value);
		}
	}
	
	private int _goldSpent;
	private string _goldSpentSh;
	
	public int goldSpent {
		get {
			return verifyAndGet (_goldSpent, _goldSpentSh);
		}
		set {
			setAndSetH (ref _goldSpent, ref _goldSpentSh, value);
		}
	}

	private int _gems;
	private string _gemsh;

	public int gems {
		get {
			return verifyAndGet (_gems, _gemsh);
		}
		set {
			setAndSetH(ref _gems, ref _gemsh, value);
		}
	}

    public SerializableDictionary<GameSessionDataType, int> _totalGameSessionData = new SerializableDictionary<GameSessionDataType, int>();
	private Dictionary<GameSessionDataType, string> _totalGameSessionDatah = new Dictionary<GameSessionDataType, string>();

	/// <summary>
	/// The indexers throw KeyNotFoundException for a type that init has not added.
	/// </summary>
	public int getTotalGameSessionData( GameSessionDataType type ) {
		return verifyAndGet (_totalGameSessionData[type], _totalGameSessionDatah[type]);
	}
	
	public void addTotalGameSessionData( GameSessionDataType type, int toAdd ) {
		int newVal = getTotalGameSessionData( type ) + toAdd;
		_totalGameSessionData[type] = newVal;
		_totalGameSessionDatah[type] = getH( newVal.ToString() );
	}

	public SerializableDictionary<GameSessionDataType, DateTime> _dailyTotalGameSessionDataDate = new SerializableDictionary<GameSessionDataType, DateTime>();
	private Dictionary<GameSessionDataType, string> _dailyTotalGameSessionDataDateh = new Dictionary<GameSessionDataType, string>();

	public DateTime getDailyTotalGameSessionDataDate( GameSessionDataType type ) {
		return verifyAndGet( _dailyTotalGameSessionDataDate[type], _dailyTotalGameSessionDataDateh[type]);
	}

	public void setDailyTotalGameSessionDataDate( GameSessionDataType type, DateTime date ) {
		_dailyTotalGameSessionDataDate[type] = date;
		_dailyTotalGameSessionDataDateh[type] = getH( date.ToString() );
	}
	
    public SerializableDictionary<GameSessionDataType, int> _dailyTotalGameSessionData = new SerializableDictionary<GameSessionDataType, int>();
	private Dictionary<GameSessionDataType, string> _dailyTotalGameSessionDatah = new Dictionary<GameSessionDataType, string>();
	
	/// <summary>
	/// Returns 0 when the stored date is not the same calendar day as the cached time, so daily
	/// counters reset lazily.
	/// </summary>
	public int getDailyTotalGameSessionData( GameSessionDataType type ) {
		DateTime now = TimeController.Instance.getCurrentDateTimeFromCache();
		DateTime then = getDailyTotalGameSessionDataDate( type );

		if(now.Year != then.Year || now.Month != then.Month || now.Day != then.Day)
			return 0;
		return verifyAndGet( _dailyTotalGameSessionData[type], _dailyTotalGameSessionDatah[type] );
	}
	
	/// <summary>
	/// Starts from 0 on a new day, e.g. 7 stored yesterday plus 3 gives 3, then stamps today's
	/// date.
	/// </summary>
	public void addDailyTotalGameSessionData( GameSessionDataType type, int toAdd ) {
		int newVal = getDailyTotalGameSessionData( type ) + toAdd;
		_dailyTotalGameSessionData[type] = newVal;
		_dailyTotalGameSessionDatah[type] = getH( newVal.ToString() );
		setDailyTotalGameSessionDataDate( type, TimeController.Instance.getCurrentDateTimeFromCache() );
	}

	/// <summary>
	/// ga starts empty until filled, so getOwnedIds skips it; an index past an array's length
	/// throws. c (components) and ps (companions) hold a level by number, as p does.
	/// </summary>
	public byte[] ga = new byte[] { };
	/// <summary>
	/// Each array holds a level per index, 32 entries, with 0 meaning not owned.
	/// </summary>
	public byte[] c = new byte[32];
	public byte[] ps = new byte[32];
	public byte[] p = new byte[32];
	public byte[] e = new byte[32];
	public byte[] sk = new byte[32];
	public byte[] sk2 = new byte[32];
	public bool[] se = new bool[4];
	public string charID = "p_01_01";
	public string compID = string.Empty;
	public string equID = string.Empty;
	public byte[] s = new byte[32];
	public byte[] s_1 = new byte[32];
	public byte[] s_2 = new byte[32];
	
	/*** gift ***/
	public int _gf_pt;
	public byte[] gf_lmt = new byte[5];
	public double gf_rstTime;
	public double gf_l_rstTime; // for use when gift_limit_reset failed.
	public int gf_day_accum;
	public int gf_pt_today;
	/*** gift end ***/

	public byte inv; // invitations
	public int eng_snt; // energy sent
	
	public string version = "0.7"; // android free purchase programming reason
	
	public byte[] cs = new byte[8];
	public int bestScore; //발렌타인 점수 임시저장

	private string _heartsh;
	private int _hearts;
	public int hearts { 
		get {
			return verifyAndGet( _hearts, _heartsh );
		}
		
		set {
			setAndSetH( ref _hearts, ref _heartsh, value );
		}
	}

	private string _heartRegenTimeh;
	private double _heartRegenTime;
	public double heartRegenTime {
		get {
			return verifyAndGet( _heartRegenTime, _heartRegenTimeh );
		}
		
		set {
			setAndSetH( ref _heartRegenTime, ref _heartRegenTimeh, value );
		}
	}

	private string _rewardedAchievementIdsh;
	private string _rewardedAchievementIds = string.Empty;
	public string rewardedAchievementIds {
		get {
			return verifyAndGet( _rewardedAchievementIds, _rewardedAchievementIdsh );
		}
		
		set {
			setAndSetH( ref _rewardedAchievementIds, ref _rewardedAchievementIdsh, value );
		}
	}

	/// <summary>
	/// Unlike the hashed values, gift points are stored and returned without any check.
	/// </summary>
	public int gf_pt {
		get {
			return this._gf_pt;
		}
		
		set {
			this._gf_pt = value;
		}
	}

	public List<MailData> mailDataList = new List<MailData>(); // valentine

	/// <summary>
	/// Rebuilds every hash from the current raw values and adds any missing session type with 0 or
	/// a default date. Dictionary.Add throws on duplicate keys, so a second call on the same
	/// instance throws.
	/// </summary>
	public void init() {
		_exph = getH( _exp.ToString() );
		_gemsh = getH( _gems.ToString() );
		_lvlh = getH( _lvl.ToString() );
		_goldsh = getH( _gold.ToString() );
		_goldSpentSh = getH( _goldSpent.ToString() );
		_rewardedAchievementIdsh = getH( _rewardedAchievementIds );
		_heartsh = getH( _hearts.ToString() );
		_heartRegenTimeh = getH( _heartRegenTime.ToString() );

		{
			GameSessionDataType[] gamesessionTypes = (GameSessionDataType[])Enum.GetValues( typeof( GameSessionDataType ) );
			foreach(GameSessionDataType type in gamesessionTypes) {
				if(!_totalGameSessionData.ContainsKey( type )) {
					_totalGameSessionData.Add ( type, 0 );
				}
				_totalGameSessionDatah.Add(type, getH( _totalGameSessionData[type].ToString() ));
			}
		}
		
		{
			GameSessionDataType[] gamesessionTypes = (GameSessionDataType[])Enum.GetValues( typeof( GameSessionDataType ) );
			foreach(GameSessionDataType type in gamesessionTypes) {
				if(!_dailyTotalGameSessionData.ContainsKey( type )) {
					_dailyTotalGameSessionData.Add ( type, 0 );
				}
				_dailyTotalGameSessionDatah.Add(type, getH( _dailyTotalGameSessionData[type].ToString() ));
			}
		}

		{
			GameSessionDataType[] gamesessionTypes = (GameSessionDataType[])Enum.GetValues( typeof( GameSessionDataType ) );
			foreach(GameSessionDataType type in gamesessionTypes) {
				if(!_dailyTotalGameSessionDataDate.ContainsKey( type )) {
					_dailyTotalGameSessionDataDate.Add ( type, new DateTime() );
				}
				_dailyTotalGameSessionDataDateh.Add(type, getH( _dailyTotalGameSessionDataDate[type].ToString() ));
			}
		}
	}
	
	public override string ToString() {
		return 
			"Exp: " + exp   +
			"\nLvl: " + lvl  +
			"\nGold: " + gold +
			"\nGems: " + gems +
			"\nE: " + ByteArrayToString (e) +
			"\nP: " + ByteArrayToString (p) +
			"\nS1: " + ByteArrayToString (sk) + 
			"\nS2: " + ByteArrayToString (sk2) + 
			"\nSE: " + BoolArrayToString (se) +
			"\nCharID: " + charID +
			"\nEquID: " + equID +
			"\nNextDayTime: " + nextDayTime +
			"\nFree boost: " + fr_bt +
			"\nFree Exp2: " + fr_e2 +
			"\nFree RB: " + fr_rb +
			"\nFree Wing: " + fr_wg +
			"\nS: " + ByteArrayToString(s) +
			"\nS1: " + ByteArrayToString(s_1) +
			"\nS2: " + ByteArrayToString(s_2) +
			"\nGift Points: " + gf_pt +
			"\nGift Limits: " + ByteArrayToString(gf_lmt) +
			"\nGift Next: " + gf_rstTime +
			"\nGift Ranking Next: " + gf_l_rstTime +
			"\nInvites: " + inv +
			"\nEnergy Sent: " + eng_snt +
			"\nCS: " + ByteArrayToString (cs) +
			"\nVersion: " + version +
            "\nGold Spent: " + goldSpent +
			"\nRewarded Achievements: " + rewardedAchievementIds +
			"\nHearts: " + hearts +
			"\nHeart Time: " + heartRegenTime
				;
	}
	
	// i -> s
	public static string IntArrayToString(int[] ia) {
		// The digit helpers join values without separators, e.g. {1, 12} gives "112".
		string returns = string.Empty;
		for(int i = 0; i < ia.Length; i++)
			returns += ia[i].ToString ();
		return returns;
	}
	
	// i -> s
	public static string BoolArrayToString(bool[] ia) {
		string returns = string.Empty;
		for(int i = 0; i < ia.Length; i++)
			returns += ia[i] ? "1" : "0";
		return returns;
	}

	// i -> s
	public static string ByteArrayToString( byte[] ia ) {
		string returns = string.Empty;
		for(int i = 0; i < ia.Length; i++)
			returns += ia[i].ToString ();
		return returns;
	}

	/// <summary>
	/// The hash covers the ToString text of the value, so equal texts give equal hashes.
	/// </summary>
	private void setAndSetH<T>( ref T toBeSet, ref string hToBeSet, T value ) {
		toBeSet = value;
		hToBeSet = getH( toBeSet.ToString() );
	}

	/// <summary>
	/// Returns the value only when its hash matches; default(T) is reached only if handleError
	/// returns.
	/// </summary>
	private T verifyAndGet<T>( T toBeGet, string toMatch ) {
		if(verifyH( toBeGet.ToString(), toMatch ))
			return toBeGet;
		else
			handleError ();

		return default(T);
	}
	
	private void handleError() {
		// USE THIS when hacking found!
		List<int> crashList = null;
		crashList.Remove(1);
		Application.Quit ();
	}

	private string getH( string input ) {
		return Util.GetHash( getCText( input ) );
	}

	private bool verifyH( string input, string h ) {
		return Util.VerifyHash( getCText( input ), h );
	}

	/// <summary>
	/// The hashed text is the value text, the "_cH_" marker and the password, e.g. 120 becomes
	/// "120_cH_" followed by the password.
	/// </summary>
	private string getCText( string input ) {
		return input + "_cH_" + LocalSaveConfig.GetEncryptionPW();
	}
}
