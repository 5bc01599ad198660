/*
 * Rebuilds the mail list. Each stored mail becomes a prefab row under an NGUI grid. The list is
 * rebuilt at once when the mail controller reports a change. When the mail view is added, the
 * rebuild waits until the object is next enabled. The component also switches between the mail
 * panel and the daily mission panel. Handlers attached to static events in Awake are detached in
 * OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class MessageViewController : MonoBehaviour
{
	public UIGrid uiGrid;

	public UIScrollView uiScrollView;

	public UnityEngine.Object mailPrefab;

	private bool pendUpdateElements;
	public GameObject dailyMission;
	public GameObject mail;

	//events-------------------------------------------------------------------------------------------------------------------------------
	private void ev_viewAdded (UIViewType obj)
	{
		if(obj == UIViewType.Mail)
		{
			// Only marks the rebuild; OnEnable performs it once the view's object becomes active.
			pendUpdateElements = true;
		}
	}

	private void ev_removed(UIViewType obj)
	{
		if(obj == UIViewType.Mail)
		{
			StopCoroutine("setElements");
		}
	}

	

	private void Awake ()
	{
		MailController.OnMailListUpdated += setElements;

		MenuController.OnViewAdded += ev_viewAdded;
		MenuController.OnViewRemoved += ev_removed;
	}

	private void OnDestroy()
	{
		MailController.OnMailListUpdated -= setElements;

		MenuController.OnViewAdded -= ev_viewAdded;
		MenuController.OnViewRemoved -= ev_removed;
	}

	private void OnEnable ()
	{
		if(pendUpdateElements)
		{
			setElements();
			pendUpdateElements = false;
		}
	}
	// Gui Events ----------------------------------------------------------------------------------
	public void viewBtnOnClick(MessageViewBtnType btnType)
	{
		// Other button types leave both panels as they are.
		if(btnType == MessageViewBtnType.Mail)
		{
			dailyMission.SetActive(false);
			mail.SetActive(true);
		}
		else if(btnType == MessageViewBtnType.DailyMission)
		{
			dailyMission.SetActive(true);
			mail.SetActive(false);
		}
	}

	// Public Methods ------------------------------------------------------------------------------
	public void setElements ()
	{
		List<GameObject> childList = new List<GameObject>();
		
		// Children are copied to a list first so destroying them does not alter the transform
		// being iterated.
		foreach(Transform child in uiGrid.transform)
		{
			childList.Add(child.gameObject);
		}
		
		for(int i=0;i<childList.Count;i++)
		{
			// DestroyImmediate removes each row at once rather than at the end of the frame, so
			// only the new rows sit under the grid when it repositions.
			DestroyImmediate(childList[i]);
		}
			
		// Mail past its limit is dropped before it is listed.
		MailController.GetInstance().clearExpiredMail();
		List<MailData> mailList = AccountController.GetInstance().Data.mailDataList;
		
		for(int i=0;i<mailList.Count;++i)
		{
			GameObject result = (GameObject)Instantiate(mailPrefab);
			result.GetComponentInChildren<MailGrid>().updateInfo(mailList[i]);
			result.GetComponent<UIDragScrollView>().scrollView = uiScrollView;
			// The world pose is copied before parenting. Local position, scale and rotation are
			// then reset, so every row starts at the grid origin with unit scale until the grid
			// lays it out.
			result.transform.position = uiGrid.transform.position;
			result.transform.rotation = uiGrid.transform.rotation;
			result.transform.parent = uiGrid.transform;
			result.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
			result.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			result.transform.localRotation = Quaternion.identity;
		}

		uiGrid.repositionNow = true;
	}
}
