/*
 * Serializable defaults: resource folder paths, an item limit, a timeout, and a length string.
 */
using System;

using UnityEngine;
using UnityEngine.Internal;

[Serializable]
public class GameControllerConfig
{
	
	public string playerResPath = "Characters/";
	public string chaserResPath = "Characters/";
	public int maxItems = 9;
	public float deathTimeoutWithRes = 10.0f;
	public string jsonLength = "17";
}
