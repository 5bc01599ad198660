/*
 * Tells the menu controller that loading has finished, from the animation end.
 */
using UnityEngine;

public class LoadingViewController : MonoBehaviour {

	public void finishedLoadingAnimation () {
        MenuController.GetInstance().finishedLoading();
    }
}
