/*
 * Copies the popup text and title held by MenuController into the plain popup labels when the
 * popup view is added or opened.
 */
using UnityEngine;

public class PopupViewController : MonoBehaviour
{
	public UILabel textLabel;
	public UILabel titleLabel;
		
		//events
		private void ev_viewAdded(UIViewType t)
		{
				if(t == UIViewType.Popup)
				{
						textLabel.text = MenuController.GetInstance().popupText;
						titleLabel.text = MenuController.GetInstance().popupTitle;
				}
		}

	// unity
		private void Awake ()
		{
				MenuController.OnViewAdded += ev_viewAdded;
				MenuController.OnViewOpened += ev_viewAdded;
		}
		
		private void OnDestroy()
		{
				MenuController.OnViewAdded -= ev_viewAdded;
				MenuController.OnViewOpened -= ev_viewAdded;
		}
}
