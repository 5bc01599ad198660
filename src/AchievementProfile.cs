/*
 * Holds one achievement's id, type, target, reward and hidden flag, filled by loadProfiles.
 */
using UnityEngine;

public class AchievementProfile
{
	public string id;
	public AchievementDataType type;
	public float achievementValue;
	public Values.RewardDataType rewardType;
	public int rewardValue;
	public bool isHidden;

	public AchievementProfile()
	{
	}
}
