using UnityEngine;
using System;

/// <summary>
/// A wheel of objects shown one at a time, the one at the current index. It turns fast (startSpin), slowly
/// while idle (slowSpin), or stands on an index (setIndex); stopSpin turns on until it reaches the given
/// index, stands there and raises OnFinishedSpinning.
/// </summary>
public class SpinObjectsAnimation : MonoBehaviour {

	public enum State {
		Stopped,
		Spinning,
		SlowSpinning,
		Stopping
	}

	public static Action OnFinishedSpinning;

	public GameObject[] objects;
	public float spinSpeed = 20f; // objects per second
	public float slowSpinSpeed = 2f;

	public State state = State.Stopped;

	private int index;
	private int stopIndex;
	private float progress;

	public void startSpin() {
		state = State.Spinning;
	}

	public void slowSpin() {
		state = State.SlowSpinning;
	}

	public void stopSpin(int i) {
		stopIndex = i;
		state = State.Stopping;
	}

	public void setIndex(int i) {
		state = State.Stopped;
		index = i;
		progress = 0f;
		show();
	}

	void Update() {
		if (state == State.Stopped)
			return;

		int count = objects == null ? 0 : objects.Length;
		if (count == 0) {
			if (state == State.Stopping)
				finish();
			return;
		}

		progress += (state == State.SlowSpinning ? slowSpinSpeed : spinSpeed) * Time.deltaTime;
		while (progress >= 1f) {
			progress -= 1f;
			index = (index + 1) % count;
			if (state == State.Stopping && index == stopIndex) {
				finish();
				return;
			}
		}
		show();
	}

	void finish() {
		setIndex(stopIndex);
		if (OnFinishedSpinning != null)
			OnFinishedSpinning();
	}

	void show() {
		if (objects == null)
			return;
		for (int i = 0; i < objects.Length; i++)
			objects[i].SetActive(i == index);
	}
}
