/*
 * Serializable settings holding one path string for daily reward info.
 */
using UnityEngine;

[System.Serializable]
public class DailyRewardControllerConfig {
    public string infoFile = "settings.unity3d/daily_reward_info";
}
