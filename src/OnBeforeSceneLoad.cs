using UnityEngine;
using System;

/// <summary>
/// Sits in every scene and is not kept across loads: Application.LoadLevel destroys it with the rest of the
/// old scene, before the next scene is built, so Activate tells the kept objects (AccountController,
/// MenuController) to drop what belongs to the old scene.
/// </summary>
public class OnBeforeSceneLoad : MonoBehaviour {

	public static event Action Activate;

	void OnDestroy() {
		if (Activate != null)
			Activate();
	}
}
