using UnityEngine;
using System;

/// <summary>
/// Sits in the title scene and tells listeners, once every Awake has run, that the title is loaded.
/// </summary>
public class TitleController : MonoBehaviour {

	public static Action OnTitleLoaded;

	void Start() {
		if (OnTitleLoaded != null)
			OnTitleLoaded();
	}
}
