/*
 * Holds tuning values for a stage controller. Being serializable lets Unity save and edit them
 * inside a component. Fields with no initializer start at 0, which makes those chances and bonuses
 * have no effect unless they are set.
 */
using System;
using UnityEngine;

[Serializable]
public class StageControllerConfig
{
	//Score
	public float distBasePerSec = 10f;
	/// <summary>
	/// Counted per second of play, in the same way as distBasePerSec.
	/// </summary>
	public float expBasePerSec = 10f;

	//Start Values
	public float distBase;
	public float expBase;

	public float csYBase = 5f;
	public float csRBase = 5f;
	public float csBBase = 5f;

	public float durInvBase = 100f;
	public float durResBase = 100f;
	public float durMgtBase = 100f;
	public float durBstBase = 100f;

	public float chanceObsIgnore;
	public float chanceCSpawnBase = 0.25f;
	public float boostAtDeathChance;
	public float addChanceC_B_base;
	public float addChanceC_R_base;
	public float addChanceBst_base;
	public float addChanceMgt_base;

	public float chanceAutoRes;
	public string infoFile = "settings.unity3d/stage_mod_info";

	public float bstUsableStartCD = 18f;
	public float wingActiveStartCD = 30f;
	public float wingUnusableStartCD = 50f;
	
	public float durCSBstBase = 1000f;
	public float boostTimeBase = 10f;
	
	public float distScoreUpdateSec = 5f;
	/// <summary>
	/// Applies only while hasMaxDist is true.
	/// </summary>
	public int maxDistBase = 10000;
	/// <summary>
	/// Used together with boostAtDeathChance, which starts at 0.
	/// </summary>
	public int boostAtDeathDist = 100;
	
	public bool hasMaxDist = true;

	public float goldYBase = 1f;
	public float goldRBase = 3f;
	public float goldBBase = 5f;
}
