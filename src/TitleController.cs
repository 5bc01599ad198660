using UnityEngine;
using System;

/// <summary>
/// Sits in the title scene and tells listeners, once every Awake has run, that the title is loaded.
/// When the title splash ends, it shows the terms of use until the player has accepted them all once.
/// </summary>
public class TitleController : MonoBehaviour {

	public static Action OnTitleLoaded;

	public UseOfTermController useOfTerm;

	void Awake() {
		MenuController.OnViewRemoved += ev_viewRemoved;
		useOfTerm.OnCompleted += () => { PlayerData.termsRead = true; };
	}

	void OnDestroy() {
		MenuController.OnViewRemoved -= ev_viewRemoved;
	}

	void ev_viewRemoved(UIViewType type) {
		if (type == UIViewType.Title_splash && !PlayerData.termsRead)
			useOfTerm.activePage(true);
	}

	void Start() {
		if (OnTitleLoaded != null)
			OnTitleLoaded();
	}
}
