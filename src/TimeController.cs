using UnityEngine;
using System;

/// <summary>
/// The game's clock in unix seconds: the server time from the Kakao user info (the device's UTC clock when
/// the server has given none), taken once and advanced by real time since. DateTimes it gives and takes are
/// local times.
/// </summary>
public class TimeController : MonoBehaviour {

	/// <summary>
	/// Raised in Start, after every Awake, so the listeners subscribed there hear it.
	/// </summary>
	public static Action OnTimeControllerReady;

	public static TimeController Instance { get; private set; }

	private static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

	private double cachedTime;
	private float cachedAt;

	void Awake() {
		Instance = this;
		DontDestroyOnLoad(this);

		if (KakaoGameUserInfo.Instance != null && KakaoGameUserInfo.Instance.server_time > 0)
			cachedTime = KakaoGameUserInfo.Instance.server_time;
		else
			cachedTime = ConvertToTimestamp(DateTime.UtcNow);
		cachedAt = Time.realtimeSinceStartup;
	}

	void Start() {
		if (OnTimeControllerReady != null)
			OnTimeControllerReady();
	}

	public double getCurrentTimeFromCache() {
		return cachedTime + (Time.realtimeSinceStartup - cachedAt);
	}

	public DateTime getCurrentDateTimeFromCache() {
		return UnixTimeStampToDateTime(getCurrentTimeFromCache());
	}

	/// <summary>
	/// True when a falls on an earlier day than b.
	/// </summary>
	public bool compareEarlyDateTime(DateTime a, DateTime b) {
		return a.Date < b.Date;
	}

	public static DateTime UnixTimeStampToDateTime(double unixTimeStamp) {
		return epoch.AddSeconds(unixTimeStamp).ToLocalTime();
	}

	/// <summary>
	/// A DateTime that is not marked UTC is taken as local time.
	/// </summary>
	public static double ConvertToTimestamp(DateTime value) {
		return (value.ToUniversalTime() - epoch).TotalSeconds;
	}

	/// <summary>
	/// The length of a period in seconds.
	/// </summary>
	public static double ConvertFromTimePeriod(int days, int hours, int minutes) {
		return days * 86400d + hours * 3600d + minutes * 60d;
	}
}
