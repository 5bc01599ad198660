/*
 * Serializable setting holding the path of the stage reward info file.
 */
using UnityEngine;

[System.Serializable]
public class StageRewardControllerConfig {
	public string infoFile = "settings.unity3d/stage_reward_info";
}
