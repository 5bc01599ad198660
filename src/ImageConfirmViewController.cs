/*
 * Picks the large reward icon for the mail popup from the current mail's reward type whenever the
 * popup view is added or opened. Each listed type maps to its MailController icon name with "_Big"
 * appended. Any other type uses the gift-point icon.
 */
using UnityEngine;

public class ImageConfirmViewController : MonoBehaviour 
{
	public UISprite infoTexture;

	void ev_viewAdd(UIViewType obj)
	{
		if(obj == UIViewType.MailPopup)
		{
			setTexture(obj);
		}

	}

	void Awake()
	{
		MenuController.OnViewAdded += ev_viewAdd;
		MenuController.OnViewOpened += ev_viewAdd;
	}

	void OnDestroy()
	{
		MenuController.OnViewAdded -= ev_viewAdd;
		MenuController.OnViewOpened -= ev_viewAdd;
	}


	void setTexture(UIViewType obj)
	{
		// Repeats the view-type check, so a call with any other view type leaves the sprite
		// unchanged.
		if(obj == UIViewType.MailPopup)
		{
			Values.RewardDataType rtype = MailController.GetInstance().currentMailRewardDataType;

			switch(rtype)
			{
				case Values.RewardDataType.Gold:
					infoTexture.spriteName = MailController.GetInstance().gold_icon_name + "_Big";
					break;
		
				case Values.RewardDataType.Gem:
					infoTexture.spriteName = MailController.GetInstance().gem_icon_name + "_Big";
					break;
		
				case Values.RewardDataType.GiftPoint:
					infoTexture.spriteName = MailController.GetInstance().giftpt_icon_name + "_Big";
					break;

				case Values.RewardDataType.Heart:
					infoTexture.spriteName = MailController.GetInstance().energy_reward_icon_name + "_Big";
					break;
					
				default:
					infoTexture.spriteName = MailController.GetInstance().giftpt_icon_name + "_Big";
					break;
				}
	 	 }
	}
}
