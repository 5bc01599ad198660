/*
 * Serializable record for one daily mission: what is counted, the target, its class level and the
 * reward it pays.
 */
using UnityEngine;

[System.Serializable]
public class DailyMissionProfile {
	public string id;
	public DailyMissionDataType missionType;
	public float missionMaxValue;
	
	public Values.RewardDataType rewardType;
	public int rewardValue;
	public int classLv;
	public string info;
	
	public DailyMissionProfile () {} //constructor for serialize
	
	/// <summary>
	/// Leaves id and info unset.
	/// </summary>
	public DailyMissionProfile (DailyMissionDataType dailyMissiontype, float maxValue, int classLv){
		this.missionType = dailyMissiontype;
		this.missionMaxValue = maxValue;
		this.classLv = classLv;
		getRewardInfo();
	}
	
	/// <summary>
	/// The reward type is always GiftPoint. Class levels 1, 2 and 3 pay 100, 200 and 350, and any
	/// other level leaves rewardValue as it was.
	/// </summary>
	public void getRewardInfo () {		
		rewardType = Values.RewardDataType.GiftPoint;
		switch (classLv){
			case 1:
				rewardValue = 100;
				break;
			case 2:
				rewardValue = 200;
				break;
			case 3:
				rewardValue = 350;
				break;
			default:
				break;		
		}
	}
}
