/*
 * Shows one received energy request in a list row and answers it on click. Init stores the message
 * and friend ids, fills the labels from the friend's leaderboard entry and loads the picture, or
 * destroys the row if the friend is unknown. The row greys out and stops taking clicks when the
 * friend blocks messages or when OnActionComplete reports EnergyRespond for its friend.
 */
using UnityEngine;

public class RespondEnergyBtn : MonoBehaviour {

    public UILabel uiLabel_name, uiLabel_mark;
    public UITexture uit_fd;

    string _fdId, _mId;

    private void Awake()
    {
        // Subscribed in Awake and removed in OnDestroy, so a destroyed row leaves no handler on
        // the static event.
        RequestsController.OnActionComplete += onFdStateChange;
    }
    private void OnDestroy()
    {
        RequestsController.OnActionComplete -= onFdStateChange;
    }

    [ContextMenu("test state")]
    void d_onFdStateChange()
    {
        GetComponent<UIButton>().UpdateColor(false, true);
        GetComponent<Collider>().enabled = false;
    }

    void onFdStateChange(string fdId, RequestMessageType action)
    {
        if (_fdId == fdId && action == RequestMessageType.EnergyRespond)
        {
            GetComponent<UIButton>().UpdateColor(false, true);
            GetComponent<Collider>().enabled = false;
        }
    }

    public void Init(string mId, string fdId)
    {
        _mId = mId;
        _fdId = fdId;

        KakaoGameFriends.LeaderboardFriend fd = KakaoGameFriends.Instance.getLeaderboardFriend(fdId);
        if (fd == null)
        {
            Destroy(gameObject);
            return;
        }
        // friendNickName is shown when set, otherwise nickname.
        updateFdInfo(string.IsNullOrEmpty(fd.friendNickName) ? fd.nickname : fd.friendNickName, fd.seasonScore, fd.messageBlocked);

        if (!string.IsNullOrEmpty(fd.profileImageUrl))
            RequestsController.Instance.getThumbnailRequest(fd.profileImageUrl, uit_fd);
    }

    private void OnDisable()
    {
        StopCoroutine("getThumbnail");
    }

    void OnClick()
    {
        if (string.IsNullOrEmpty(_fdId))
            return;
        StartCoroutine(RequestsController.Instance.respondEnergy(_mId, _fdId));
    }

    public void updateBtnWording(string s)
    {
        
    }

    public void updateFdInfo(string name, int mark, bool blocked)
    {
        uiLabel_name.text = name;
        // "N0" formats with group separators and no decimals, e.g. 12345 as 12,345 in an English
        // culture.
        uiLabel_mark.text = mark.ToString("N0");
        if (blocked)
        {
            GetComponent<UIButton>().UpdateColor(false, true);
            GetComponent<Collider>().enabled = false;
        }
    }

}
