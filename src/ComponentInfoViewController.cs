/*
 * Shows the detail panel for one component number: name, level, fill bar, current and next-level
 * descriptions, and a level-up button. setElements is the entry point and stores the number, so a
 * component level-up event redraws the same component while the panel is active. The instance set
 * by the last Awake is reachable through GetInstance.
 */
using System;
using UnityEngine;

public class ComponentInfoViewController : MonoBehaviour
{
	/// <summary>
	/// Set in Awake; with several instances, the last one to wake is returned.
	/// </summary>
	private static ComponentInfoViewController _instance;
	
	public UILabel nameLabel;
	public UILabel lvLabel;
	public UISprite barSpr;
	public UILabel curLabel;
	public UILabel nextLabel;
	public MenuBtn lvBtn;
	public UILabel unavailLabel;
	public GameObject priceObj;
	public UILabel priceLabel;
	public UISprite iconSpr;

	private int _currentNum;
	private Action<int, int> _onCompLvlUp;

	public static ComponentInfoViewController GetInstance ()
	{
		return _instance;
	}

	void Awake ()
	{
		_instance = this;
		// The lambda is kept so OnDestroy can remove it. The active check stops it from redrawing
		// hidden views.
		ComponentsController.OnCompLvlUp += _onCompLvlUp = (a, b) =>
		{
			if (gameObject.activeInHierarchy)
			{
				setElements(_currentNum);
			}
		};
	}

	void OnDestroy ()
	{
		ComponentsController.OnCompLvlUp -= _onCompLvlUp;
	}

	public void setElements (int num)
	{
		_currentNum = num;
		bool owned = true;
		string compId = AccountController.GetInstance().getOwnedCompFromNum (num);
		if (compId == null)
		{
			owned = false;
			// An unowned component falls back to its level-1 id, so name and descriptions can
			// still be shown.
			compId = Values.CompID (num, 1);
		}
		nameLabel.text = Strings.CompName (compId);
		int lvl = Values.CompLvl (compId);
		lvLabel.text = lvl.ToString ();
		// The bar fills in eighths: level 4 gives 0.5; unowned shows empty.
		barSpr.fillAmount = owned ? lvl / 8f : 0;
		curLabel.text = ComponentsController.GetInstance ().getCompDesc (compId, true, "FF0000");
		bool maxLvl = AccountController.GetInstance().isCompMaxLvl(compId);
		if (!maxLvl)
		{
			// Next-level text is only looked up below max level; at max it reads N/A.
			nextLabel.text = ComponentsController.GetInstance().getCompDesc(Values.CompNextLvlId (compId), true, "FF0000");
		}
		else
		{
			nextLabel.text = "N/A";
		}
		// Three button states: unowned shows Locked and is disabled; owned below max shows the
		// price and sends num; max level shows Max Lv and is disabled.
		if (!owned)
		{
			unavailLabel.enabled = true;
			unavailLabel.text = Localization.instance.Get ("Locked").ToUpper ();
			priceObj.SetActive (false);
			lvBtn.GetComponent<Collider>().enabled = false;
			lvBtn.GetComponent<UIButton>().UpdateColor(false, true);
		}
		else if (!maxLvl)
		{
			unavailLabel.enabled = false;
			priceObj.SetActive (true);
			priceLabel.text = ComponentsController.GetInstance().getLvlCompPrice(num, lvl).ToString ();
			lvBtn.parameter = num;
			lvBtn.GetComponent<Collider>().enabled = true;
			lvBtn.GetComponent<UIButton>().UpdateColor(true, true);
		}
		else
		{
			unavailLabel.enabled = true;
			unavailLabel.text = Localization.instance.Get ("Max Lv").ToUpper ();
			priceObj.SetActive (false);
			lvBtn.GetComponent<Collider>().enabled = false;
			lvBtn.GetComponent<UIButton>().UpdateColor(false, true);
		}

		iconSpr.spriteName = Strings.SpriteNames.Comp (num);
	}
}
