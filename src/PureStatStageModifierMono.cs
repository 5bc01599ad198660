/*
 * Applies its stat entries for its whole lifetime, or not at all. One roll against the chance is
 * made in init and is never repeated. After that, onModifyStat sends each entry whose type matches
 * to the StageController.
 */
using UnityEngine;
using System.Collections.Generic;

public class PureStatStageModifierMono : StageModifierMono 
{
	public List<StageStatType> _types;
	public List<int> _slots;
	public List<float> _values;

	private bool _activated = false;

	public void init(string ID, List<StageStatType> types, List<int> slots, List<float> values, float _chance)
	{
		base.init(ID);

		_types = new List<StageStatType>(types);
		_slots = new List<int>(slots);
		_values = new List<float>(values);

		// A chance of 0.4 means that about 4 stages in 10 get the modifier.
		if(Random.value < _chance) _activated = true; 
	}

	protected override void onModifyStat (StageStatType type)
	{
		if(!_activated) return;

		for(int i=0; i<_types.Count; i++)
		{
			if(type == _types[i])
			{
				StageController.GetInstance().UpdateMod(type, _values[i], _slots[i]);
			}
		}
	}
}
