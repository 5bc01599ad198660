/*
 * A stage modifier component that pushes its stored stat changes to the stage controller when a
 * stat is modified, gated by one random roll per call, and announces each passing roll through
 * OnActivate.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class VariableStatStageModifierMono : StageModifierMono {

	public static Action<VariableStatStageModifierMono> OnActivate;
	
	public List<StageStatType> _types;
	public List<int> _slots;
	public List<float> _values;
	public float _chance;
	
	public VariableStatStageModifierMono() { }
	
	public void init(string ID, List<StageStatType> types, List<int> slots, List<float> values, float chance) {
		base.init(ID);
		
		// Copies are taken, so later AddModifier calls on the source do not reach this component.
		_types = new List<StageStatType>(types);
		_slots = new List<int>(slots);
		_values = new List<float>(values);
		
		_chance = chance;
	}
		
	protected override void onModifyStat(StageStatType type) {
		// With chance 0.3 about 30 percent of calls proceed. OnActivate fires after any passing
		// roll, even when no type matches.
		if (UnityEngine.Random.value > _chance) return;
		
		for (int i = 0; i < _types.Count; i ++) {
			if (type == _types[i])		//Matched the stat type.
				StageController.GetInstance().UpdateMod(type, _values[i], _slots[i]);
		}
		
		if (OnActivate != null) OnActivate(this);
	}
	
}
