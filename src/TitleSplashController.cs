/*
 * Closes the title splash view through MenuController when splashEnded is called.
 */
using UnityEngine;

public class TitleSplashController : MonoBehaviour {
	public void splashEnded() {
		MenuController.GetInstance().RemoveView(UIViewType.Title_splash, false);
	}
}
