using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Front of the Kakao game SDK (the game's server) and holder of the account data: R_data (RAD) and
/// R_public_data (RADP), read from the local files named by AccountController's radFileName and radpFileName
/// when first used, or made fresh when there is none. AccountController writes them back after each save.
/// </summary>
public class KakaoController : MonoBehaviour {

	public delegate void delegateFailedCallback(string status, string message);

	public static KakaoController Instance { get; private set; }

	private RAD _rData;
	private RADP _rPublicData;

	/// <summary>
	/// First used after every Awake, so after AccountController has set the encryption password that
	/// RAD.init hashes with.
	/// </summary>
	public RAD R_data {
		get {
			if (_rData == null)
				loadUserData();
			return _rData;
		}
	}

	public RADP R_public_data {
		get {
			if (_rPublicData == null)
				loadUserData();
			return _rPublicData;
		}
	}

	void Awake() {
		Instance = this;
		DontDestroyOnLoad(this);
	}

	void loadUserData() {
		AccountControllerConfig config = AccountController.GetInstance()._config;

		if (_rData == null) {
			if (ES2.Exists(LocalSaveConfig.GetSavePath(config.radFileName), LocalSaveConfig.ES2Config))
				_rData = ESXMLSerializer.Deserialize<RAD>(config.radFileName);
			if (_rData == null) {
				// A new account: no heart due, no achievement rewarded.
				_rData = new RAD();
				_rData.heartRegenTime = 0d;
				_rData.rewardedAchievementIds = string.Empty;
				// It owns the character it starts with (charID), the first stage is open, and it starts at level 1.
				_rData.p[Values.CharNum(_rData.charID)] = (byte)Values.CharLvl(_rData.charID);
				_rData.s[1] = 1;
				_rData.lvl = 1;
			}
			_rData.init();
		}

		if (_rPublicData == null) {
			if (ES2.Exists(LocalSaveConfig.GetSavePath(config.radpFileName), LocalSaveConfig.ES2Config))
				_rPublicData = ESXMLSerializer.Deserialize<RADP>(config.radpFileName);
			if (_rPublicData == null)
				_rPublicData = new RADP();
		}
	}

	/// <summary>
	/// Loads the user info (server time) from the server, then makes sure the account data is there. The
	/// data in memory is the newest copy (AccountController writes it to its files right after this), so it
	/// is kept; the files are read only when nothing is loaded yet. The second argument is not used.
	/// </summary>
	public IEnumerator ReloadUserData(delegateFailedCallback onFail, bool option, double timeout, Action onTimeout) {
		bool failed = false;
		bool timedOut = false;

		yield return StartCoroutine(request(KakaoNativeExtension.Instance.loadGameUserInfo,
			(status, message) => {
				failed = true;
				onFail(status, message);
			},
			timeout,
			() => {
				timedOut = true;
				onTimeout();
			}));

		if (!failed && !timedOut)
			loadUserData();
	}

	/// <summary>
	/// Loads the user info, then the leaderboard friends.
	/// </summary>
	public IEnumerator LoadGameInfo(Action<string, string> onFail) {
		bool failed = false;
		Action<string, string> fail = (status, message) => {
			failed = true;
			onFail(status, message);
		};

		yield return StartCoroutine(request(KakaoNativeExtension.Instance.loadGameUserInfo, fail, 0d, null));
		if (failed)
			yield break;

		yield return StartCoroutine(request((success, failure) => KakaoNativeExtension.Instance.loadLeaderboard("DEFAULT", success, failure), fail, 0d, null));
	}

	/// <summary>
	/// Sends a request and waits for its answer, or until timeout seconds (when above 0) have passed.
	/// </summary>
	IEnumerator request(Action<Action, Action<string, string>> send, Action<string, string> onFail, double timeout, Action onTimeout) {
		bool waiting = true;
		send(() => { waiting = false; }, (status, message) => {
			waiting = false;
			onFail(status, message);
		});

		float timer = 0f;
		while (waiting) {
			timer += Time.deltaTime;
			if (timeout > 0d && timer >= timeout) {
				onTimeout();
				yield break;
			}
			yield return null;
		}
	}
}
