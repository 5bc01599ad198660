/*
 * Stage modifier data that, when constructed, creates a named object under the stage controller
 * with a behaviour that watches the given condition and raises the event name.
 */
using UnityEngine;

public class StageEventModifier : StageModifier {
	public static string name = "sem";

	string _eventName;
	StageEventCondition _condition;

	public void init(string eventName, StageEventCondition condition) {
		_eventName = eventName;
		_condition = condition;
	}
	public override GameObject Construct() {
		GameObject go = new GameObject(ID + " - " + name);
		go.transform.parent = StageController.GetInstance().transform;
		go.AddComponent<StageEventModifierMono>().init(ID, _eventName, _condition);
		return go;
	}
}
