/*
 * Copies the pending confirmation title, body and button texts from MenuController into a shared
 * dialog whenever one of four popup view types is added or opened.
 */
using UnityEngine;

public class ConfirmViewController : MonoBehaviour
{
	public UILabel textLabel;
	public UILabel titleLabel;

	public UILabel positiveLabel;
	public UILabel negativeLabel;

	public MenuBtn positiveBtn;

	void ev_viewAdd (UIViewType obj)
	{
		if (obj == UIViewType.Confirm || obj == UIViewType.Resurrect ||
		    obj == UIViewType.Wing || obj == UIViewType.MailPopup)
		{
			setElements();
		}
	}

	void Awake ()
	{
		MenuController.OnViewAdded += ev_viewAdd;
		MenuController.OnViewOpened += ev_viewAdd;
	}

	void OnDestroy ()
	{
		MenuController.OnViewAdded -= ev_viewAdd;
		MenuController.OnViewOpened -= ev_viewAdd;
	}
	
	void setElements ()
	{
		textLabel.text = MenuController.GetInstance().confirmText;
		titleLabel.text = MenuController.GetInstance().confirmTitle.ToUpper();
		positiveLabel.text = MenuController.GetInstance().confirmPositive.ToUpper();
		negativeLabel.text = MenuController.GetInstance().confirmNegative.ToUpper();
		// When a positive condition is set, the positive button sends confirm_positive_condition
		// instead of confirm_positive.
		if (MenuController.GetInstance().confirmPositiveCondition != null)
		{
			positiveBtn.type = MenuBtnType.confirm_positive_condition;
		}
		else
		{
			positiveBtn.type = MenuBtnType.confirm_positive;
		}
	}
}
