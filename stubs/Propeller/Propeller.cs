// A plain stand-in for the Propeller tournament SDK: no tournament service here. Launch logs; a count sync sets the
// scene's PropellerExample (if any) to PropellerSDK.ChallengeCount challenges (0 unless a test or the host sets it).
using UnityEngine;

public static class PropellerSDK
{
	/// <summary>Challenges waiting for the player on the service: none unless a test or the host sets some.</summary>
	public static int ChallengeCount;

	public static void SyncChallengeCounts()
	{
		PropellerExample example = PropellerExample.GetInstance();
		if (example != null)
			example.challengeCount = ChallengeCount.ToString();
	}
}

/// <summary>The SDK's sample component that a scene may carry; GetInstance is null unless the scene has one.</summary>
public class PropellerExample : MonoBehaviour
{
	private static PropellerExample _instance;

	public string challengeCount = "0";

	public static PropellerExample GetInstance()
	{
		return _instance;
	}

	void Awake()
	{
		_instance = this;
	}

	void OnDestroy()
	{
		if (_instance == this)
			_instance = null;
	}

	public void Launch()
	{
		Debug.Log("Propeller: launch (no tournament service here)");
	}
}
