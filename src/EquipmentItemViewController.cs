/*
 * Draws one row of the equipment list for the slot number in num, which the list builder assigns
 * after creating the row. init reads the owned item for that slot, or the level-1 id when none is
 * owned, and fills the labels and sprites. It then compares the account's equipped id with num to
 * set the row button to select or unselect. Unselect, draw, selection, and equipments-view add and
 * open events all call init again.
 */
using UnityEngine;

public class EquipmentItemViewController : MonoBehaviour 
{
	public MenuBtn selectBtn;
	public UISprite selectSpr;
	public UILabel nameLabel;
	public UILabel descLabel;
	public UILabel lvDescLabel;
	public UILabel mulDescLabel;
	public UISprite iconSpr;
	public UISprite gradeSpr;

	public UISprite bgSpr;
	public UIDragScrollView drag;

	public int num;

	/// <summary>
	/// True when the last init found this row equipped. onSelection uses it so the row that loses
	/// the selection also redraws.
	/// </summary>
	bool isSelected;

	void ev_drawn(int num)
	{
		init();
	}

	void ev_unselect()
	{
		init();
	}

	void Awake()
	{
		EquipmentsController.OnEquUnselected += ev_unselect;
		EquipmentsController.OnEquSelected += onSelection;
		MenuController.OnViewAdded += onViewAdd;
		MenuController.OnViewOpened += onViewAdd;
		DrawEquipmentsController.OnDrawnEqu += ev_drawn;
	}

	void OnDestroy()
	{
		EquipmentsController.OnEquUnselected -= ev_unselect;
		EquipmentsController.OnEquSelected -= onSelection;
		MenuController.OnViewAdded -= onViewAdd;
		MenuController.OnViewOpened -= onViewAdd;
		DrawEquipmentsController.OnDrawnEqu -= ev_drawn;
	}

	void onViewAdd(UIViewType type)
	{
		if(type == UIViewType.Equipments)
		{
			init();
		}
	}

	void onSelection(string id)
	{
		// Only two rows redraw on a selection: the previously selected one and the one whose slot
		// matches the new id.
		if(isSelected || Values.EquNum(id) == num)
		{
		   init();
		}
	}

	public void init()
	{
		bool owned = true;

		string id = AccountController.GetInstance().getOwnedEquFromNum(num);

		if(id == null)
		{
			owned = false;
			id = Values.EquID(num, 1);
		}

		selectBtn.parameter = num;
		nameLabel.text = Strings.EquName(id);
		descLabel.text = EquipmentsController.GetInstance().getEquDesc(id, false, null);

		int lvl = Values.EquLvl(id);

		// A locked row shows the multiplier for level 1. The button collider is not changed in
		// this branch, so it keeps whatever state it had before.
		if(!owned)
		{
			selectSpr.enabled = false;
			isSelected = false;
			lvDescLabel.text = Localization.instance.Get("Locked").ToUpper();
			mulDescLabel.text = string.Format(Localization.instance.Get("Multiplier_val"), Values.EquMultiple(num, 1));
		}
		else
		{
			lvDescLabel.text = string.Format(Localization.instance.Get("Lv {0}"), lvl.ToString());
			mulDescLabel.text = string.Format(Localization.instance.Get("Multiplier_val"), Values.EquMultiple(num, lvl));

			selectBtn.GetComponent<Collider>().enabled = true;
			// An empty equipped id, or one from another slot, leaves this row unselected. The
			// comparison is by slot number, so any level of the same slot counts as equipped.
			if(string.IsNullOrEmpty(AccountController.GetInstance().Data.equID) || 
			   Values.EquNum(AccountController.GetInstance().Data.equID) != num)
			{
			  	selectSpr.enabled = false;
				isSelected = false;
				selectBtn.type = MenuBtnType.select_equ;
			}
			else
			{
				selectSpr.enabled = true;
				isSelected = true;
				selectBtn.type = MenuBtnType.unselect_equ;
			}
		}

		iconSpr.spriteName = Strings.SpriteNames.Equ(num);
		gradeSpr.spriteName = Strings.SpriteNames.EquGrade(Values.EquGradeFromNum(num));
	}


}
