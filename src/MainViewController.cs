/*
 * Drives the main title screen: from Awake until OnDestroy it listens to account, menu and
 * Facebook events, and it refreshes the hearts, gift progress, mail badge, character sprite and
 * friend ranking list. OnEnable starts repeating timers for the labels. When the player is logged
 * in, it also polls Facebook every ten seconds for scores, app requests and invitable friends.
 * OnDisable cancels the energy, ranking-label and polling timers. When the main title view is
 * added or opened, pendUpdateElements is set so that an inactive object catches up in its next
 * OnEnable. Each polling routine calls Facebook only while the game state is VIEW.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class MainViewController : MonoBehaviour {
	public	UISprite[] energySpr;
	
	public	UILabel		energyLabel;
	public	UILabel		rankingTimeLabel;

	public	UIGrid			rankingGrid;
	public	UnityEngine.Object	rankingItem;
	public	UIScrollView	rankingScrollView;
	
	public	GameObject	messageObj;
	public	UILabel		messageLabel;

	public	GameObject	giftObj;
	public	UILabel		giftLabel;
	public	UISprite	giftBar;
	public	UILabel		giftLabel_points;
	
	public	UISprite	charSpr;

	public	GameObject	loginBtnObj;
	public	GameObject	rankingListObj;

	public	GameObject	propellerNotifcation;
	public	UILabel		propellerNotificationLabel;
	
	/// <summary>
	/// While true, SetEnergyLabel leaves the label untouched; account data updates and OnEnable
	/// clear it.
	/// </summary>
	private bool	refreshingEnergy = false;
	private	bool	refreshingRanking = false;
	
	/// <summary>
	/// Transforms of the ranking rows created under rankingGrid, kept so that the next rebuild can
	/// destroy them first.
	/// </summary>
	private	List<Transform>		rankingItems = new List<Transform>();
	
	/// <summary>
	/// Set when the main title view is added or opened; OnEnable uses it once to refresh the
	/// ranking and messages, then clears it.
	/// </summary>
	private bool	pendUpdateElements = false;
	
	private void ev_viewAdded(UIViewType obj)
	{
		if( obj == UIViewType.Title_Main )
		{
			pendUpdateElements = true;

			// An inactive object skips the refresh here, and the flag set above makes OnEnable do
			// the catch-up work later.
			if( !gameObject.activeInHierarchy ) return;
			SetViewElements();
		}
	}

	private void ev_viewOpened(UIViewType obj)
	{
		if( obj == UIViewType.Title_Main )
		{
			pendUpdateElements = true;

			if( !gameObject.activeInHierarchy ) return;
			SetViewElements();
		}
	}
	
	private void ev_viewRemoved(UIViewType obj)
	{
		if( obj == UIViewType.Title_Main )
			StopCoroutine("setElements");
	}

	private void ev_scoreUpdated()
	{
		SetRankingList();
	}

	private void ev_loggedIn()
	{
		loginBtnObj.SetActive(false);
		rankingListObj.SetActive(true);
		if( gameObject.activeInHierarchy )
		{
			// Cancelling before rescheduling keeps repeated login events from stacking duplicate
			// timers; here the first score poll comes after 10 s.
			CancelInvoke("getScoreRoutine");
			CancelInvoke("getAppRequestRoutine");
			CancelInvoke("getInvitableFriendsRoutine");
			InvokeRepeating("getScoreRoutine", 10.0f, 10.0f);
			InvokeRepeating("getAppRequestRoutine", 1.0f, 10.0f);
			InvokeRepeating("getInvitableFriendsRoutine", 1.0f, 10.0f);
		}
	}
	
	private void ev_loggedOut()
	{
		loginBtnObj.SetActive(true);
		rankingListObj.SetActive(false);
		if( gameObject.activeInHierarchy )
		{
			CancelInvoke("getScoreRoutine");
			CancelInvoke("getAppRequestRoutine");
			CancelInvoke("getInvitableFriendsRoutine");
		}
	}
	
	void Awake()
	{
		AccountController.OnRDataUpdated += onRDataUpdated;
		MenuController.OnViewAdded += ev_viewAdded;
		MenuController.OnViewOpened += ev_viewOpened;
		MenuController.OnViewRemoved += ev_viewRemoved;
		FacebookController.OnFacebookGotScore += ev_scoreUpdated;
		FacebookController.OnFacebookLoggedIn += ev_loggedIn;
		FacebookController.OnFacebookLoggedOut += ev_loggedOut;
	}
	
	void OnDestroy()
	{
		AccountController.OnRDataUpdated -= onRDataUpdated;
		MenuController.OnViewAdded -= ev_viewAdded;
		MenuController.OnViewOpened -= ev_viewOpened;
		MenuController.OnViewRemoved -= ev_viewRemoved;
		FacebookController.OnFacebookGotScore -= ev_scoreUpdated;
		FacebookController.OnFacebookLoggedIn -= ev_loggedIn;
		FacebookController.OnFacebookLoggedOut -= ev_loggedOut;
	}

	void onRDataUpdated()
	{
		refreshingEnergy = false;

		// The flag is cleared even while inactive, so the energy label resumes on the next enable.
		if( !gameObject.activeInHierarchy ) return;

		SetViewElements();
	}

	void OnEnable()
	{
		if( pendUpdateElements )
		{
			if( FacebookController.Instance.IsLoggedIn() )
				SetRankingList();
			refreshMessages();
			pendUpdateElements = false;
		}

		// The energy and ranking labels update every second starting at once; the mail badge
		// starts after 1 s.
		InvokeRepeating("SetEnergyLabel", 0.0f, 1.0f);
		InvokeRepeating("SetRankingLabel", 0.0f, 1.0f);
		InvokeRepeating("refreshMessages", 1.0f, 1.0f);

		if( PropellerExample.GetInstance() != null )
		{
			InvokeRepeating("GetPropellerChallengeCount", 1.0f, 10.0f);
		}

		SetViewElements();
		refreshingEnergy = false;
		
		loginBtnObj.SetActive( !FacebookController.Instance.IsLoggedIn() );
		rankingListObj.SetActive( FacebookController.Instance.IsLoggedIn() );
		
		// Every poll timer is cancelled and then rescheduled from the current login state, which
		// may have changed while the object was disabled.
		CancelInvoke("getScoreRoutine");
		CancelInvoke("getAppRequestRoutine");
		CancelInvoke("getInvitableFriendsRoutine");
		CancelInvoke("refreshSentEntriesRoutine");
		if( FacebookController.Instance.IsLoggedIn() )
		{
			InvokeRepeating("getScoreRoutine", 1.0f, 10.0f);
			InvokeRepeating("getAppRequestRoutine", 1.0f, 10.0f);
			InvokeRepeating("getInvitableFriendsRoutine", 1.0f, 10.0f);
		}
		InvokeRepeating("refreshSentEntriesRoutine", 1.0f, 10.0f);
	}
	
	void OnDisable()
	{
		CancelInvoke("SetEnergyLabel");
		CancelInvoke("SetRankingLabel");
		StopCoroutine("refreshRanking");
		StopCoroutine("refreshMessages");
		CancelInvoke("getScoreRoutine");
		CancelInvoke("getAppRequestRoutine");
		CancelInvoke("getInvitableFriendsRoutine");
		CancelInvoke("refreshSentEntriesRoutine");
	}

	void SetEnergyLabel()
	{
		if( refreshingEnergy ) return;
		
		// Worked examples. With 3 hearts and a regen time 125 s ahead, dif is 125 and the label
		// shows "2:05"; a past regen time clamps to "0:00". Otherwise the label shows the hearts
		// above five: 7 hearts gives "2", and 5 gives "0". If hearts is below five and regenTime
		// is 0, the clamp returns its lower bound, so the label shows "0".
		if( AccountController.GetInstance().Data.hearts <5 && AccountController.GetInstance().Data.heartRegenTime !=0 )
		{
			double	cur	= TimeController.Instance.getCurrentTimeFromCache();
			
			double	dif = (AccountController.GetInstance().Data.heartRegenTime - cur);
			double	sec = ( dif < 0 ) ? 0 : dif;
			
			// Minutes are not padded, but seconds are padded to two digits, as in 65 s becoming
			// "1:05".
			string	min	= ((int)(sec / 60.0)).ToString();
			string	second = ((int)sec % 60).ToString("00");
			energyLabel.text = min + ":" + second;
		}
		else
			energyLabel.text = Mathf.Clamp(AccountController.GetInstance().Data.hearts-5,0,AccountController.GetInstance().Data.hearts-5).ToString();
	}

	void SetViewElements()
	{
		if( charSpr != null )
		{
			// An empty charID falls back to the sprite for character 1.
			if( String.IsNullOrEmpty(AccountController.GetInstance().Data.charID) )
				charSpr.spriteName = Strings.SpriteNames.CharSqu(1);
			else
				charSpr.spriteName = Strings.SpriteNames.CharSqu(Values.CharNum(AccountController.GetInstance().Data.charID));
		}

		SetGift();
		SetPropellerUIObject();

		int hearts = AccountController.GetInstance().Data.hearts;
        // energySpr needs at least five entries; sprite i is shown when hearts is at least i+1, so
        // 3 hearts shows the first three.
        for( int i=0; i<5; i++ )
        {
            energySpr[i].enabled = (i+1 <= hearts);
        }
	}

	void SetRankingLabel()
	{
	}

	IEnumerator refreshRanking()
	{
		yield break;
	}

	void GetPropellerChallengeCount()
	{
		if( PropellerExample.GetInstance() != null )
		{
			PropellerSDK.SyncChallengeCounts();
		}
	}

	void SetRankingList()
	{
		// DestroyImmediate removes the old rows at once, so they are gone before the grid
		// repositions.
		for( int i=0; i<rankingItems.Count; i++ )
			DestroyImmediate(rankingItems[i].gameObject);
		rankingItems.Clear();
		
		// Each cached Facebook entry becomes one row, and its rank is its 1-based index in the
		// cached list order.
		List<FacebookUserData> ranking = FacebookController.Instance.GetFacebookUserDataFromCache();
		for( int i=0; i<ranking.Count; i++ )
		{
			GameObject rItem = (GameObject)Instantiate(rankingItem);

			rItem.GetComponentInChildren<RankingRequestBtn>().Init(ranking[i].id, i+1);
			rItem.GetComponent<UIDragScrollView>().scrollView = rankingScrollView;

			// The row is parented to the grid, then its local transform is reset so that it sits
			// at the grid origin at unit scale until the grid lays it out.
			rItem.transform.parent = rankingGrid.transform;
			rItem.transform.localPosition = new Vector3(0,0,0);
			rItem.transform.localScale = new Vector3(1,1,1);
			rItem.transform.localRotation = Quaternion.identity;
			rItem.name = (i+1).ToString()+". "+ranking[i].id;
			
			rankingItems.Add(rItem.transform);
		}
		// Asks UIGrid to lay out its children again, now including the new rows.
		rankingGrid.repositionNow = true;
	}
	
	/// <summary>
	/// Editor context-menu action that fills the grid with ten test rows, with the first one set up
	/// as the player's own row.
	/// </summary>
	[ContextMenu("test add")]
	void _SetRankingList()
	{
		for( int i=0; i<rankingItems.Count; i++ )
			DestroyImmediate(rankingItems[i].gameObject);
		rankingItems.Clear();
		
		for( int i=0; i<10; i++ )
		{
			GameObject rItem = (GameObject)Instantiate(rankingItem);
			
			if( i == 0 )
			{
				rItem.GetComponentInChildren<RankingRequestBtn>().test_Init_self(i+1);
			}
			else
			{
				rItem.GetComponentInChildren<RankingRequestBtn>().test_Init(i+1);
			}

			// Each test row's sprite is anchored on the left and right to the scroll view.
			rItem.GetComponent<UISprite>().leftAnchor.target = rankingScrollView.transform;
			rItem.GetComponent<UISprite>().rightAnchor.target = rankingScrollView.transform;

			rItem.GetComponent<UIDragScrollView>().scrollView = rankingScrollView;
			
			rItem.transform.parent = rankingGrid.transform;
			rItem.transform.localPosition = new Vector3(0,0,0);
			rItem.transform.localScale = new Vector3(1,1,1);
			rItem.transform.localRotation = Quaternion.identity;
			rItem.name = i.ToString()+". "+"USER_ID";
			
			rankingItems.Add(rItem.transform);
		}
		rankingGrid.repositionNow = true;
	}
	
	public void refreshMessages()
	{
		// The badge is shown only when there is at least one mail, and it displays the count.
		int mailCount = AccountController.GetInstance().Data.mailDataList.Count;
		if( mailCount > 0 )
		{
			messageObj.SetActive(true);
			messageLabel.text = mailCount.ToString();
		}
		else
		{
			messageObj.SetActive(false);
		}
	}

	void SetGift()
	{
		int gf_pt = AccountController.GetInstance().Data.gf_pt;
		// With 200 points per draw and gf_pt 450, the badge shows 2, the bar fills to 50/200 =
		// 0.25 and the label reads "50/200".
		if( gf_pt / Values.GiftPointsPerDraw() > 0 )
		{
			giftObj.SetActive(true);
			giftLabel.text	= (gf_pt / Values.GiftPointsPerDraw()).ToString();
		}
		else
		{
			giftObj.SetActive(false);
		}
		giftBar.fillAmount = (float)(gf_pt%Values.GiftPointsPerDraw()) / (float)Values.GiftPointsPerDraw();
		giftLabel_points.text = (gf_pt%Values.GiftPointsPerDraw())+"/200";
	}
    
    void SetPropellerUIObject()
    {
        if (PropellerExample.GetInstance() != null) {
            // challengeCount is held as a string; int.Parse throws if the string is not a number.
            int count = int.Parse(PropellerExample.GetInstance().challengeCount);
            if (count > 0) {
                propellerNotifcation.SetActive (true);
                propellerNotificationLabel.text = count.ToString ();
            } else {
                propellerNotifcation.SetActive (false);
            }
        } else {
            propellerNotifcation.SetActive (false);
        }
    }
	
	void getScoreRoutine()
	{
		// Scores are polled only when logged in, when a GameController exists and when its state
		// is VIEW.
		if( FacebookController.Instance.IsLoggedIn() && GameController.GetInstance() != null && GameController.GetCurrentGameState() == GameController.GAME_STATE.VIEW )
		{
			FacebookController.Instance.GetScore();
		}
	}
	
	void getAppRequestRoutine()
	{
		if( FacebookController.Instance.IsLoggedIn() && GameController.GetInstance() != null && GameController.GetCurrentGameState() == GameController.GAME_STATE.VIEW )
		{
			FacebookController.Instance.GetAppRequests();
		}
	}
	
	void getInvitableFriendsRoutine()
	{
		if( FacebookController.Instance.IsLoggedIn() && GameController.GetInstance() != null && GameController.GetCurrentGameState() == GameController.GAME_STATE.VIEW )
		{
			FacebookController.Instance.GetInvitableFriends();
		}
	}

	void refreshSentEntriesRoutine()
	{
		// Unlike the other polls, this one does not require a Facebook login.
		if( GameController.GetInstance() != null && GameController.GetCurrentGameState() == GameController.GAME_STATE.VIEW )
		{
			FacebookController.Instance.RefreshSentEntries();
		}
	}
}
