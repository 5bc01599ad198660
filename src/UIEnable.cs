/*
 * Shows or hides its own GameObject from a boolean menu property, inverted when reverse is set.
 * Start reads the current value and then subscribes to MenuController.OnPropertyChanged. Changes
 * to other properties and non-bool values are ignored.
 */
using UnityEngine;

public class UIEnable : MonoBehaviour {
	public UIPropertyType property;
	public bool reverse;

	private bool isActive;

	void Start() {
		init();
		addListener();
	}

	void OnDestroy() {
		removeListener();
	}

	/// <summary>
	/// The handler is attached to a static event, so it still runs while the object is inactive and
	/// can turn the object back on.
	/// </summary>
	void addListener() {
		MenuController.OnPropertyChanged += onPropertyChanged;
	}

	void removeListener() {
		MenuController.OnPropertyChanged -= onPropertyChanged;
	}

	void init() {
		object val = MenuController.GetInstance().GetProperty(property);
		isActive = reverse ? !(bool)val : (bool)val;
		this.gameObject.SetActive(isActive);
	}

	void onPropertyChanged(UIPropertyType type, object val) {
		if (type != property) return;
		if (!(val is bool)) return;

		isActive = reverse ? !(bool)val : (bool)val;
		this.gameObject.SetActive(isActive);
	}
}
