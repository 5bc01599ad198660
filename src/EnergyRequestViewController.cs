/*
 * Lists friends' energy requests as buttons in a scroll view. Adding the Energy_request view only
 * sets a flag. The next OnEnable starts the setElements coroutine by name, which clears the grid
 * and adds one button per requesting friend, one per frame. Removing the view stops that coroutine
 * by the same name.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EnergyRequestViewController : MonoBehaviour {
	public UIGrid uiGrid;
	public UIScrollView uiScrollView;
	public Object btnPrefab;
	
	/// <summary>
	/// Set by the added event and consumed by OnEnable, so the list is built only on an enable that
	/// follows an add.
	/// </summary>
	private bool pendUpdateElements = false;
	
	void ev_viewAdded(UIViewType type) {
		if (type == UIViewType.Energy_request) {
			pendUpdateElements = true;
		}
	}
	
	void ev_viewRemoved(UIViewType type) {
		if (type == UIViewType.Energy_request) {
			StopCoroutine("setElements");
		}
	}
	
	void Awake () {
		MenuController.OnViewAdded += this.ev_viewAdded;
		MenuController.OnViewRemoved += this.ev_viewRemoved;
	}
	
	void OnDestroy () {
		MenuController.OnViewAdded -= this.ev_viewAdded;
		MenuController.OnViewRemoved -= this.ev_viewRemoved;
	}
	
	void OnEnable () {
		if (pendUpdateElements) {
			// Started by name so that ev_viewRemoved can stop it with
			// StopCoroutine("setElements").
			StartCoroutine("setElements");
			pendUpdateElements = false;
		}
	}
	
	IEnumerator setElements () {
		List<GameObject> targets = new List<GameObject>();
		foreach(Transform child in uiGrid.transform) {
            targets.Add(child.gameObject);
        }

        for (int i = 0; i < targets.Count; i++) {
            DestroyImmediate(targets[i]);
        }
		
		// Each key is a request id. The energyRequests entry with that id supplies the app user
		// id, which is passed to the button together with the friend's user id and profile image
		// URL.
		foreach (KeyValuePair<string, KakaoGameFriends.LeaderboardFriend> kv in KakaoGameInviteKit.instance.energyRequestFriends){
			GameObject go = (GameObject)Instantiate (btnPrefab);
			
			// Both side anchors target the scroll view, so each button's width follows it.
			go.GetComponent<UISprite>().leftAnchor.target = uiScrollView.transform;		
			go.GetComponent<UISprite>().rightAnchor.target = uiScrollView.transform;
			
			go.GetComponent<FriendEnergyRequestBtn>().setInfo(kv.Value.userid, KakaoGameInviteKit.instance.energyRequests.Find(re => re.id == kv.Key).appUserId, kv.Value.profileImageUrl);
			go.GetComponent<UIDragScrollView>().scrollView = uiScrollView;
			
			// The scroll view is moved back to its origin each time a button is added.
			uiScrollView.transform.localPosition = Vector3.zero;
			
			go.transform.parent = uiGrid.transform;
			go.transform.localPosition = new Vector3(0,0,0);
			go.transform.localScale = new Vector3(1,1,1);
			go.transform.localRotation = Quaternion.identity;
			
			// Adds one button per frame, spreading the instantiation over several frames.
			yield return null;
		}
		
		// Layout runs once, after the last button.
		uiGrid.repositionNow = true;
	}
	
	[ContextMenu("test add")]
	void ta () {
		for (int i = 0; i < 20; i++) {
			GameObject go = (GameObject)Instantiate (btnPrefab);
			
			go.GetComponent<UISprite>().leftAnchor.target = uiScrollView.transform;		
			go.GetComponent<UISprite>().rightAnchor.target = uiScrollView.transform;
			
			go.GetComponent<UIDragScrollView>().scrollView = uiScrollView;
			go.GetComponent<UIDragScrollView>().scrollView = uiScrollView;
			
			go.transform.parent = uiGrid.transform;
			go.transform.localPosition = new Vector3(0,0,0);
			go.transform.localScale = new Vector3(1,1,1);
			go.transform.localRotation = Quaternion.identity;
		}
		uiGrid.repositionNow = true;
	}
}
