/*
 * Shows one invitable Facebook friend and sends them an invite on click. Init stores the id and
 * name, then updateFdInfo fills the name and picture from the controller caches and sets the
 * locked or clickable state from the stored invite entry. Later, a picture arriving for this id
 * refreshes the texture, and an invite-sent event with this name locks the button. Handlers are
 * added in Awake and removed only in OnDestroy.
 */
using UnityEngine;

public class InviteRequestBtn : MonoBehaviour {
   
    public UILabel uiLabel_name;
    public UITexture uit_fd;
    public UILabel uiLabel_btnWording;

    private string _fdId;
    private string _name;

    /// <summary>
    /// Picture events fire for every friend, so only the id stored by Init reacts; a cache miss
    /// hides the texture.
    /// </summary>
    void ev_gotPic(string id) {
        if (_fdId == id) {
            Texture2D tex = FacebookController.Instance.GetProfilePicFromCache(_fdId);
            if (tex != null) {
                uit_fd.enabled = true;
                uit_fd.mainTexture = tex;
            }
            else {
                uit_fd.enabled = false;
            }
        }
    }

    private void Awake() {
        FacebookController.OnFacebookInviteSent += ev_sent;
        FacebookController.OnFacebookGotProfilePic += ev_gotPic;
    }

    private void OnDestroy() {
        FacebookController.OnFacebookInviteSent -= ev_sent;
        FacebookController.OnFacebookGotProfilePic -= ev_gotPic;
    }

    [ContextMenu("test state")]
    void d_onFdStateChange() {
        uiLabel_btnWording.text = Localization.instance.Get("invited").ToUpper();
        GetComponent<UIButton>().UpdateColor(false, true);
        GetComponent<Collider>().enabled = false;
    }

    void onFdStateChange(string fdId, RequestMessageType action) {
        if (_fdId == fdId && action == RequestMessageType.Invite) {
            uiLabel_btnWording.text = Localization.instance.Get("invited").ToUpper();
            GetComponent<UIButton>().UpdateColor(false, true);
            GetComponent<Collider>().enabled = false;
        }
    }

    /// <summary>
    /// Matches on display name, not id, so rows sharing a name all lock.
    /// </summary>
    void ev_sent(string name) {
        if (_name == name) {
            GetComponent<UIButton>().UpdateColor(false, true);
            GetComponent<Collider>().enabled = false;
        }
    }

    public void Init(string fdId, string name) {
        _fdId = fdId;
        _name = name;

        updateFdInfo(fdId, name);
        uiLabel_btnWording.text = Localization.instance.Get("invite").ToUpper();
    }

    private void OnDisable() {
        StopCoroutine("getThumbnail");
    }

    /// <summary>
    /// Locks right after SendInvite is called, without waiting for the sent event, so a second tap
    /// cannot send again.
    /// </summary>
    void OnClick() {
        if (string.IsNullOrEmpty(_fdId))
            return;

        FacebookController.Instance.SendInvite(_fdId, _name);
        GetComponent<UIButton>().UpdateColor(false, true);
        GetComponent<Collider>().enabled = false;
    }

    public void updateBtnWording(string s) {
        uiLabel_btnWording.text = s;
    }

    public void updateFdInfo(string fdID, string name) {

        // An id missing from the invitable cache returns early, leaving label, picture and button
        // state untouched.
        FacebookUserData data = FacebookController.Instance.GetInvitableFriendsFromCache().Find(obj => fdID == obj.id);
        if (data == null) {
            return;
        }

        uiLabel_name.text = data.name;

        Texture tex = FacebookController.Instance.GetProfilePicFromCache(fdID);
        if (tex == null) {
            uit_fd.enabled = false;
        }
        else {
            uit_fd.enabled = true;
            uit_fd.mainTexture = tex;
        }

        // The invite entry is looked up by name, like ev_sent, so a rebuilt list keeps invited
        // rows locked.
        if (AccountController.GetInstance().getInviteEntry(name) != null) {
            GetComponent<UIButton>().UpdateColor(false, true);
            GetComponent<Collider>().enabled = false;
        }
        else {
            GetComponent<UIButton>().UpdateColor(true, true);
            GetComponent<Collider>().enabled = true;
        }
    }
}
