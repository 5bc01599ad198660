/*
 * Runs a stage event each frame: while the game is playing it updates the condition, and when that
 * reports true it raises the static OnActivate with the event name, then tells the condition so it
 * can reset its flag.
 */
using UnityEngine;

public class StageEventModifierMono : StageModifierMono {
	public static System.Action<StageEventModifierMono, string> OnActivate;

	string _eventName;
	StageEventCondition _condition;

	public void init(string ID, string eventName, StageEventCondition condition) {
		base.init (ID);
		_eventName = eventName;
		_condition = condition;
		_condition.Init();
	}
	void Update() {
		if (GameController.GetCurrentGameState() != GameController.gameState.playing) {
			return;
		}

		_condition.Update();
		if (_condition.IsTrue()) {
			if (OnActivate != null) {
				OnActivate(this, _eventName);
			}
			_condition.OnActivated();
		}
	}
	protected override void onModifyStat(StageStatType type) {

	}
}
