/*
 * Shows one Facebook friend's leaderboard row with rank, name, score and picture, plus a button
 * that sends them energy. Init finds the friend in the user data cache and hands it to
 * updateFdInfo, which picks the locked or clickable state from the stored send entry. The button
 * locks in three ways: a tap, a SendEnergy completion from RequestsController for this id, or the
 * Facebook energy-sent event for this id. Each sets the same sent sprite, grey colour and disabled
 * collider, so the row looks the same whichever fires first.
 */
using UnityEngine;

public class RankingRequestBtn : MonoBehaviour {
    public UILabel uiLabel_name;
    public UILabel uiLabel_mark;
    public UILabel uiLabel_rank;
    public UITexture uit_fd;
    public UISprite uis_char;
    public UISprite uis_btnSymbol;
    public UISprite uis_equ;
    public UISprite uis_rank;

    private string _fdId;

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
        RequestsController.OnActionComplete += onFdStateChange;
        FacebookController.OnFacebookGotProfilePic += ev_gotPic;
        FacebookController.OnFacebookEnergySent += ev_sent;
    }

    private void OnDestroy() {
        RequestsController.OnActionComplete -= onFdStateChange;
        FacebookController.OnFacebookGotProfilePic -= ev_gotPic;
        FacebookController.OnFacebookEnergySent -= ev_sent;
    }

    [ContextMenu("test state")]
    void d_onFdStateChange() {
        uis_btnSymbol.spriteName = Strings.SpriteNames.energySent();
        GetComponent<UIButton>().UpdateColor(false, true);
        GetComponent<Collider>().enabled = false;
    }

    void onFdStateChange(string fdId, RequestMessageType action) {
        if (_fdId == fdId && action == RequestMessageType.SendEnergy) {
            uis_btnSymbol.spriteName = Strings.SpriteNames.energySent();
            GetComponent<UIButton>().UpdateColor(false, true);
            GetComponent<Collider>().enabled = false;
        }
    }

    void ev_sent(string fdId) {
        if (_fdId == fdId) {
            uis_btnSymbol.spriteName = Strings.SpriteNames.energySent();
            GetComponent<UIButton>().UpdateColor(false, true);
            GetComponent<Collider>().enabled = false;
        }
    }

    public void Init(string fdId, int rank) {
        _fdId = fdId;

        // When the id is missing from the cache the method returns before the own-row check, so
        // the row stays active with its prefab contents.
        FacebookUserData fdData = FacebookController.Instance.GetFacebookUserDataFromCache().Find(obj => {
            if (obj.id == fdId) {
                return true;
            }
            return false;
        });
        if (fdData == null) {
            return;
        }
        updateFdInfo(rank, fdData);
        // The player's own row is filled first and then hidden, so it never shows a send button.
        if (_fdId == FacebookController.Instance.UserID) {
            gameObject.SetActive(false);
            return;
        }
    }

    void OnClick() {
        if (string.IsNullOrEmpty(_fdId))
            return;

        FacebookController.Instance.SendHeart(_fdId);
        uis_btnSymbol.spriteName = Strings.SpriteNames.energySent();
        GetComponent<UIButton>().UpdateColor(false, true);
        GetComponent<Collider>().enabled = false;
    }

    public void updateFdInfo(int rank, FacebookUserData data) {
        // Ranks 1 to 3 show the rank sprite; at rank 4 the sprite is hidden, though its name is
        // still set and the label still reads 4.
        uis_rank.enabled = rank <= 3;
        uis_rank.spriteName = Strings.SpriteNames.PlayerRank(rank);
        uiLabel_rank.text = rank.ToString();
        uiLabel_name.text = data.name;
        // N0 adds group separators and no decimals, so 1234567 shows as 1,234,567 under a culture
        // that groups with commas.
        uiLabel_mark.text = data.score.ToString("N0");
        // A stored send entry for this id means energy already went out, so a rebuilt row starts
        // locked; otherwise the send sprite returns and the button is re-enabled.
        if (AccountController.GetInstance().getSendEntry(_fdId) != null) {
            uis_btnSymbol.spriteName = Strings.SpriteNames.energySent();
            GetComponent<UIButton>().UpdateColor(false, true);
            GetComponent<Collider>().enabled = false;
        }
        else {
            uis_btnSymbol.spriteName = Strings.SpriteNames.energySend();
            GetComponent<UIButton>().UpdateColor(true, true);
            GetComponent<Collider>().enabled = true;
        }

        Texture2D tex = FacebookController.Instance.GetProfilePicFromCache(_fdId);
        if (tex != null) {
            uit_fd.enabled = true;
            uit_fd.mainTexture = tex;
        }
        else {
            uit_fd.enabled = false;
        }
    }

    [ContextMenu("test init")]
    public void test_Init(int rank) {
        byte[] ba = new byte[1];
        ba[0] = (byte)Random.Range(1, 7);
    }

    [ContextMenu("test init self")]
    public void test_Init_self(int rank) {
        byte[] ba = new byte[1];
        ba[0] = (byte)Random.Range(1, 7);

        gameObject.SetActive(false);
    }
}
