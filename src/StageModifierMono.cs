/*
 * Base behaviour for runtime stage modifiers: while alive it listens for stage reset and stat
 * changes, and destroys its own object whenever the stage resets.
 */
using UnityEngine;

public abstract class StageModifierMono : MonoBehaviour {
	public string ID;
	
	protected virtual void Awake() {
		StageController.OnResetStage += onResetStage;
		StageController.OnModifyStat += onModifyStat;
	}
	protected virtual void OnDestroy() {
		StageController.OnResetStage -= onResetStage;
		StageController.OnModifyStat -= onModifyStat;
	}
	void onResetStage() {
		Destroy(this.gameObject);
	}
	
	public virtual void init(string _ID) {
		ID = _ID;
	}
	protected abstract void onModifyStat(StageStatType type);
}
