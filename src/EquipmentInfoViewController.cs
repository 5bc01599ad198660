/*
 * Fills a detail panel for one equipment slot number: name, level, level bar, current and
 * next-level descriptions, upgrade price, upgrade button state, icon and grade sprite. Awake
 * stores the component in a static field that GetInstance returns. setElements remembers the slot
 * number so the level-up event can redraw the same slot while the panel is active in the
 * hierarchy.
 */
using UnityEngine;

public class EquipmentInfoViewController : MonoBehaviour 
{
	private static EquipmentInfoViewController _instance;
	public static EquipmentInfoViewController GetInstance()
	{
		return EquipmentInfoViewController._instance;
	}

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
	public UISprite gradeSpr;
	 
	/// <summary>
	/// Slot number last passed to setElements. ev_equLvlUp reuses it to redraw after an upgrade.
	/// </summary>
	int _currentNum;

	void ev_equLvlUp(int i, int j)
	{
		// A hidden panel skips the redraw; the next setElements call brings it up to date.
		if(gameObject.activeInHierarchy)
		{
			setElements(_currentNum);
		}
	}

	void Awake()
	{
		EquipmentInfoViewController._instance = this;
		EquipmentsController.OnEquLvlUp += ev_equLvlUp;
	}

	void OnDestroy()
	{
		EquipmentsController.OnEquLvlUp -= ev_equLvlUp;
	}

	public void setElements(int num)
	{
		_currentNum = num;

		bool owned = true;

		string id = AccountController.GetInstance().getOwnedEquFromNum(num);

		// Nothing owned for this slot, so the level-1 id stands in to supply the name and
		// descriptions, and the owned flag is cleared.
		if(id == null)
		{
			owned = false;
			id = Values.EquID(num, 1);
		}

		nameLabel.text = Strings.EquName(id);

		int lvl = Values.EquLvl(id);
		lvLabel.text = lvl.ToString();
		barSpr.fillAmount = owned ? lvl/(float)Values.EquMaxLvl() : 0;

		curLabel.text = EquipmentsController.GetInstance().getEquDesc(id, true, "FF0000");

		bool isMax = EquipmentsController.GetInstance().isEquMaxLvl(id);
		if(!isMax)
		{
			nextLabel.text = EquipmentsController.GetInstance().getEquDesc(Values.EquNextLvlId(id), true, "FF0000");
		}
		else
		{
			nextLabel.text = "N/A";
		}

		// Three button states: locked (not owned), upgradable (priced for level lvl+1), and at max
		// level. Both disabled states turn off the collider so taps do nothing.
		if(!owned)
		{
			unavailLabel.enabled = true;
			unavailLabel.text = Localization.instance.Get("Locked").ToUpper();
			priceObj.SetActive(false);
			lvBtn.GetComponent<Collider>().enabled = false;
			lvBtn.GetComponent<UIButton>().UpdateColor(false, true);
		}
		else if(!isMax)
		{
			unavailLabel.enabled = false;
			priceObj.SetActive(true);
			priceLabel.text = PriceController.EquUpgrade(num, lvl+1).gold.ToString();
			// The button carries the slot number, not the item id, as its parameter.
			lvBtn.parameter = num;
			lvBtn.GetComponent<Collider>().enabled = true;
			lvBtn.GetComponent<UIButton>().UpdateColor(true, true);
		}
		else
		{
			unavailLabel.enabled = true;
			unavailLabel.text = Localization.instance.Get("MAX Lv").ToUpper();
			priceObj.SetActive(false);
			lvBtn.GetComponent<Collider>().enabled = false;
			lvBtn.GetComponent<UIButton>().UpdateColor(false, true);
		}

		iconSpr.spriteName = Strings.SpriteNames.Equ(num);
		gradeSpr.spriteName = Strings.SpriteNames.EquGrade(Values.EquGradeFromNum(num));
	}
}
