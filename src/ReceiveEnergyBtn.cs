/*
 * Shows one Kakao friend who sent energy, with a button to claim that gift. Init keeps both the
 * message id and the sender's friend id, but the claim request and its completion are keyed by
 * message id, so several gifts from one friend each lock only their own row. The row destroys
 * itself if the sender is not a known leaderboard friend.
 */
using UnityEngine;

public class ReceiveEnergyBtn : MonoBehaviour {
   
    public UILabel uiLabel_name;
    public UILabel uiLabel_mark;
    public UITexture uit_fd;
    
    private string _fdId;
    private string _mId;

    private void Awake() {
        RequestsController.OnActionComplete += onFdStateChange;
    }

    private void OnDestroy() {
        RequestsController.OnActionComplete -= onFdStateChange;
    }

    [ContextMenu("test state")]
    void d_onFdStateChange() {
        GetComponent<UIButton>().UpdateColor(false, true);
        GetComponent<Collider>().enabled = false;
    }

    // 선물 받기 버튼 
    void onFdStateChange(string mId, RequestMessageType action) {
        // Only a ReceiveEnergy completion for this message locks the button; the claimed row stays
        // visible but disabled.
        if (_mId == mId && action == RequestMessageType.ReceiveEnergy) {
            GetComponent<UIButton>().UpdateColor(false, true);
            GetComponent<Collider>().enabled = false;
        }
    }

    public void Init(string mId, string fdId) {
        _mId = mId;
        _fdId = fdId;
        KakaoGameFriends.LeaderboardFriend fdData = KakaoGameFriends.Instance.getLeaderboardFriend(fdId);
        if (fdData == null) {
            Destroy(this.gameObject);
            return;
        }
        updateFdInfo(string.IsNullOrEmpty(fdData.friendNickName) ? fdData.nickname : fdData.friendNickName, fdData.seasonScore);
        if (!string.IsNullOrEmpty(fdData.profileImageUrl)) {
            RequestsController.Instance.getThumbnailRequest(fdData.profileImageUrl, uit_fd);
        }
    }

    private void OnDisable() {
        StopCoroutine("getThumbnail");
    }

    /// <summary>
    /// Clicks do nothing until Init has stored a non-empty friend id.
    /// </summary>
    void OnClick() {
        if (string.IsNullOrEmpty(_fdId))
            return;
        StartCoroutine(RequestsController.Instance.receiveEnergy(_mId));
    }

    public void updateBtnWording(string s) {
    }

    public void updateFdInfo(string name, int mark) {
        uiLabel_name.text = name;
        uiLabel_mark.text = mark.ToString("N0");
    }

    [ContextMenu("test info")]
    void testInfo() {
        updateFdInfo("test name", 10000);
    }
}
