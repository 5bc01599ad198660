/*
 * Fills the invite list with up to 20 invitable friends, picked at random from the Facebook cache.
 * Adding the invite view only sets a pending flag. OnEnable consumes the flag and starts the
 * rebuild, so the list is built when the panel becomes active. Removing the view calls
 * StopCoroutine with the rebuild's name.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class InviteViewController : MonoBehaviour 
{
	public UIGrid uiGrid;
	public UnityEngine.Object btnPrefab;
	public UIScrollView uiScrollView;

	private bool pendUpdateElements;
	/// <summary>
	/// Pool of friend indices not yet picked. It is cleared and refilled at the start of each
	/// rebuild.
	/// </summary>
	private List<int> indices = new List<int>();

	void ev_viewAdded(UIViewType type)
	{
		if(type == UIViewType.Invite)
		{
			pendUpdateElements = true;
		}
	}

	void ev_viewRemoved(UIViewType type)
	{
		if(type == UIViewType.Invite)
		{
			StopCoroutine("setElements");
		}
	}

	void Awake()
	{
		MenuController.OnViewAdded += ev_viewAdded;
		MenuController.OnViewRemoved += ev_viewRemoved;
	}

	void OnDestroy()
	{
		MenuController.OnViewAdded -= ev_viewAdded;
		MenuController.OnViewRemoved -= ev_viewRemoved;
	}

	IEnumerator setElements()
	{
		List<GameObject> children = new List<GameObject>();
		
		foreach(Transform childTransform in uiGrid.transform)
		{
			children.Add(childTransform.gameObject);
		}
		
		for(int i=0;i<children.Count;i++)
		{
			GameObject.DestroyImmediate(children[i]);
		}

		List<FacebookUserData> friends = FacebookController.Instance.GetInvitableFriendsFromCache();

		indices.Clear();

		for(int i = 0; i < friends.Count; i++)
			indices.Add(i);

		int drawTimes = 0;
		// Picks without repetition, since each pick removes its index. The loop stops after 20
		// buttons or when the pool is empty. Skipping the user's own id does not count toward the
		// 20, so 25 friends who are not the user yield exactly 20 buttons.
		while(drawTimes < 20 && indices.Count > 0)
		{
			int index = Random.Range(0, indices.Count);
			int i = indices[index];
			indices.RemoveAt(index);

			if(friends[i].id == FacebookController.Instance.UserID)
			{
				continue;
			}

			GameObject go = (GameObject)GameObject.Instantiate(btnPrefab);
			// The button receives the friend's id and name for its invite request.
			go.GetComponentInChildren<InviteRequestBtn>().Init(friends[i].id, friends[i].name);
			
			go.GetComponent<UIDragScrollView>().scrollView =  uiScrollView;
			go.transform.parent = uiGrid.transform;
			go.transform.localPosition = new Vector3(0, 0, 0);
			go.transform.localScale = new Vector3(1, 1, 1);
			go.transform.localRotation = Quaternion.identity;
			drawTimes ++;
		}

		uiGrid.repositionNow = true;
		// Lays out the new rows and resets the scroll view's position for the rebuilt list.
		uiScrollView.ResetPosition();

		// All the work happens in the first step; the coroutine finishes without waiting.
		yield break;
	}

	/// <summary>
	/// Clearing the flag means each view add rebuilds the list at most once.
	/// </summary>
	void OnEnable()
	{
		if(pendUpdateElements)
		{
			StartCoroutine(setElements());
			pendUpdateElements = false;
		}
	}

	[ContextMenu("test add")]
	void ta()
	{
		List<GameObject> children = new List<GameObject>();
		
		foreach(Transform childTransform in uiGrid.transform)
		{
			children.Add(childTransform.gameObject);
		}
		
		for(int i=0;i<children.Count;i++)
		{
			DestroyImmediate(children[i]);
		}
		
		for(int i = 0; i < 20; i++)
		{
			GameObject go = (GameObject)GameObject.Instantiate(btnPrefab);

			go.GetComponent<UISprite>().leftAnchor.target = uiScrollView.transform;
			go.GetComponent<UISprite>().rightAnchor.target = uiScrollView.transform;
			go.GetComponent<UIDragScrollView>().scrollView =  uiScrollView;
			
			go.GetComponent<UIDragScrollView>().scrollView =  uiScrollView;
			go.transform.parent = uiGrid.transform;
			go.transform.localPosition = new Vector3(0, 0, 0);
			go.transform.localScale = new Vector3(1, 1, 1);
			go.transform.localRotation = Quaternion.identity;
		}

		uiGrid.repositionNow = true;
	}
}
