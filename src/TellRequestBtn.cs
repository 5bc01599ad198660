/*
 * Shows one friend the player's score has passed and sends a brag message on click. Init stores
 * the friend id, score and rank, fills the name from the friend's leaderboard entry and loads the
 * picture, or destroys the row if the friend is unknown. The button is disabled when the friend
 * blocks messages or when OnActionComplete reports Tell for this friend.
 */
using UnityEngine;

public class TellRequestBtn : MonoBehaviour {

    public UILabel uiLabel_name, uiLabel_btnWording;
    public UITexture uit_fd;

    string _fdId, _mId;
    int _score, _rank;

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
        // Editor menu entry that applies the disabled look with the localised "Requested" wording.
        uiLabel_btnWording.text = Localization.instance.Get("Requested").ToUpper();
        GetComponent<UIButton>().UpdateColor(false, true);
        GetComponent<Collider>().enabled = false;
    }

    void onFdStateChange(string fdId, RequestMessageType action)
    {
        if (_fdId == fdId && action == RequestMessageType.Tell)
        {
            GetComponent<UIButton>().UpdateColor(false, true);
            GetComponent<Collider>().enabled = false;
        }
    }

    public void Init(string fdId, int score, int rank)
    {
        _fdId = fdId;
        _score = score;
        _rank = rank;

        KakaoGameFriends.LeaderboardFriend fd = KakaoGameFriends.Instance.getLeaderboardFriend(fdId);
        if (fd == null)
        {
            Destroy(gameObject);
            return;
        }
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
        // score and rank are passed on as Init stored them.
        StartCoroutine(RequestsController.Instance.sendTell(_fdId, _score, _rank));
    }

    public void updateBtnWording(string s)
    {
        uiLabel_btnWording.text = s;
    }

    public void updateFdInfo(string name, int mark, bool blocked)
    {
        uiLabel_name.text = name;
        if (blocked)
        {
            // The blocked state replaces the button wording.
            uiLabel_btnWording.text = Localization.instance.Get("Blocked").ToUpper();
            GetComponent<UIButton>().UpdateColor(false, true);
            GetComponent<Collider>().enabled = false;
        }
    }
}
