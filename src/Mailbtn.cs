/*
 * Holds the row's mail and claims it through MailController on click.
 */
using UnityEngine;

public class Mailbtn : MonoBehaviour {
    
    MailData mailData;

    public void updateMailData(MailData data){
        mailData = data;
    }

    void OnClick() {
        MailController.GetInstance().mailBtnClicked(mailData);
    }

}
