using UnityEngine;

/// <summary>
/// Row button for asking one Kakao leaderboard friend for energy; it locks once an energy request
/// completes for the same friend id or when the friend blocks messages.
/// </summary>
public class FriendRequestBtn : MonoBehaviour {
   
    public UILabel uiLabel_name;
    public UITexture uit_fd;
    public UILabel uiLabel_btnWording;

    private string _fdId;

    private void Awake() {
        // Subscribed in Awake and removed in OnDestroy, so the row still hears completions while
        // inactive and the static event keeps no reference to a destroyed row.
        RequestsController.OnActionComplete += onFdStateChange;
    }

    private void OnDestroy() {
        RequestsController.OnActionComplete -= onFdStateChange;
    }

    [ContextMenu("test state")]
    void d_onFdStateChange() {
        uiLabel_btnWording.text = Localization.instance.Get("Requested").ToUpper();
        GetComponent<UIButton>().UpdateColor(false, true);
        GetComponent<Collider>().enabled = false;
    }

    void onFdStateChange(string fdId, RequestMessageType action) {
        // Completions for other friends and other action types arrive on the same event, so both
        // the id and the request type must match.
        if (_fdId == fdId && action == RequestMessageType.RequestEnergy) {
            uiLabel_btnWording.text = Localization.instance.Get("Requested").ToUpper();
            GetComponent<UIButton>().UpdateColor(false, true);
            GetComponent<Collider>().enabled = false;
        }
    }

    public void Init(string fdId) {
        _fdId = fdId;

        KakaoGameFriends.LeaderboardFriend fdData = KakaoGameFriends.Instance.getLeaderboardFriend(fdId);
        if (fdData == null) {
            // A friend missing from the leaderboard cache gets no row at all, and Init stops
            // before any label is set.
            Destroy(this.gameObject);
            return;
        }
        // The friend nickname wins when set; otherwise the account nickname is shown.
        updateFdInfo(string.IsNullOrEmpty(fdData.friendNickName) ? fdData.nickname : fdData.friendNickName, fdData.seasonScore, fdData.messageBlocked);
        if (!string.IsNullOrEmpty(fdData.profileImageUrl)) {
            RequestsController.Instance.getThumbnailRequest(fdData.profileImageUrl, uit_fd);
        }
    }

    private void OnDisable() {
        StopCoroutine("getThumbnail");
    }

    void OnClick() {
        // Before Init has run there is no id, so a click does nothing.
        if (string.IsNullOrEmpty(_fdId))
            return;
        StartCoroutine(RequestsController.Instance.sendEnergyRequest(_fdId));
    }

    public void updateBtnWording(string s) {
        uiLabel_btnWording.text = s;
    }

    public void updateFdInfo(string name, int mark, bool blocked) {

        uiLabel_name.text = name;

        if (blocked) {
            uiLabel_btnWording.text = Localization.instance.Get("Blocked").ToUpper();
            GetComponent<UIButton>().UpdateColor(false, true);
            GetComponent<Collider>().enabled = false;
        }
    }
}
