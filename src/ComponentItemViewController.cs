/*
 * Draws one row of the component list for its num and keeps its Select button in step with the
 * account's selected component. The row redraws when the Component view is added or opened. On a
 * selection event it redraws if it was showing as selected or is the newly chosen number, so the
 * old and new rows refresh.
 */
using System;
using UnityEngine;

public class ComponentItemViewController : MonoBehaviour
{
	public MenuBtn selectBtn;
	public UILabel selectLabel;
	public UILabel nameLabel;
	public UILabel descLabel;
	public UILabel lvDescLabel;
	public MenuBtn infoBtn;
	public UISprite barSpr;
	public UISprite iconSpr;

	public int num;

	/// <summary>
	/// Set when this row renders as Selected; read by onSelection so the previously selected row
	/// redraws after another is chosen.
	/// </summary>
	private bool isSelected;

	void Awake()
	{
		ComponentsController.OnCompSelected += onSelection;
		MenuController.OnViewAdded += onViewAdd;
		MenuController.OnViewOpened += onViewAdd;
	}

	void OnDestroy()
	{
		ComponentsController.OnCompSelected -= onSelection;
		MenuController.OnViewAdded -= onViewAdd;
		MenuController.OnViewOpened -= onViewAdd;
	}

	void onViewAdd (UIViewType type)
	{
		if (type == UIViewType.Component)
		{
			init ();
		}
	}

	void onSelection (string id)
	{
		if (isSelected || Values.CompNum (id) == num)
		{
			init ();
		}
	}

	public void init ()
	{
		bool owned = true;
		string compId = AccountController.GetInstance().getOwnedCompFromNum (num);
		if (compId == null)
		{
			owned = false;
			// Unowned rows fall back to the level-1 id for name and description.
			compId = Values.CompID (num, 1);
		}
		selectBtn.parameter = num;
		infoBtn.parameter = num;
		nameLabel.text = Strings.CompName (compId);
		descLabel.text = ComponentsController.GetInstance().getCompDesc(compId, false);
		int lvl = Values.CompLvl (compId);
		// Same eighths bar as the info panel: level 2 gives 0.25; unowned is empty.
		barSpr.fillAmount = owned ? lvl / 8f : 0;
		if (!owned)
		{
			selectBtn.gameObject.SetActive (false);
			isSelected = false;
			lvDescLabel.text = Localization.instance.Get ("Locked").ToUpper ();
		}
		else
		{
			lvDescLabel.text = "Lv." + lvl.ToString ();
			selectBtn.gameObject.SetActive (true);
			// Select stays enabled unless this num is the account's component; an empty compID
			// means none is selected yet.
			if (string.IsNullOrEmpty(AccountController.GetInstance().Data.compID) ||
			    Values.CompNum (AccountController.GetInstance().Data.compID) != num)
			{
				selectBtn.GetComponent<Collider>().enabled = true;
				selectBtn.GetComponent<UIButton>().UpdateColor(true, true);
				selectLabel.text = Localization.instance.Get ("Select").ToUpper();
			}
			else
			{
				selectBtn.GetComponent<Collider>().enabled = false;
				selectBtn.GetComponent<UIButton>().UpdateColor(false, true);
				selectLabel.text = Localization.instance.Get ("Selected").ToUpper();
				isSelected = true;
			}
		
		}


		iconSpr.spriteName = Strings.SpriteNames.Comp (num);
	}
}
