/*
 * Shows the detail panel for one skill slot, chosen by its number. setElements looks up the owned
 * skill for that number, or the level-one ID when none is owned. It then fills the name, the
 * level, the current and next-level descriptions and the upgrade button. The last number shown is
 * kept, so a skill level-up event can redraw the same slot while the panel is active.
 */
using UnityEngine;

public class SkillInfoViewController : MonoBehaviour
{
	private static SkillInfoViewController _instance;

	public static SkillInfoViewController GetInstance()
	{
		return _instance;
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
	
	//events
	private void ev_skillLvlUp(int i, int j)
	{
		if(gameObject.activeInHierarchy)
		{
			setElements(_currentNum);
		}
	}
	// unity
	private void Awake ()
	{
		_instance = this;
		SkillsController.OnSkillLvlUp += ev_skillLvlUp;
	}
	
	private void OnDestroy()
	{
		SkillsController.OnSkillLvlUp -= ev_skillLvlUp;
	}
	
	//public
	private int _currentNum;
	public void setElements(int num)
	{
		_currentNum = num;
		
		bool owned = true;
		
		string id = AccountController.GetInstance().getOwnedSkillFromNum(num);
		
		if(id == null)
		{
			owned = false;
			id = Values.SkillID(num, 1);
		}
		
		nameLabel.text = Strings.SkillName(id);
		int lvl = Values.SkillLvl(id);
		
		//get level values
		lvLabel.text = lvl.ToString();
		// The bar fills one tenth per level, so level 4 shows 0.4; an unowned skill shows an empty
		// bar.
		barSpr.fillAmount = owned ? (lvl/10.0f) : 0.0f;
		
		curLabel.text = Strings.SkillDesc(Values.SkillNum(id), Values.SkillLvl(id), true, "FF0000", false);
		
		bool isMaxLvl = SkillsController.GetInstance().isSkillMaxLvl(id);
		
		if(!isMaxLvl)
		{
			nextLabel.text = Strings.SkillDesc(Values.SkillNum(Values.SkillNextLvlId(id)), Values.SkillLvl(Values.SkillNextLvlId(id)), true, "FF0000", false);
		}
		else
		{
			nextLabel.text = "N/A";
		}

		// There are three states. Locked and maxed skills disable the button and show a label. An
		// owned skill below max shows the price for lvl + 1 and sets the button parameter to the
		// slot number.
		if(!owned)
		{
			unavailLabel.enabled = true;
			
			unavailLabel.text = Localization.instance.Get("Locked").ToUpper();
			priceObj.SetActive(false);
			
			lvBtn.GetComponent<Collider>().enabled = false;
			lvBtn.GetComponent<UIButton>().UpdateColor(false, true);
		}
		else if(!isMaxLvl)
		{
			unavailLabel.enabled = false;
			priceObj.SetActive(true);
			
			priceLabel.text = PriceController.SkillUpgrade(num, lvl+1).gold.ToString();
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

		iconSpr.spriteName = Strings.SpriteNames.Skill(num);
		gradeSpr.spriteName = Strings.SpriteNames.SkillGrade(Values.SkillGradeFromNum(num));
	}
}
