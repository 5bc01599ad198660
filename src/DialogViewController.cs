/*
 * Copies the dialog text, title and button caption from MenuController into the labels whenever
 * the Dialog view is added or opened. Subscribing in Awake keeps it listening while the object is
 * inactive, and OnDestroy removes both handlers.
 */
using UnityEngine;

public class DialogViewController : MonoBehaviour {
	public UILabel textLabel, titleLabel, btnLabel;
	
	void ev_viewAdd (UIViewType t) {
		if (t == UIViewType.Dialog) {
			textLabel.text = MenuController.GetInstance().dialogText;
			titleLabel.text = MenuController.GetInstance().dialogTitle;
			btnLabel.text = MenuController.GetInstance().dialogPositive;
		}
	}
	
	void Awake () {
		MenuController.OnViewAdded += this.ev_viewAdd;
		MenuController.OnViewOpened += this.ev_viewAdd;
	}
	
	void OnDestroy () {
		MenuController.OnViewAdded -= this.ev_viewAdd;
		MenuController.OnViewOpened -= this.ev_viewAdd;
	}
}
