/*
 * Collects parallel lists of stat type, slot and value plus an activation chance. Construct turns
 * them into a GameObject under the stage controller that carries a VariableStatStageModifierMono
 * set up from them.
 */
using UnityEngine;
using System.Collections.Generic;

public class VariableStatStageModifier : StageModifier {

	private List<StageStatType> _types = new List<StageStatType>();
	private List<int> _slots = new List<int>();
	private List<float> _values = new List<float>();
	
	/// <summary>
	/// At 1 the chance check in the component always passes.
	/// </summary>
	private float _chance = 1f;
	
	public static new string name = "vssm";		//for construction

	public VariableStatStageModifier() { }
	
	public void AddModifier(StageStatType type, int slot, float value) {
		_types.Add(type); _slots.Add(slot); _values.Add(value);
	}
	
	public void SetActivateChance(float chance) {
		_chance = chance;
	}
	
	public override GameObject Construct() {
		GameObject mono = new GameObject(ID + " - " + name);
		mono.transform.parent = StageController.GetInstance().transform;
		
		mono.AddComponent<VariableStatStageModifierMono>().init(
			ID,
			_types,
			_slots, 
			_values,
			_chance
		);
		
		return mono;
	}
}
