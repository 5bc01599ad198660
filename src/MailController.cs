/*
 * A scene singleton that handles mail: claiming a mail after confirmation, adding mail to the
 * account list and removing expired mail. MailData holds one mail's reward, its time and extra
 * key/value data; the account list it lives in is kept by AccountController. Claiming shows a
 * confirm dialog, then applies the reward to the reloaded account data and saves it, removes the
 * mail and raises OnMailListUpdated.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class MailController : MonoBehaviour {

	private static MailController _instance;
	
	public static System.Action OnMailListUpdated;
	public Values.RewardDataType currentMailRewardDataType;

	public string gem_icon_name = "ui_icon_gem";
	public string gold_icon_name = "ui_icon_coin";
	public string giftpt_icon_name = "ui_icon_gpts";
	public string energy_reward_icon_name = "ui_icon_energy";

	public static MailController GetInstance(){
		return _instance;
	}
	
	void Awake(){
		// If another MailController exists, this component destroys itself (not its GameObject)
		// and leaves _instance unchanged.
		if(FindObjectsOfType(typeof(MailController)).Length > 1){
			DestroyImmediate(this);
			return;
		}
		_instance = this;
	}
	
    public void mailBtnClicked(MailData mailData){
		StartCoroutine(mailBtnClickedRoutine(mailData));
	}
	
	/// <summary>
	/// currentMailRewardDataType holds the mail's reward type only while the dialog is open, and is
	/// reset to None whether or not the user confirms.
	/// </summary>
	IEnumerator mailBtnClickedRoutine(MailData mailData) {
		
		currentMailRewardDataType = mailData.mailRewardType;
		yield return StartCoroutine(MenuController.GetInstance().ShowConfirmDialog(mailData.info, "YES", "CANCEL", "MAIL", UIViewType.MailPopup, null, false));
		
		if(MenuController.GetInstance().confirmResponse){
	        // This coroutine is not awaited, so the mail is removed and listeners are notified
	        // while the account update may still be in progress.
	        StartCoroutine(updateAccountData(mailData));

            AccountController.GetInstance().Data.mailDataList.Remove(mailData);

            if(OnMailListUpdated != null)
                OnMailListUpdated();


            AudioController.GetInstance().PlaySE("ui_upgrade");

        }
		currentMailRewardDataType = Values.RewardDataType.None;
	}

    IEnumerator updateAccountData(MailData mailData){
        // Account data is reloaded before the reward is added and saved. Heart rewards pass their
        // value to saveData instead of adding to a field; every path ends with saveData(0).
        yield return StartCoroutine(AccountController.GetInstance().loadData());
        if(mailData.mailRewardType == Values.RewardDataType .Gold){
            AccountController.GetInstance().Data.gold += mailData.value;
        }else if(mailData.mailRewardType == Values.RewardDataType.Gem){
            AccountController.GetInstance().Data.gems += mailData.value;
        }else if(mailData.mailRewardType == Values.RewardDataType.GiftPoint){
            AccountController.GetInstance().addGP(mailData.value);
		}else if(mailData.mailRewardType == Values.RewardDataType.Heart){
			StartCoroutine(AccountController.GetInstance().saveData(mailData.value));
		}
        yield return StartCoroutine(AccountController.GetInstance().saveData(0));
    }

    public void addMail(MailData mailData, bool save = true){
        AccountController.GetInstance().addMailToMailList(mailData, save);
    }

    public void addMail(MailType mType, Values.RewardDataType type, int value, bool save = true){
        addMail(new MailData(mType, type, value), save);
    }

    public void clearMail() {
        AccountController.GetInstance().getMailDataList().Clear();
    }

    public void clearExpiredMail() {
        List<MailData> mailDatalist = AccountController.GetInstance().getMailDataList();
        // Removes mail received more than 30 days ago; after a RemoveAt, i is decremented so the
        // element that shifted into slot i is checked too.
        for(int i = 0; i < mailDatalist.Count; i++) {
            double sentTime = mailDatalist[i].receiveDate;
            double currentTime = TimeController.Instance.getCurrentTimeFromCache();
            double month = TimeController.ConvertFromTimePeriod(30, 0, 0);
            if(currentTime - sentTime > month) {
                mailDatalist.RemoveAt(i);
                i--;
			}
        }
    }

}


[Serializable]
public class MailData {
    public string name;
    public string info;
    public Values.RewardDataType mailRewardType;
    public int value;
    public double receiveDate;
    public MailType mailType;
    [System.Xml.Serialization.XmlIgnore]
    public List<KeyValuePair<string, string>> extraData = new List<KeyValuePair<string, string>>();
    // XmlSerializer writes a KeyValuePair empty: the extra data, unique keys in their order, are saved through this.
    public SerializableDictionary<string, string> _extraData {
        get { SerializableDictionary<string, string> d = new SerializableDictionary<string, string>(); foreach (KeyValuePair<string, string> p in extraData) d.Add(p.Key, p.Value); return d; }
        set { extraData = new List<KeyValuePair<string, string>>(value); }
    }
    

    /// <summary>
    /// Parameterless constructor for XmlSerializer.
    /// </summary>
    public MailData() { }
    /// <summary>
    /// Builds info as "+ " and the value (value 50 gives "+ 50"), sets name to the reward type's
    /// enum name, and stamps the current cached time.
    /// </summary>
    public MailData(MailType mType, Values.RewardDataType rType, int value) {
        mailType = mType;
        mailRewardType = rType;
        this.value = value;

        info = makeInfo();
        name = makeName();
        receiveDate = TimeController.Instance.getCurrentTimeFromCache();
    }

    string makeInfo() {
        return "+ " + value;
    }

    string makeName() {
        return mailRewardType.ToString();
    }
}
