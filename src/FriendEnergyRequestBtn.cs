using UnityEngine;

/// <summary>
/// Row of the energy request view for one friend: shows the friend's picture, and a click asks that friend
/// (by app user id, as game messages go) for energy through RequestsController, and locks once that request
/// completes, as FriendRequestBtn does.
/// </summary>
public class FriendEnergyRequestBtn : MonoBehaviour {

	public UITexture uit_fd;

	private string _appUserId;

	void Awake() {
		RequestsController.OnActionComplete += onFdStateChange;
	}

	void OnDestroy() {
		RequestsController.OnActionComplete -= onFdStateChange;
	}

	void onFdStateChange(string fdId, RequestMessageType action) {
		if (_appUserId == fdId && action == RequestMessageType.RequestEnergy) {
			GetComponent<UIButton>().UpdateColor(false, true);
			GetComponent<Collider>().enabled = false;
		}
	}

	public void setInfo(string friendId, string appUserId, string profileImageUrl) {
		_appUserId = appUserId;
		if (!string.IsNullOrEmpty(profileImageUrl))
			RequestsController.Instance.getThumbnailRequest(profileImageUrl, uit_fd);
	}

	void OnClick() {
		// Before setInfo has run there is no id, so a click does nothing.
		if (string.IsNullOrEmpty(_appUserId))
			return;
		StartCoroutine(RequestsController.Instance.sendEnergyRequest(_appUserId));
	}
}
