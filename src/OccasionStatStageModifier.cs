/*
 * Describes a stage modifier that switches on now and then. Each call to AddModifier appends one
 * type, slot and value at the same index across three parallel lists. SetRefreshValues sets the
 * timing. Construct builds a GameObject under the stage controller and hands it an
 * OccasionStatStageModifierMono, which carries out the modifier at runtime.
 */
using UnityEngine;
using System.Collections.Generic;

public class OccasionStatStageModifier : StageModifier
{
	public static string name = "ossm";

	private float _maxDuration;
	/// <summary>
	/// Index i of _types, _slots and _values together forms one modifier entry, so all three lists
	/// must stay the same length.
	/// </summary>
	private List<StageStatType> _types = new List<StageStatType>();
	private List<int> _slots = new List<int>();
	private List<float> _values = new List<float>();
	/// <summary>
	/// Defaults of 1 apply if SetRefreshValues is never called, while _maxDuration stays 0.
	/// </summary>
	private float _chance = 1f;
	private float _refreshTime = 1f;

	public void AddModifier(StageStatType type, int slot, float value)
	{
		_types.Add(type);
		_slots.Add(slot);
		_values.Add(value);
	}

	public void SetRefreshValues(float refreshTime, float chance, float maxDuration)
	{
		_refreshTime = refreshTime;
		_chance = chance;
		_maxDuration = maxDuration;
	}

	public override GameObject Construct ()
	{
		GameObject mono = new GameObject(ID + " - " + name);
		mono.transform.parent = StageController.GetInstance().transform;
		// The mono copies these lists in init, so later AddModifier calls do not change an object
		// that has already been built.
		mono.AddComponent<OccasionStatStageModifierMono>().init(ID, _types, _slots, _values, _refreshTime, _chance, _maxDuration);
		
		return mono;
	}
}
