// A plain stand-in for the Propeller tournament SDK: no tournament service here. Launch logs; a count sync sets the
// scene's PropellerExample (if any) to "0" challenges.
using UnityEngine;

public static class PropellerSDK
{
	public static void SyncChallengeCounts()
	{
		PropellerExample example = PropellerExample.GetInstance();
		if (example != null)
			example.challengeCount = "0";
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
