/*
 * Base condition whose default hooks do nothing and never report true; subclasses override them.
 */
using UnityEngine;

public class StageEventCondition {
	public virtual void Init() {
	}
	public virtual void Update() {
	}
	public virtual bool IsTrue() {
		return false;
	}
	public virtual void OnActivated() {
	}
}
