/*
 * Adds up the distance the current player travels between frames, and each time a full interval is
 * covered rolls the chance to raise a flag that stays set until handled.
 */
using UnityEngine;

public class DistChanceRecurringCondition : StageEventCondition {
	public static string name = "dist";

	float _totalDist;
	float _chance;

	float _lastDist;
	float _currDist;
	bool _activated;

	public DistChanceRecurringCondition(float totalDist, float chance) {
		_totalDist = totalDist;
		_chance = chance;
	}
	public override void Init() {
		_lastDist = GameController.GetInstance().getCurrentPlayer().distanceTravelled;
	}
	public override void Update() {
		float dist = GameController.GetInstance().getCurrentPlayer().distanceTravelled;
		_currDist += dist - _lastDist;
		_lastDist = dist;

		if (_currDist >= _totalDist) {
			if (Random.value < _chance) {
				_activated = true;
			}
			// Subtracting instead of zeroing keeps the overshoot: with an interval of 100 and 130
			// covered, 30 carries into the next interval.
			_currDist -= _totalDist;
		}
	}
	public override bool IsTrue() {
		return _activated;
	}
	public override void OnActivated() {
		_activated = false;
	}
}
