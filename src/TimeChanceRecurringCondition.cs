/*
 * Adds up frame time, and each time a full interval passes rolls the chance to raise a flag that
 * stays set until handled; leftover time carries into the next interval.
 */
using UnityEngine;

public class TimeChanceRecurringCondition : StageEventCondition {
	public static string name = "time";

	float _totalTime;
	float _currTime;
	float _chance;

	bool _activated;

	public TimeChanceRecurringCondition(float totalTime, float chance) {
		_totalTime = totalTime;
		_currTime = 0.0f;
		_chance = chance;
		_activated = false;
	}
	public override void Update() {
		_currTime += Time.deltaTime;
		if (_currTime >= _totalTime) {
			if (Random.value < _chance) {
				_activated = true;
			}
			_currTime -= _totalTime;
		}
	}
	public override bool IsTrue() {
		return _activated;
	}
	public override void OnActivated() {
		_activated = false;
	}
}
