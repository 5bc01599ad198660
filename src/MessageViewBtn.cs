/*
 * On click, forwards its configured button type to the message view.
 */
using UnityEngine;

public class MessageViewBtn : MonoBehaviour {

    public MessageViewController messageViewController;
    public MessageViewBtnType btnType;

    void OnClick() {
        messageViewController.viewBtnOnClick(btnType);
    }

}
