/*
 * Fills one row of the mail list from a MailData: name, info, icons, receive date and an optional
 * profile picture. It also hands the mail to the row's Mailbtn, so clicking the row claims it
 * through MailController. Icon names come partly from this component and partly from the
 * MailController singleton.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class MailGrid : MonoBehaviour {
	
    public UILabel uiLabel_name;
    public UILabel uiLabel_info;
    public UILabel uiLabel_time;
    public UISprite ui_mail_type_icon;
    public UISprite reward_type_icon;
    public UITexture uit_profile;

    public Mailbtn btn;
	
	public string ach_icon_name = "ui_icon_achievement";
	public string daily_mission_icon_name = "ui_icon_daily_mission";
	public string heart_default_icon_name = "ui_user";

    public void updateInfo(MailData mailData) {
        uiLabel_name.text = mailData.name;
        uiLabel_info.text = mailData.info;
        updateMailTypeIcon(mailData);
        updateRewardTypeIcon(mailData);
        DateTime date = TimeController.UnixTimeStampToDateTime(mailData.receiveDate);
        // D2 pads day and month to two digits, giving day-month-year order.
        uiLabel_time.text = string.Format("{0:D2}-{1:D2}-{2:D2}", date.Day, date.Month, date.Year);

        btn.updateMailData(mailData);

        // The profile picture is hidden unless an "fbID" entry has a cached texture.
        uit_profile.enabled = false;

        if(mailData.extraData != null) {
            foreach(KeyValuePair<string, string> kvp in mailData.extraData) {
                if(kvp.Key == "fbID") {
                    Texture tex = FacebookController.Instance.GetProfilePicFromCache(kvp.Value);
                    if(tex != null) {
                        uit_profile.enabled = true;
                        uit_profile.mainTexture = tex;
                    }
                }

                // An "fbName" or "desc" entry replaces the name label; if several are present, the
                // last one wins.
                if(kvp.Key == "fbName" || kvp.Key == "desc")
                    uiLabel_name.text = kvp.Value;
            }
        }

    }

    void updateMailTypeIcon(MailData mailData) {
        switch(mailData.mailType) {
            case MailType.Achievement:
                ui_mail_type_icon.spriteName = ach_icon_name;
                break;
            case MailType.DailyMission:
                ui_mail_type_icon.spriteName = daily_mission_icon_name;
                break;
            case MailType.Heart:
                ui_mail_type_icon.spriteName = heart_default_icon_name;
                break;
            // Unknown mail types use the same user icon as Heart.
            default:
                ui_mail_type_icon.spriteName = heart_default_icon_name;
                break;
        }
    }

    public void updateRewardTypeIcon(MailData mailData) {
        switch(mailData.mailRewardType) {
            case Values.RewardDataType.Gold:
                reward_type_icon.spriteName = MailController.GetInstance().gold_icon_name;
                break;
            case Values.RewardDataType.Gem:
                reward_type_icon.spriteName = MailController.GetInstance().gem_icon_name;
                break;
            case Values.RewardDataType.GiftPoint:
                reward_type_icon.spriteName = MailController.GetInstance().giftpt_icon_name;
                break;
            case Values.RewardDataType.Heart:
                reward_type_icon.spriteName = MailController.GetInstance().energy_reward_icon_name;
                break;
            // Unknown reward types fall back to the gift-point icon.
            default:
                reward_type_icon.spriteName = MailController.GetInstance().giftpt_icon_name;
                break;
        }
    }
}
