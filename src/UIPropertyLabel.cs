/*
 * Keeps a UILabel's text in step with the menu properties listed in parameters. init reads each
 * property's current value into _derivedParameters, and setText turns each value into a string,
 * using formats[i] as a numeric format for float or int. The label then shows either _text run
 * through string.Format with those strings or just the first one. onPropertyChanged replaces the
 * matching slot and renders again. init keeps both internal lists the same length as parameters.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(UILabel))]
public class UIPropertyLabel : MonoBehaviour {
	public bool formatEntireText = false;
	public bool useLocalization = false;
	public string localizationKey;

	[HideInInspector]
	[SerializeField]
	private string _text = string.Empty;
	/// <summary>
	/// The setter stores null as empty and writes only when the value differs.
	/// </summary>
	public string text {
		get {
			return _text;
		}
		set {
			if (string.IsNullOrEmpty(value)) {
				if (!string.IsNullOrEmpty(_text)) {
					_text = string.Empty;
				}
			} else if (_text != value) {
				_text = value;
			}
		}
	}
	public List<UIPropertyType> parameters = new List<UIPropertyType>();
	public List<string> formats = new List<string>();
	List<object> _derivedParameters = new List<object>();
	List<object> _formatParameters = new List<object>();

	UILabel _uiLabel;
	
	void Start() {
		init();
		addListener();
	}

	void OnDestroy() {
		removeListener();
	}

	void addListener() {
		MenuController.OnPropertyChanged += onPropertyChanged;
	}

	void removeListener() {
		MenuController.OnPropertyChanged -= onPropertyChanged;
	}

	void init() {
		_uiLabel = GetComponent<UILabel>();

		_formatParameters = new List<object>();
		_derivedParameters = new List<object>();

		// The lists are pre-filled with nulls so that later code can assign by index.
		for (int i=0; i<parameters.Count; i++) {
			_formatParameters.Add(null);
			_derivedParameters.Add(null);
		}

		for (int i=0; i<parameters.Count; i++) {
			_derivedParameters[i] = MenuController.GetInstance().GetProperty(parameters[i]);
		}

		setText();
	}

	void setText() {
		for (int i=0; i<_derivedParameters.Count; i++) {
			// A missing or empty format falls back to ToString. With a format, float 3.14159 and
			// "F1" give "3.1", and int 1234 and "N0" give "1,234".
			if (formats.Count < i + 1 || string.IsNullOrEmpty(formats[i])) {
				_formatParameters[i] = _derivedParameters[i].ToString();
			} else {
				if (_derivedParameters[i] is float) {
					_formatParameters[i] = ((float)_derivedParameters[i]).ToString(formats[i]);
				} else if (_derivedParameters[i] is int) {
					_formatParameters[i] = ((int)_derivedParameters[i]).ToString(formats[i]);
				} else {
					_formatParameters[i] = _derivedParameters[i].ToString();
				}
			}
		}

		if (formatEntireText) {
			// _text is a composite template whose placeholders follow the order of parameters; "Lv
			// {0}" with the value 5 shows "Lv 5".
			_uiLabel.text = string.Format(_text, _formatParameters.ToArray());
		} else {
			// Without template mode only the first value is shown, although every slot is still
			// formatted.
			_uiLabel.text = _derivedParameters.Count > 0 ? _formatParameters[0].ToString() : string.Empty;
		}
	}

	void onPropertyChanged(UIPropertyType type, object val) {
		// The loop does not stop at the first match, so a property listed twice updates both slots
		// and renders once for each.
		for (int i=0; i<parameters.Count; i++) {
			if (type == parameters[i]) {
				_derivedParameters[i] = val;
				setText();
			}
		}
	}

	void Update() {
	}
}
