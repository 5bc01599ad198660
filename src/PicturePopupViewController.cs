/*
 * Copies the popup text, title and sprite name held by MenuController into the picture popup when
 * that view is added or opened; other view types are ignored.
 */
using UnityEngine;

public class PicturePopupViewController : MonoBehaviour
{
	public UILabel textLabel;
	public UILabel titleLabel;
	public UISprite pictureSpr;
	//events
	private void ev_viewAdded(UIViewType t)
	{
		if(t == UIViewType.Picture_popup)
		{
			textLabel.text = MenuController.GetInstance().popupText;
			titleLabel.text = MenuController.GetInstance().popupTitle;
			pictureSpr.spriteName = MenuController.GetInstance().popupSpriteName;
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
