/*
 * Rolls once at Init whether the event fires at stage start, against the given chance in 0–1; the
 * flag stays set until the owner reports it handled.
 */
using UnityEngine;

public class BeginChanceCondition : StageEventCondition {
	public static string name = "begin";

	bool _activated;
	float _chance;

	public BeginChanceCondition(float chance) {
		_chance = chance;
	}
	public override void Init() {
		if (Random.value < _chance) {
			_activated = true;
		} else {
			_activated = false;
		}
	}
	public override bool IsTrue() {
		return _activated;
	}
	public override void OnActivated() {
		_activated = false;
	}
}
