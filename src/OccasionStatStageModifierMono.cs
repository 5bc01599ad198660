/*
 * Applies its stat entries only during short active windows. Each _refreshTime seconds of play it
 * rolls _chance to open a window lasting _maxDuration. The OnActivate static event reports each
 * roll and each expiry. While a window is open, onModifyStat pushes every matching entry to the
 * StageController.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class OccasionStatStageModifierMono : StageModifierMono
{
	/// <summary>
	/// Fires with the modifier and its new state after every refresh roll, including failed ones.
	/// It also fires with false when an active window runs out.
	/// </summary>
	public static Action<OccasionStatStageModifierMono, bool> OnActivate;

	public List<StageStatType> _types;
	public List<int> _slots;
	public List<float> _values;

	public float _chance;
	public float _refreshTime;
	public float _maxDuration;

	private float _refreshCD;
	private float _activateCD;
	private bool _activated = false;

	public void init(string ID, List<StageStatType> types, List<int> slots, List<float> values, float refreshTime, float chance, float maxDuration)
	{
		base.init(ID);

		_types = new List<StageStatType>(types);
		_slots = new List<int>(slots);
		_values = new List<float>(values);
		_chance = chance;
		_refreshTime = refreshTime;
		// The first roll happens after one full refresh period rather than at once.
		_refreshCD = _refreshTime;
		_maxDuration = maxDuration;
	}

	protected override void onModifyStat (StageStatType type)
	{
		// While inactive, no entry is applied, so the stat keeps whatever the other modifiers set.
		if(!_activated) return;

		for(int i=0; i<_types.Count; i++)
		{
			// More than one entry can share a type, and each one is sent with its own slot.
			if(type == _types[i])
			{
				StageController.GetInstance().UpdateMod(type, _values[i], _slots[i]);
			}
		}
	}
	
	// Update is called once per frame
	void Update () 
	{						
		// Both timers freeze outside the playing state, so pausing neither shortens a window nor
		// brings the next roll closer.
		if(GameController.GetCurrentGameState() == GameController.gameState.playing)
		{
			if(_activated)
			{
				_activateCD -= Time.deltaTime;

				if(_activateCD <= 0)
				{
					_activated = false;
					if(OnActivate != null) OnActivate(this, _activated);
				}
			}

			// Example with refreshTime 5, chance 0.3 and maxDuration 2: every 5 seconds there is a
			// 30% chance of 2 active seconds. If maxDuration is longer than refreshTime, a
			// successful roll restarts the window, and a failed roll cuts it short.
			_refreshCD -= Time.deltaTime;
			
			if(_refreshCD <= 0)
			{
				_refreshCD = _refreshTime;

				// With a chance of 0 this never succeeds, because Random.value is never below 0.
				if(UnityEngine.Random.value < _chance)
				{
					_activated = true;
					_activateCD = _maxDuration;
				}
				else
				{
					_activated = false;
				}

				if(OnActivate != null) OnActivate(this, _activated);
			}
		}
	}
}
