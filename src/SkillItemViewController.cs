/*
 * One row in the skills list, bound to the skill slot number that SkillsViewController assigns
 * after creating it. When the skills view is added or opened, init redraws the row from the
 * player's owned skill for that slot. It uses the level-one skill ID when the slot is not owned.
 */
using UnityEngine;
using System;

public class SkillItemViewController : MonoBehaviour
{
    public UILabel nameLabel;
    public UILabel descLabel;
    public UILabel lvDescLabel;
        
    public MenuBtn infoBtn;

    public UISprite barSpr;
    
    public UISprite iconSpr;
    public UISprite gradeSpr;
    
    public UISprite bgSpr;
    public UIDragScrollView drag;
        
    public int num;
    bool isSelected;
    
    //events unity ------------------------------------------------------------------------------------
    void Awake ()
    {
        MenuController.OnViewAdded += onViewAdd;
        MenuController.OnViewOpened += onViewAdd;
    }
    
    private void OnDestroy()
    {
		MenuController.OnViewAdded -= onViewAdd;
		MenuController.OnViewOpened -= onViewAdd;
    }
    
    void onViewAdd(UIViewType type)
    {
        if(type == UIViewType.Skills)
        {
            init();
        }
    }
    
    //funcs
    public void init()
    {
        bool owned = true;
        
        string id = AccountController.GetInstance().getOwnedSkillFromNum(num);
        
        if(id == null)
        {
            owned = false;
            id = Values.SkillID(num, 1);
        }
        
        // The info button carries the slot number, not the skill ID.
        infoBtn.parameter = num;
        nameLabel.text = Strings.SkillName(id);
        descLabel.text = Strings.SkillDesc(Values.SkillNum(id), Values.SkillLvl(id), false, "FF0000", false);
        
        //level stuff
        int lvl = Values.SkillLvl(id);
        
        // Same one-tenth-per-level fill as the info panel; unowned rows stay empty.
        barSpr.fillAmount = owned ? (lvl/10.0f) : 0.0f;
        
        if(!owned)
        {
            isSelected = false;
            lvDescLabel.text = Localization.instance.Get("Locked").ToUpper();
        }
        else
        {
            // Owned rows show the level as, for example, "Lv.3".
            lvDescLabel.text = "Lv." + lvl.ToString();
        }

        iconSpr.spriteName = Strings.SpriteNames.Skill(num);
        gradeSpr.spriteName = Strings.SpriteNames.SkillGrade(Values.SkillGradeFromNum(num));
    }
}
