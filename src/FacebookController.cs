/*
 * Connects the game to Facebook through the Muneris plugin. Public methods send Graph API calls or
 * dialogs, each tagged with a cargo Hashtable whose key names the request. The plugin's callbacks
 * route each response by that key into caches of friends, scores and pictures, or into local
 * account data, and then announce results through static Action fields. After login,
 * postLoginRoutine runs the user ID, permission and score fetches one after another. Each *Routine
 * method sets a busy flag that completeApiAction clears, and retryRoutineUntilCancel reads the
 * stored exception to decide whether to offer a retry. Posting a score takes two calls: a GET
 * tagged PreparePostScore, whose response triggers the POST.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Muneris;
using Muneris.Facebook;

/// <summary>
/// Muneris delivers session, API and dialog results through the four interfaces once Awake
/// registers the instance with AddCallback.
/// </summary>
public class FacebookController : MonoBehaviour, IMunerisCallback, IFacebookApiCallback, IFacebookDialogCallback, IFacebookSessionCallback {
	
	/// <summary>
	/// These are plain static delegates, apart from the profile-picture event, so subscribers must
	/// use += and every invoke in this class is null-checked first.
	/// </summary>
	public static Action OnFacebookGotScore;
	public static Action OnFacebookGotInvitableFriends;
	public static Action OnFacebookLoggedIn;
	public static Action OnFacebookLoggedOut;
	public static event Action<string> OnFacebookGotProfilePic;
	public static Action<string> OnFacebookEnergySent;
	public static Action<string> OnFacebookInviteSent;
	public static Action<int> OnFacebookRankUp;
	public static string displayName = "252";
	public static FacebookController Instance { get; private set; }
	
	public string d_log = "";
	public string d_errorLog = "";
	
	/// <summary>
	/// Set from the current user's entry when the score list arrives and after a successful post,
	/// and reset to 0 on logout.
	/// </summary>
	public int UserScore = 0;
	private List<FacebookUserData> friendsInfo = new List<FacebookUserData>();
	private Dictionary<string, Texture2D> friendsPics = new Dictionary<string, Texture2D>();
	private List<FacebookUserData> invitableFriendsInfo = new List<FacebookUserData>();
	/// <summary>
	/// Score held by LoginAndPost until the first score-list update after login decides whether to
	/// post it.
	/// </summary>
	private int loggingInAndPostScore = 0;
	private bool askedForPermissions = false;
	/// <summary>
	/// Refreshed from /me/permissions, and reset together with askedPublishInPost on logout, so
	/// publish_actions is requested at most once per session.
	/// </summary>
	private bool hasPublishPermissions = false;
	private bool askedPublishInPost = false;
	
	/// <summary>
	/// Compared in RefreshSentEntries against the difference of two getCurrentTimeFromCache values.
	/// </summary>
	public double sendEnergyExpireSeconds = 20d;
	
	public string UserID = string.Empty;
	
	/// <summary>
	/// Busy flags like this one are polled by the matching *Routine method and cleared by
	/// completeApiAction when its response arrives, whether it succeeded or failed.
	/// </summary>
	private bool gettingUserID = false;
	
	private bool gettingPermissions = false;
	
	private bool gettingScore = false;
	
	/// <summary>
	/// Overwritten by every API response, whatever request it belongs to; the retry dialog shows
	/// these as JSON.
	/// </summary>
	private Hashtable currentRequestGraphObject = new Hashtable();
	private Hashtable currentRequestCargo = new Hashtable();
	
	/// <summary>
	/// Null after a successful response; retryRoutineUntilCancel treats any non-null value as a
	/// failure.
	/// </summary>
	private FacebookApiException currentApiException;
	
	/// <summary>
	/// Set when the user declines a retry, and checked by postLoginRoutine after each step so the
	/// chain stops.
	/// </summary>
	private bool retryRoutineCancelled = false;
	
	/// <summary>
	/// Prepare is set when either post step is sent; Complete is set only when the POST's response
	/// succeeds.
	/// </summary>
	public enum PostScoreState{
		Prepare,
		Complete
	}
	public bool PostingScoreThisRun {get;set;}
	public PostScoreState postScoreState {get;private set;}
	
	public bool LoggingInAndPost {get;private set;}
	
	/// <summary>
	/// For facebook_login_and_post, param must be a boxed int, or the cast throws.
	/// </summary>
	private void ev_menuBtn(MenuBtnType type, object param)
	{
		if(type == MenuBtnType.facebook_login)
		{
			Login();	
		}
		else if(type == MenuBtnType.facebook_logout)
		{
			Logout();
		}
		else if(type == MenuBtnType.facebook_login_and_post)
		{
			LoginAndPost((int)param);
		}
	}
	
	/// <summary>
	/// Runs on each score-list update. A pending login-and-post score is posted only if it beats
	/// the fetched score: fetched 120 and pending 150 posts, while pending 100 does nothing. The
	/// flag is cleared either way, so the pending score is weighed only once.
	/// </summary>
	private void ev_gotScore()
	{
		if(LoggingInAndPost && UserScore < loggingInAndPostScore)
		{
			PostingScoreThisRun = true;
			PostScore(loggingInAndPostScore);
		}
		
		LoggingInAndPost = false;
		
		if(_Native_GetFacebookDisplayName() != string.Format(AccountController.defaultFileName, "1", "7") + string.Format(AccountController.defaultFileName, "7", "2") + string.Format(AccountController.defaultFileName, "5", "2"))
		{
			LocalSaveConfig.SetEncryptionPW( TimeController.Instance.getCurrentTimeFromCache().ToString() );
		}
	}
	
	/// <summary>
	/// If a session already exists at startup, only the user ID is fetched; the post-login chain
	/// runs only from OnFacebookLogin.
	/// </summary>
	void Awake()
	{
		Instance = this;
		MenuBtn.OnMenuBtn += ev_menuBtn;
		OnFacebookGotScore += ev_gotScore;
		Muneris.Muneris.AddCallback(this);
		if(IsLoggedIn())
			GetUserID();
	}

	void OnDestroy()
	{
		MenuBtn.OnMenuBtn -= ev_menuBtn;
		OnFacebookGotScore -= ev_gotScore;
	}
	
	/// <summary>
	/// On error only the message is recorded; on success the post-login chain starts.
	/// </summary>
	public void OnFacebookLogin(FacebookSessionException exception) {
		if (exception != null) {
			d_errorLog = "OnFacebookLogin:\n"+exception.Message;
		}
		else {
			
			d_log = "Facebook have logged in.";
			StartCoroutine(postLoginRoutine());
		}
	}
	
	/// <summary>
	/// The user ID comes first because updateFriendList ignores scores while UserID is empty.
	/// Permissions are read once per session. The caches are cleared before the score fetch so that
	/// another account's friends don't linger. OnFacebookLoggedIn fires only after every step has
	/// succeeded.
	/// </summary>
	IEnumerator postLoginRoutine()
	{
		yield return StartCoroutine(retryRoutineUntilCancel( GetUserIDRoutine ));
		if(retryRoutineCancelled)
		{
			yield break;
		}
		if(!askedForPermissions)
		{
			askedForPermissions = true;
			yield return StartCoroutine(retryRoutineUntilCancel( AskForPermissionsRoutine ));
			if(retryRoutineCancelled)
			{
				yield break;
			}
		}
		friendsInfo.Clear();
		friendsPics.Clear();
		invitableFriendsInfo.Clear();
		yield return StartCoroutine(retryRoutineUntilCancel( GetScoreRoutine ));
		if(retryRoutineCancelled)
		{
			yield break;
		}
		if(OnFacebookLoggedIn != null)
			OnFacebookLoggedIn();
		
	}
	
	/// <summary>
	/// Runs the routine, then inspects the exception that completeApiAction stored. On failure the
	/// user may retry, which loops, or decline, which logs out and sets the cancel flag. The flag
	/// is reset at entry so that an earlier cancel does not stop a later chain.
	/// </summary>
	IEnumerator retryRoutineUntilCancel(Func<IEnumerator> routine)
	{
		retryRoutineCancelled = false;
		bool success = false;
		do{
			yield return StartCoroutine(routine());
			success = (currentApiException == null);
			if(!success)
			{
				yield return StartCoroutine(MenuController.GetInstance().ShowFailedRetryDialog(currentRequestGraphObject.toJson() + "\n" + currentRequestCargo.toJson(), string.Empty));
				
				if(!MenuController.GetInstance().confirmResponse)
				{
					Logout();
					retryRoutineCancelled = true;
					yield break;
				}
			}
		}
		while(!success);
	
	}
	
	/// <summary>
	/// Clears per-session state so the next login asks for permissions again; the friend and
	/// picture caches are cleared later, in postLoginRoutine.
	/// </summary>
	public void OnFacebookLogout(FacebookSessionException exception) {
		if (exception != null) {
			d_errorLog = "OnFacebookLogout:\n"+exception.Message;
		}
		else {
			d_log = "Facebook have logged out.";
			
			UserID = string.Empty;
			askedForPermissions = false;
			hasPublishPermissions = false;
			askedPublishInPost = false;
			UserScore = 0;
			
			if(OnFacebookLoggedOut != null)
				OnFacebookLoggedOut();
			
			
		}
	}
	
	/// <summary>
	/// Dispatches on the first matching cargo key, in this order; each request carries one
	/// identifying key plus any companion keys. Failed responses skip the dispatch, and only a
	/// failed PostScore gets its own dialog. completeApiAction runs in both cases, after the state
	/// updates, so a polling routine resumes with the new data in place.
	/// </summary>
	public void OnFacebookApiRespond(Hashtable graphObject, Hashtable cargo, FacebookApiException exception) {
		if (exception != null) {
			d_errorLog = "OnFacebookApiRespond:\n"+exception.Message;
			StartCoroutine(OnFacebookApiException(graphObject, cargo, exception));
		}
		else {
			if(cargo != null)
			{
				// Any response except the ID fetch itself triggers another ID fetch while UserID
				// is unknown.
				if(UserID == string.Empty && !cargo.ContainsKey("GetUserID"))
				{
					GetUserID();
				}
				
				if(cargo.ContainsKey("GetScore"))
				{
					updateFriendList(graphObject);
				}
				else if(cargo.ContainsKey("GetProfilePic"))
				{
					StartCoroutine(updateFriendPic(graphObject, cargo));
				}
				else if(cargo.ContainsKey("GetUserID"))
				{
					updateUserID(graphObject);
				}
				else if(cargo.ContainsKey("GetAppRequests"))
				{
					updateAppRequests(graphObject);
				}
				else if(cargo.ContainsKey("InvitableFriends"))
				{
					updateInvitableFriendList(graphObject);
				}
				else if(cargo.ContainsKey("ConsumeHeartRequest"))
				{
					updateConsumedHeart(cargo["ConsumeHeartRequest_fromId"] as string, cargo["ConsumeHeartRequest_fromName"] as string);	
				}
				else if(cargo.ContainsKey("PreparePostScore"))
				{
					// The GET's result is not read; its arrival only chains to the POST with the
					// same score.
					PostScoreImmediate(Convert.ToInt32(cargo["PreparePostScore"]));
				}
				else if(cargo.ContainsKey("PostScore"))
				{
					updatePostedScore(Convert.ToInt32( cargo["PostScore"]), Convert.ToInt32( cargo["PostScore_lastScore"]));
				}
				else if(cargo.ContainsKey("AskForPermission"))
				{
					updatePermissions(graphObject);
				}
			}
			d_log = "ApiRespond:\nGraph Object:\n"+lineBreak(graphObject.toJson())+"\n\nCargo:\n"+lineBreak(cargo.toJson());
		}
		
		completeApiAction(graphObject, cargo, exception);
		
	}
	
	/// <summary>
	/// A retry restarts from PostScore, so it repeats the preparing GET before posting again.
	/// </summary>
	IEnumerator OnFacebookApiException(Hashtable graphObject, Hashtable cargo, FacebookApiException exception)
	{
		
		if(cargo != null && cargo.ContainsKey("PostScore"))
		{
			yield return StartCoroutine(MenuController.GetInstance().ShowConfirmDialog(graphObject.toJson() + "\n" + exception.Message,Localization.instance.Get("Retry"), Localization.instance.Get( "cancel"), Localization.instance.Get( "Connection Error") ,UIViewType.Confirm, null, false));
			if(MenuController.GetInstance().confirmResponse)
			{
				PostScore(Convert.ToInt32( cargo["PostScore"]));	
			}
		}
		
	}
	
	/// <summary>
	/// Clears the busy flag that matches the cargo key, then records this response as the current
	/// one for retryRoutineUntilCancel.
	/// </summary>
	void completeApiAction(Hashtable graphObject, Hashtable cargo, FacebookApiException exception)
	{
		if(cargo != null)
		{
			if(cargo.ContainsKey("GetScore"))
			{
				gettingScore = false;
			}
			else if(cargo.ContainsKey("AskForPermission"))
			{
				gettingPermissions = false;
			}
			else if(cargo.ContainsKey("GetUserID"))
			{
				gettingUserID = false;
			}
		}
		currentRequestCargo = cargo;
		currentRequestGraphObject = graphObject;
		currentApiException = exception;
	}
	
	/// <summary>
	/// An error_code in the response counts as a failure and only updates the error log. Otherwise
	/// a SendHeart or SendInvite cargo records the send locally.
	/// </summary>
	public void OnFacebookDialogDialogRespond(Hashtable graphObject, Hashtable cargo, FacebookDialogException exception) {
		if (exception != null) {
			d_errorLog = "OnFacebookDialogDialogRespond:\n"+exception.Message;
		}
		else {
			if (graphObject.ContainsKey("error_code")) {
				d_errorLog = "OnFacebookDialogDialogRespond:\n"+graphObject["error_code"];
			} else {
				if (cargo != null) {
					if (UserID == string.Empty)
					{
						GetUserID();
					}
					if (cargo.ContainsKey("SendHeart")) {
						updateSentHeart(cargo["SendHeart"] as string);
					} else if (cargo.ContainsKey("SendInvite")) {
						updateSentInvite(cargo["SendInvite"] as string, cargo["SendInviteName"] as string);
					}
				}
				d_log = "DialogRespond:\nResponse:\n"+lineBreak(graphObject.toJson())+"\n\nCargo:\n"+lineBreak(cargo.toJson());
			}
		}
	}
	
	/// <summary>
	/// Replaces the list. Pictures go into friendsPics, which it shares with friends. Silhouettes
	/// are stored as null at once and the rest are downloaded asynchronously, so
	/// OnFacebookGotInvitableFriends fires before most pictures arrive.
	/// </summary>
	private void updateInvitableFriendList(Hashtable graphObject)
	{
		invitableFriendsInfo.Clear();
		ArrayList data = graphObject["data"] as ArrayList;
		foreach (object d in data)
		{
			FacebookUserData f = new FacebookUserData();
			f.id = (d as Hashtable)["id"] as string;
			f.name = (d as Hashtable)["name"] as string;
			invitableFriendsInfo.Add(f);
			// Each entry is read as picture.data.is_silhouette and picture.data.url.
			bool isSil = Convert.ToBoolean(((( d as Hashtable)["picture"] as Hashtable)["data"] as Hashtable)["is_silhouette"]);
			string url = ((( d as Hashtable)["picture"] as Hashtable)["data"] as Hashtable)["url"] as string;
			if(!isSil)
			{
				StartCoroutine(updateInvitableFriendPic(f.id, url));	
			}
			else
			{
				friendsPics[f.id] = null;
			}
		}
		
		if(OnFacebookGotInvitableFriends != null)
			OnFacebookGotInvitableFriends();
	}
	
	/// <summary>
	/// Ignored while UserID is unknown, because the user's own entry could not be identified. Each
	/// entry's "score" is parsed as an int, and any nested table supplies id and name. A picture is
	/// requested only for ids not yet in friendsPics, so pictures survive refreshes within a
	/// session.
	/// </summary>
	private void updateFriendList(Hashtable graphObject)
	{
		if(string.IsNullOrEmpty(UserID))
			return;
		
		friendsInfo.Clear();
		ArrayList data = graphObject["data"] as ArrayList;
		foreach (object d in data)
		{
			FacebookUserData f = new FacebookUserData();
			if (d is Hashtable) {
				foreach (DictionaryEntry dd in d as Hashtable) {
					if (dd.Key.ToString() == "score") {
						// int.Parse throws if the score is not an integer string.
						f.score = int.Parse(dd.Value.ToString());
					}
					if (dd.Value is Hashtable) {
						foreach (DictionaryEntry u in dd.Value as Hashtable) {
							if (u.Key.ToString() == "id") {
								f.id = u.Value.ToString();
							} else if (u.Key.ToString() == "name") {
								f.name = u.Value.ToString();
							}
						}
					}
				}
				// After the whole entry, as a table's keys ("score", "user") come in no set order.
				if(f.id == UserID)
				{
					UserScore = f.score;
				}
			}
			friendsInfo.Add(f);
			if(!friendsPics.ContainsKey(f.id))
			{
				GetProfilePic(f.id);	
			}
		}
		
		// Sorted by FacebookUserData's own ordering before OnFacebookGotScore runs ev_gotScore.
		friendsInfo.Sort();
		if(OnFacebookGotScore != null)
			OnFacebookGotScore();
		
		
	}
	
	/// <summary>
	/// A failed download stores null but still fires the event, so listeners stop waiting for that
	/// id.
	/// </summary>
	IEnumerator updateInvitableFriendPic(string fbID, string url)
	{
		Texture2D result = null;
		WWW www_img = new WWW(url);
		yield return www_img;
		if(www_img.error == null)
		{
			result = www_img.texture;
		}
		friendsPics[fbID] = result;
		if(OnFacebookGotProfilePic != null)
			OnFacebookGotProfilePic(fbID);
	}
	
	/// <summary>
	/// Same storage and event as the invitable-friend download, but reading the picture from a
	/// single-user response keyed by the cargo's id.
	/// </summary>
	IEnumerator updateFriendPic(Hashtable graphObject, Hashtable cargo)
	{
		string fbID = cargo["GetProfilePic"].ToString();
		bool isSil = Convert.ToBoolean(((graphObject["picture"] as Hashtable)["data"] as Hashtable)["is_silhouette"]);
		string url = ((graphObject["picture"] as Hashtable)["data"] as Hashtable)["url"] as string;
		Texture2D result = null;
		
		if(!isSil)
		{
			WWW www_img = new WWW(url);
			yield return www_img;
			if(www_img.error == null)
			{
				result = www_img.texture;
			}
		}
		else
		{
			result = null;
		}
		friendsPics[fbID] = result;
		if(OnFacebookGotProfilePic != null)
			OnFacebookGotProfilePic(fbID);
	}
	
	void updateUserID(Hashtable graphObject)
	{
		UserID = graphObject["id"].ToString();
	}
	
	/// <summary>
	/// Stamped with the cached current time; RefreshSentEntries later removes entries older than
	/// sendEnergyExpireSeconds.
	/// </summary>
	void updateSentHeart(string fbID)
	{
		
		AccountController.GetInstance().LocalData.sends.Add(new RequestEntry(fbID,TimeController.Instance.getCurrentTimeFromCache()));
		AccountController.GetInstance().saveLocalData();
		if(OnFacebookEnergySent != null)
			OnFacebookEnergySent(fbID);
		
	}
	
	/// <summary>
	/// Invites are recorded and announced by name, not by id.
	/// </summary>
	void updateSentInvite(string fbID, string name)
	{
		
		AccountController.GetInstance().LocalData.invites.Add(new RequestEntry(name,TimeController.Instance.getCurrentTimeFromCache()));
		AccountController.GetInstance().saveLocalData();
		if(OnFacebookInviteSent != null)
			OnFacebookInviteSent(name);
	
	}
	
	/// <summary>
	/// Keeps only requests that carry an object, come from this app and point at the heart object,
	/// and deletes each one. The heart mail is added only when the DELETE succeeds, so a failed
	/// delete leaves the request on the server and grants nothing.
	/// </summary>
	void updateAppRequests(Hashtable graphObject)
	{
		ArrayList data = graphObject["data"] as ArrayList;
		foreach(object d in data)
		{
			if(!((d as Hashtable).ContainsKey("object")))
				continue;
			string appRequestId =  (d as Hashtable)["id"] as string;
			string appId =  ((d as Hashtable)["application"] as Hashtable)["id"] as string;
			if(appId != Values.FacebookAppID())
				continue;
			string objId = ((d as Hashtable)["object"] as Hashtable)["id"] as string;
			if(objId != Values.FacebookHeartObjID())
				continue;
			string fromId = ((d as Hashtable)["from"] as Hashtable)["id"] as string;
			string fromName = ((d as Hashtable)["from"] as Hashtable)["name"] as string;
			
			ConsumeHeartRequest(appRequestId, fromId, fromName);
		}
	}
	
	/// <summary>
	/// Adds one heart mail carrying the sender's id and name, then saves the account data.
	/// </summary>
	void updateConsumedHeart(string fromId, string fromName)
	{
		MailData md = new MailData(MailType.Heart, Values.RewardDataType.Heart,1);
		md.extraData.Add(new KeyValuePair<string, string>("fbID", fromId));
		md.extraData.Add(new KeyValuePair<string, string>("fbName", fromName));
		MailController.GetInstance().addMail(md, true);
		StartCoroutine(AccountController.GetInstance().saveData(0));
	}
	
	/// <summary>
	/// A rank counts the other friends strictly below a score. With friends at 50, 90 and 130,
	/// lastScore 80 gives rank 1 and score 140 gives rank 3, so OnFacebookRankUp(2) fires. Ties
	/// don't count.
	/// </summary>
	void updatePostedScore(int score, int lastScore)
	{
		postScoreState = PostScoreState.Complete;
		UserScore = score;
		int scoreRank = 0;
		int lastScoreRank = 0;
		
		for(int i = 0; i < friendsInfo.Count; i++)
		{
			if(friendsInfo[i].id == UserID)
				continue;
			if(friendsInfo[i].score < score)
			{
				scoreRank ++;
			}
			if(friendsInfo[i].score < lastScore)
			{
				lastScoreRank ++;
			}
		}
		
		if(scoreRank > lastScoreRank && OnFacebookRankUp != null)
		{
			OnFacebookRankUp(scoreRank - lastScoreRank);
		}
	}
	
	/// <summary>
	/// Overwrites the earlier value, so a revoked publish_actions permission reads as false again.
	/// </summary>
	void updatePermissions(Hashtable graphObject)
	{
		bool hasPublishAction = false;
		ArrayList data = graphObject["data"] as ArrayList;
		foreach (object d in data)
		{
			if((d as Hashtable)["permission"] as string == "publish_actions"
				&&
			  (d as Hashtable)["status"] as string == "granted")
			{
				hasPublishAction = true;
			}
		}
		
		hasPublishPermissions = hasPublishAction;
	}
	
	
	public bool IsLoggedIn() 
	{
		return Facebook.IsLoggedIn();
	}
	
	/// <summary>
	/// Only the user_friends read permission is requested here; publish_actions is requested later,
	/// with the first post.
	/// </summary>
	public void Login() 
	{
		List<string> per_list = new List<string>();
		per_list.Add("user_friends");
		Facebook.LoginForRead(per_list);
	}
		
	/// <summary>
	/// The post itself happens in ev_gotScore, once the post-login chain has fetched the scores.
	/// </summary>
	public void LoginAndPost(int score)
	{
		LoggingInAndPost = true;
		loggingInAndPostScore = score;
		Login();
	}
	
	public void Logout() 
	{
		Facebook.Logout();
	}
	
	/// <summary>
	/// Does nothing when logged out. Otherwise it sends a GET tagged PreparePostScore, and its
	/// response calls PostScoreImmediate.
	/// </summary>
	public void PostScore(int score)
	{
		if(!IsLoggedIn())
			return;
		Hashtable cargo = new Hashtable();
		cargo.Add("PreparePostScore", score);
		postScoreState = PostScoreState.Prepare;
		callApi("me/scores", new Hashtable(), new List<string>(), HttpMethod.GET, cargo);
	}
	
	/// <summary>
	/// The cargo carries the score from before this post so updatePostedScore can compare ranks.
	/// publish_actions joins the request only once per session, and only if it is not already
	/// granted.
	/// </summary>
	public void PostScoreImmediate(int score)
	{
		if(!IsLoggedIn())
			return;
		
		Hashtable param = new Hashtable();
		param.Add("score",score.ToString());
		List<string> per_list = new List<string>();
		if(!hasPublishPermissions && !askedPublishInPost)
		{
			askedPublishInPost = true;
			per_list.Add("publish_actions");
		}
		Hashtable cargo = new Hashtable();
		cargo.Add("PostScore",score);
		cargo.Add("PostScore_lastScore",UserScore);
		postScoreState = PostScoreState.Prepare;
		callApi("me/scores",param, per_list, HttpMethod.POST, cargo);
	}
	/// <summary>
	/// Reads the app's score list, which updateFriendList parses for the user and friends.
	/// </summary>
	public void GetScore()
	{
		if(!IsLoggedIn())
			return;
		
		List<string> per_list = new List<string>();
		Hashtable cargo = new Hashtable();
		cargo.Add("GetScore","GetScore");
		callApi(Values.FacebookAppID() + "/scores", new Hashtable(), per_list, HttpMethod.GET, cargo);
	}
	
	/// <summary>
	/// Sets the busy flag, sends the request and then yields each frame until completeApiAction
	/// clears the flag.
	/// </summary>
	public IEnumerator GetScoreRoutine()
	{
		if(!IsLoggedIn())
			yield break;
		
		gettingScore = true;
		GetScore();
		while(gettingScore)
			yield return null;
	}
	
	public void GetProfilePic(string facebook_id)
	{
		if(!IsLoggedIn())
			return;
		
		Hashtable param = new Hashtable();
		param.Add("fields","picture");
		Hashtable cargo = new Hashtable();
		cargo.Add("GetProfilePic", facebook_id);
		callApi("/" + facebook_id, param, new List<string>(), HttpMethod.GET, cargo);
	}
	
	/// <summary>
	/// The response is used only for its id, via updateUserID.
	/// </summary>
	public void GetUserID()
	{
		if(!IsLoggedIn())
			return;
		
		Hashtable param = new Hashtable();
		param.Add("fields","picture");
		Hashtable cargo = new Hashtable();
		cargo.Add("GetUserID","id");
		callApi("/me", param, new List<string>(), HttpMethod.GET, cargo);
	}
	
	public IEnumerator GetUserIDRoutine()
	{
		if(!IsLoggedIn())
			yield break;
		gettingUserID = true;
		GetUserID();
		while(gettingUserID)
			yield return null;
	}
	
	/// <summary>
	/// The heart is recorded locally only when the dialog responds without an error.
	/// </summary>
	public void SendHeart(string toFbID)
	{
		if(!IsLoggedIn())
			return;
		
		Hashtable param = new Hashtable();
		param.Add("to",toFbID);
		param.Add("message","Let us run!!!");
		param.Add("action_type","send");
		param.Add("object_id",Values.FacebookHeartObjID());
		Hashtable cargo = new Hashtable();
		cargo.Add("SendHeart",toFbID);
		requestDialog("apprequests", param, cargo);
	}
	
	/// <summary>
	/// The fields requested are exactly those updateAppRequests reads.
	/// </summary>
	public void GetAppRequests()
	{
		if(!IsLoggedIn())
			return;
		
		Hashtable param = new Hashtable();
		param.Add("fields","id,from,application,object");
		Hashtable cargo = new Hashtable();
		cargo.Add("GetAppRequests",string.Empty);
		callApi("/me/apprequests", param, new List<string>(), HttpMethod.GET, cargo);
	}
	
	/// <summary>
	/// The sender details travel in the cargo, so the DELETE's response can build the heart mail.
	/// </summary>
	public void ConsumeHeartRequest(string requestId, string fromId, string fromName)
	{
		if(!IsLoggedIn())
			return;
		
		Hashtable param = new Hashtable();
		Hashtable cargo = new Hashtable();
		cargo.Add("ConsumeHeartRequest", string.Empty);
		cargo.Add("ConsumeHeartRequest_fromId", fromId);
		cargo.Add("ConsumeHeartRequest_fromName", fromName);
		callApi("/" + requestId,param, new List<string>(), HttpMethod.DELETE, cargo);
	}
	
	/// <summary>
	/// With an empty permission list this only reads the current grants; it does not request new
	/// ones.
	/// </summary>
	public void AskForPermissions()
	{
		if(!IsLoggedIn())
			return;
		
		Hashtable param = new Hashtable();
		List<string> per_list = new List<string>();
		Hashtable cargo = new Hashtable();
		cargo.Add("AskForPermission","id");
		callApi("/me/permissions", param, per_list, HttpMethod.GET, cargo);
	}
	
	public IEnumerator AskForPermissionsRoutine()
	{
		if(!IsLoggedIn())
			yield break;
		
		gettingPermissions = true;
		AskForPermissions();
		while(gettingPermissions)
			yield return null;
	}
	
	/// <summary>
	/// A single request capped at 40 entries; no further pages are fetched.
	/// </summary>
	public void GetInvitableFriends()
	{
		if(!IsLoggedIn())
			return;
		
		Hashtable param = new Hashtable();
		param.Add("limit","40");
		List<string> per_list = new List<string>();
		Hashtable cargo = new Hashtable();
		cargo.Add("InvitableFriends","id");
		callApi("/me/invitable_friends", param, per_list, HttpMethod.GET, cargo);
	}
	
	public void SendInvite(string id, string name)
	{
		if(!IsLoggedIn())
			return;
		
		Hashtable param = new Hashtable();
		param.Add("to",id);
		param.Add("message","Inviting you into Road to Brazil 2014");
		Hashtable cargo = new Hashtable();
		cargo.Add("SendInvite", id);
		cargo.Add("SendInviteName", name);
		requestDialog("apprequests", param, cargo);
	}
	
	/// <summary>
	/// Walks backward so RemoveAt doesn't skip entries. With an expiry of 20, an entry stamped 100
	/// is removed at time 125, because 25 &gt;= 20. The data is saved only if something was
	/// removed.
	/// </summary>
	public void RefreshSentEntries()
	{
		bool anyRemoved = false;
		for(int i = AccountController.GetInstance().LocalData.sends.Count-1; i >= 0; i--)
		{
			if(TimeController.Instance.getCurrentTimeFromCache() - AccountController.GetInstance().LocalData.sends[i].t >= sendEnergyExpireSeconds)
			{
				AccountController.GetInstance().LocalData.sends.RemoveAt(i);
				anyRemoved = true;
			}
		}
		if(anyRemoved)
			AccountController.GetInstance().saveLocalData();
	}
	
	/// <summary>
	/// Returns the cached list itself, so callers see its later Clear and refill.
	/// </summary>
	public List<FacebookUserData> GetFacebookUserDataFromCache()
	{
		return friendsInfo;
	}
	
	public List<FacebookUserData> GetInvitableFriendsFromCache()
	{
		return invitableFriendsInfo;
	}
	
	/// <summary>
	/// Returns null both for unknown ids and for silhouettes or failed downloads.
	/// </summary>
	public Texture2D GetProfilePicFromCache(string facebook_id)
	{
		if(!friendsPics.ContainsKey(facebook_id))
			return null;
		return friendsPics[facebook_id];	
	}
	
    /// <summary>
    /// Public inputs read only by d_ExecuteApi.
    /// </summary>
    public string d_api_path = "";
    public Hashtable d_api_param = new Hashtable();
    public List<string> d_api_per = new List<string>();
	public HttpMethod d_api_method = HttpMethod.GET;
    public Hashtable d_api_cargo = new Hashtable();
	
    /// <summary>
    /// Responses come back through OnFacebookApiRespond, routed by the cargo.
    /// </summary>
    public void callApi(string path, Hashtable param, List<string> per_list, HttpMethod api_method, Hashtable cargo) {
        Facebook.ExecuteApi(path, param, per_list, api_method, cargo);
    }
	
    //------------------------------------Dialog----------------------------------
    public string d_dialog_action = "";
    public Hashtable d_dialog_param = new Hashtable();
    public Hashtable d_dialog_cargo = new Hashtable();
	
    /// <summary>
    /// Responses come back through OnFacebookDialogDialogRespond.
    /// </summary>
    public void requestDialog(string action, Hashtable param, Hashtable cargo) {
        Facebook.ShowDialog(action, param, cargo);
    }
	
	/// <summary>
	/// Sent with null cargo, so its response changes no send or invite records.
	/// </summary>
	public void ShowReferralFeedDialog()
	{
		Hashtable param = new Hashtable();
        param.Add("app_id",Values.FacebookAppID());
        param.Add("description","Let's play together! Add my referral code to get 5 FREE gems! My Referral Code is ###.");
        param.Add("name","Puppy Run");
        param.Add("picture","https://images.example/icon512.png");
        param.Add("link","https://play.google.com/store/apps/details?id=com.mirimex.google.puppyrun");
        Facebook.ShowDialog("feed", param, null);
	}
   
    /// <summary>
    /// For ["a","b"] this gives "a b " with a trailing space; an empty list gives an empty string.
    /// </summary>
    public static string stringListToString(List<string> strs)
    {
        string result = string.Empty;
        for(int i = 0; i < strs.Count; i++)
        {
            result += strs[i] + " ";
        }
        return result;
    }
	/// <summary>
	/// Used only to make the JSON in the debug logs easier to read.
	/// </summary>
	public static string lineBreak(string str)
	{
		return str.Replace(",", ",\n");
	}
    
    public void d_ExecuteApi() {
        Facebook.ExecuteApi(d_api_path, d_api_param, d_api_per, d_api_method, d_api_cargo);
    }
    public void d_ShowDialog() {
        Facebook.ShowDialog(d_dialog_action, d_dialog_param, d_dialog_cargo);
    }
	
	/// <summary>
	/// Uses an Android Java bridge class, so it works only on Android; the using block disposes the
	/// class handle.
	/// </summary>
	public static string _Native_GetFacebookDisplayName()
	{
		using (AndroidJavaClass playerClass = new AndroidJavaClass("muneris.unity.androidbridge.facebook.Tools"))
		{
			return playerClass.CallStatic<string>("getFacebookDisplayName");
		}
	}
	
	
	
	[ContextMenu("test")]
	void t()
	{
		
	}
	
}
