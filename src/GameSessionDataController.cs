using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Counts the session's data (distance, coins and pick-ups, draws, hearts sent...) until a flush adds the
/// counts to RAD's totals and today's totals and clears them.
/// </summary>
public class GameSessionDataController : MonoBehaviour {

	public static Action OnGameSessionDataFlushedToPermanentSave;

	private static GameSessionDataController _instance;

	private Dictionary<GameSessionDataType, int> sessionData = new Dictionary<GameSessionDataType, int>();

	public static GameSessionDataController GetInstance() {
		return _instance;
	}

	void Awake() {
		_instance = this;
		DontDestroyOnLoad(this);
	}

	public void incrementData(GameSessionDataType type, int amount = 1) {
		int current;
		sessionData.TryGetValue(type, out current);
		sessionData[type] = current + amount;
	}

	public void setData(GameSessionDataType type, int value) {
		sessionData[type] = value;
	}

	public void flushSessionDataToPermanentSave() {
		RAD data = KakaoController.Instance.R_data;
		foreach (KeyValuePair<GameSessionDataType, int> kv in sessionData) {
			data.addTotalGameSessionData(kv.Key, kv.Value);
			data.addDailyTotalGameSessionData(kv.Key, kv.Value);
		}
		sessionData.Clear();

		if (OnGameSessionDataFlushedToPermanentSave != null)
			OnGameSessionDataFlushedToPermanentSave();
	}
}
