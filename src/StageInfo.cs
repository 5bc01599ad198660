using UnityEngine;

/// <summary>
/// Stage info.
/// Description
/// -----------
/// Info data regarding a stage
/// </summary>
[SerializeField]
public class StageInfo {
	/// <summary>
	/// ID of the stage
	/// </summary>
	public string ID;
	/// <summary>
	/// score value of stage 
	/// </summary>
	public float scoreVal;
	/// <summary>
	/// Multiplier of the stage
	/// </summary>
	public int multiplier;
	/// <summary>
	/// Reward of completing the stage in gems 
	/// </summary>
	public int gemReward;

	/// <summary>
	/// A parameterless constructor is kept for XML deserialization of the stage list.
	/// </summary>
	public StageInfo() {
	}
	/// <summary>
	/// scoreVal, multiplier and gemReward are plain data and are read by other code. The multiplier
	/// values of cleared stages are summed in getMultiplier.
	/// </summary>
	public StageInfo(string ID, float scoreVal, int mul, int reward) {
		this.ID = ID;
		this.scoreVal = scoreVal;
		this.multiplier = mul;
		this.gemReward = reward;
	}
}
