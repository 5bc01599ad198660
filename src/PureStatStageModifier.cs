/*
 * Collects stat entries that are applied for a whole stage, with one activation chance for the
 * whole set. Construct attaches a PureStatStageModifierMono under the stage controller, and that
 * component rolls the chance once.
 */
using UnityEngine;
using System.Collections.Generic;

public class PureStatStageModifier : StageModifier 
{
	public static string name = "pssm";

	private List<StageStatType> _types = new List<StageStatType>();
	private List<int> _slots = new List<int>();
	private List<float> _values = new List<float>();

	/// <summary>
	/// The default of 1 makes the entries almost always apply when SetActivateChance is not called.
	/// </summary>
	private float _chance = 1f;

	public void AddModifier(StageStatType type, int slot, float value, float chance = 1)
	{
		_types.Add(type);
		_slots.Add(slot);
		_values.Add(value);
	}

	public void SetActivateChance(float chance)
	{
		_chance = chance;
	}

	public override GameObject Construct ()
	{
		GameObject mono = new GameObject(ID + " - " + name);
		mono.transform.parent = StageController.GetInstance().transform;
		mono.AddComponent<PureStatStageModifierMono>().init(ID, _types, _slots, _values, _chance);
		
		return mono;
	}
}
