/*
 * Rebuilds the list of friend buttons each time the Tell view is added. Adding the view only sets
 * a pending flag, and the next OnEnable starts setElements and clears the flag, so one view add
 * causes one rebuild. setElements destroys the grid's children, waits a frame, then creates a
 * button for each leaderboard friend whose id is in RequestsController.TellFdIds. The current user
 * is skipped. Removing the view stops that coroutine by name.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TellRequestViewController : MonoBehaviour {
	public UIGrid uiGrid;
	public UIScrollView uiScrollView;

	public Object btnPrefab;

	bool pendUpdateElements = false;

	void ev_viewAdded(UIViewType type) {
		if (type == UIViewType.Tell) {
			pendUpdateElements = true;
		}
	}

	void ev_viewRemoved(UIViewType type) {
		if (type == UIViewType.Tell) {
			// Stopping by string works only because OnEnable started the coroutine with the string
			// overload.
			StopCoroutine("setElements");
		}
	}

	void Awake() {
		MenuController.OnViewAdded += ev_viewAdded;
		MenuController.OnViewRemoved += ev_viewRemoved;
	}

	void OnDestroy() {
		MenuController.OnViewAdded -= ev_viewAdded;
		MenuController.OnViewRemoved -= ev_viewRemoved;
	}

	void OnEnable() {
		if (pendUpdateElements) {
			StartCoroutine("setElements");
			pendUpdateElements = false;
		}
	}

	IEnumerator setElements() {
		// Delete old children
		List<GameObject> children = new List<GameObject>();
		// Children are gathered into a list first, so destroying them does not change the
		// transform being iterated.
		foreach(Transform childTransform in uiGrid.transform) {
			children.Add(childTransform.gameObject);
		}

		for (int i=0; i<children.Count; i++) {
			DestroyImmediate(children[i]);
		}
		yield return null; // Wait for real deleting

		foreach (KeyValuePair<string, KakaoGameFriends.LeaderboardFriend> kvp in KakaoGameFriends.Instance.leaderboardFriends) {
			if (kvp.Key == KakaoGameUserInfo.Instance.user_id) continue;

			if (RequestsController.Instance.TellFdIds.Contains(kvp.Key)) {
				GameObject go = (GameObject)Instantiate (btnPrefab);
				// Each button receives the friend id, the player's total score and
				// RequestsController's TellRank.
				go.GetComponentInChildren<TellRequestBtn> ().Init (kvp.Key, GameController.GetInstance().getTotalScore(), RequestsController.Instance.TellRank);
				// Anchoring both edges to the scroll view makes the button's width follow it, and
				// the drag component lets a drag on the button scroll the list.
				go.GetComponent<UISprite> ().leftAnchor.target = uiScrollView.transform;
				go.GetComponent<UISprite> ().rightAnchor.target = uiScrollView.transform;
				go.GetComponent<UIDragScrollView> ().scrollView = uiScrollView;
				go.transform.parent = uiGrid.transform;
				// The local transform is reset after parenting so that the grid's layout alone
				// decides placement.
				go.transform.localPosition = new Vector3 (0f, 0f, 0f);
				go.transform.localScale = new Vector3 (1f, 1f, 1f);
				go.transform.localRotation = Quaternion.identity;
			}
		}
		uiGrid.repositionNow = true;
	}


}
