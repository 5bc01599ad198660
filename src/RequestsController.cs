/*
 * Runs the game's social actions as coroutines: sending or requesting energy, sending invites and
 * brag messages, accepting received messages, and loading friends, leaderboard and messages when
 * the scene starts. Every send and receive coroutine checks one shared busy flag, sendingRequest,
 * so a call made while another runs exits at once. Most of them record currentAction and
 * pendingFriendId, call the native extension with success and failure callbacks, then poll each
 * frame until a callback clears the flag or requestTimeout seconds pass. The shared success
 * handler stores local entries, raises counters and fires OnActionComplete, which the button rows
 * use to disable themselves.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class RequestsController : MonoBehaviour {

    /// <summary>
    /// Seconds of waiting, summed from Time.deltaTime, after which a polling loop clears its busy
    /// flag; at 60 frames per second the default 5 is about 300 frames. The timeout itself shows no
    /// popup and records nothing.
    /// </summary>
    public double requestTimeout = 5;
    /// <summary>
    /// Expiry windows in seconds, each compared with server_time minus an entry's stored time when
    /// friends finish loading; the invite window is 60*60*24*31 = 2,678,400 seconds.
    /// </summary>
    public double sendEnergyExpireSeconds = 20;
    public double requestEnergyExpireSeconds = 20;
    public double requestInviteExpireSeconds = 60 * 60 * 24 * 31;

    /// <summary>
    /// One-byte message payload reused by every send: byte 0 carries the RequestMessageType, and
    /// receiveAll reads byte 0 of received messages to find energy requests. Each send overwrites
    /// it before passing it on.
    /// </summary>
    byte[] fdMsgData = new byte[1];

    /// <summary>
    /// Set by each send before the native call and read by onRequestComplete, which decides from
    /// currentAction what to record for pendingFriendId.
    /// </summary>
    RequestMessageType currentAction;
    /// <summary>
    /// The shared busy flag; set after confirmation and cleared by a callback, a timeout or an
    /// early failure path.
    /// </summary>
    bool sendingRequest;
    string pendingFriendId;

    /// <summary>
    /// True while loadFriends waits for its two-stage load; only the final stage sets
    /// loadFriendsSuccess to true.
    /// </summary>
    bool loadingFriends;
    bool loadFriendsSuccess;
    public bool LoadFriendsSuccess
    {
        get { return loadFriendsSuccess; }
    }

    bool loadingLeaderboard;
    bool loadLeaderboardSuccess;
    public bool LoadLeaderboardSuccess
    {
        get { return loadLeaderboardSuccess; }
    }

    /// <summary>
    /// Set in Awake, so the most recent instance to wake is the one other scripts reach.
    /// </summary>
    public static RequestsController Instance { get; private set; }
    /// <summary>
    /// Snapshot of messages taken by receiveAll so the accept-all success callback can raise
    /// OnMessageHandled for each one.
    /// </summary>
    List<KakaoGameMessages.GameMessage> pendingMessages = new List<KakaoGameMessages.GameMessage>();

    /// <summary>
    /// Raised by onRequestComplete with pendingFriendId and the action; subscribers compare both to
    /// update their own row. For receiveEnergy the id passed is the message id.
    /// </summary>
    public static System.Action<string, RequestMessageType> OnActionComplete;
    public static System.Action<KakaoGameMessages.GameMessage> OnMessageHandled;
    public static System.Action OnPrepareReceiveAll, OnReceiveAllComplete;

    //Message handling
    bool loadingMessages;
    /// <summary>
    /// Run after every successful message load and never cleared here, unlike
    /// loadMessageFailedCallbacks, which loadMessages collects from callers and drops after one
    /// failure.
    /// </summary>
    public System.Action loadMessageSuccessCallbacks;
    System.Action<string,string> loadMessageFailedCallbacks;

	// Use this for initialization
	void Awake () {
        Instance = this;
	}

    // Friends, leaderboard and messages are synchronized when the scene starts.
    void Start () {
        // loadLeaderboard loads friends first, so these two coroutines start all three
        // synchronisations and run side by side.
        StartCoroutine(loadLeaderboard());
        StartCoroutine(loadMessages());
	}

    /// <summary>
    /// Asks a friend for energy: confirms with a dialog, sends a game message tagged RequestEnergy
    /// with the player's own user id in the fdid= parameter, and waits for a callback or the
    /// timeout. On success onRequestComplete stores a RequestEntry for the friend.
    /// </summary>
    public IEnumerator sendEnergyRequest(string fdId)
    {
        if (sendingRequest)
            yield break;

        yield return StartCoroutine(MenuController.GetInstance().ShowRequestHeartDialog());
        if (!MenuController.GetInstance().confirmResponse)
            yield break;
        // Set only after confirmation, so a cancelled dialog leaves the controller free.
        sendingRequest = true;
        currentAction = RequestMessageType.RequestEnergy;
        pendingFriendId = fdId;

        
        fdMsgData[0] = (byte)RequestMessageType.RequestEnergy;

        string d_url = "fdid=" + KakaoGameUserInfo.Instance.user_id;
        KakaoNativeExtension.Instance.sendGameMessage(fdId, "heart request_talk", "heart request_game",
                                0,
                                d_url,
                                fdMsgData,
                                onSendEnergyRequestComplete,
                                onSendEnergyRequestFail);

        // Runs until a callback clears sendingRequest or requestTimeout seconds of frame time add
        // up.
        float timer = 0;
        while (sendingRequest)
        {
            timer += Time.deltaTime;
            if (timer >= requestTimeout)
                sendingRequest = false;
            yield return null;
        }
    }
    void onSendEnergyRequestComplete()
    {
        onRequestComplete();
    }
    void onSendEnergyRequestFail(string status, string error)
    {
        MenuController.GetInstance().ShowErrorPopup(status, error);
        sendingRequest = false;
    }

    /// <summary>
    /// Gives energy to a friend. batched picks the "send to all" message keys and callbacks;
    /// isResponse tags the action EnergyRespond instead of SendEnergy, so completion raises the
    /// sent counter without adding a sends entry, as respondEnergy needs.
    /// </summary>
    public IEnumerator sendEnergy(string fdId, bool batched = false, bool isResponse = false)
    {
        if (sendingRequest)
            yield break;

        yield return StartCoroutine(MenuController.GetInstance().ShowSendHeartDialog());
        if (!MenuController.GetInstance().confirmResponse)
            yield break;
        sendingRequest = true;
        
        //Set current action type.
        currentAction = isResponse ? RequestMessageType.EnergyRespond : RequestMessageType.SendEnergy;
        pendingFriendId = fdId;
        fdMsgData[0] = (byte)currentAction;

        if (!batched)
            KakaoNativeExtension.Instance.sendGameMessage(fdId, "heart send_talk", "heart send_game",
                                    1,
                                    null,
                                    fdMsgData,
                                    onSendEnergyComplete,
                                    onSendEnergyFail);
        else
            KakaoNativeExtension.Instance.sendGameMessage(fdId, "heart send to all_talk", "heart send to all_game",
                                1,
                                null,
                                fdMsgData,
                                onSendEnergyBatchedComplete,
                                onSendEnergyBatchedFail
                                );

        float timer = 0;
        while (sendingRequest)
        {
            timer += Time.deltaTime;
            if (timer >= requestTimeout)
                sendingRequest = false;
            yield return null;
        }
    }

    void onSendEnergyComplete()
    {
        onRequestComplete();
    }
    void onSendEnergyFail(string status, string error)
    {
        MenuController.GetInstance().ShowErrorPopup(status, error);
        sendingRequest = false;
    }

    /// <summary>
    /// Frees the flag without showing an error popup, unlike the other failure handlers.
    /// </summary>
    void onSendEnergyBatchedFail(string status, string error)
    {
        sendingRequest = false;
    }

    /// <summary>
    /// Sends energy to every leaderboard friend other than the player who has no send entry yet.
    /// One dialog confirms the batch and game info is reloaded; then each friend goes through
    /// sendEnergy in turn, and each of those calls shows its own confirmation dialog.
    /// </summary>
    public IEnumerator sendEnergyToAll()
    {
        if (sendingRequest)
            yield break;

        yield return StartCoroutine(MenuController.GetInstance().ShowSendHeartDialog());
        if (!MenuController.GetInstance().confirmResponse)
            yield break;

        // Holding the flag during LoadGameInfo rejects other actions; the lambda only runs on
        // failure and sets failed.
        sendingRequest = true;
        bool failed = false;
        yield return StartCoroutine(KakaoController.Instance.LoadGameInfo((a, b) =>
        {
            failed = true;
        }));

        if (failed)
        {
            sendingRequest = false;
            yield break;
        }
        // Cleared before the loop because sendEnergy exits at once while the flag is set.
        sendingRequest = false;

        foreach (KeyValuePair<string, KakaoGameFriends.LeaderboardFriend> kvp in KakaoGameFriends.Instance.leaderboardFriends)
        {
            if (kvp.Value.userid != KakaoGameUserInfo.Instance.user_id
                && AccountController.GetInstance().getSendEntry(kvp.Value.userid) == null)
            {
                // Waiting for each call keeps sends one at a time, each ending on its callback or
                // timeout.
                yield return StartCoroutine(sendEnergy(kvp.Value.userid));
            }
        }
    }
    void onSendEnergyBatchedComplete()
    {
        onRequestComplete();
    }

    /// <summary>
    /// Shared success path: frees the flag, then by currentAction stores a RequestEntry with the
    /// cached current time and saves local data (RequestEnergy, Invite, SendEnergy), raises the
    /// invite or sent-energy counter, or removes a bragged friend through ToldFd. ReceiveEnergy and
    /// ReceiveInvite only reach the event at the end.
    /// </summary>
    void onRequestComplete()
    {
        sendingRequest = false;

        if (currentAction == RequestMessageType.RequestEnergy)
        {
            AccountController.GetInstance().LocalData.requests.Add(new RequestEntry(pendingFriendId, TimeController.Instance.getCurrentTimeFromCache()));
            AccountController.GetInstance().saveLocalData();
        }
        else if (currentAction == RequestMessageType.Invite)
        {
            AccountController.GetInstance().LocalData.invites.Add(new RequestEntry(pendingFriendId, TimeController.Instance.getCurrentTimeFromCache()));
            AccountController.GetInstance().saveLocalData();
            // The counters run as separate coroutines, so OnActionComplete fires before they
            // finish.
            StartCoroutine(addInviteReceived(1));
        }
        else if (currentAction == RequestMessageType.SendEnergy)
        {
            AccountController.GetInstance().LocalData.sends.Add(new RequestEntry(pendingFriendId, TimeController.Instance.getCurrentTimeFromCache()));
            AccountController.GetInstance().saveLocalData();
            StartCoroutine(addSentEnergy(1));
        }
        else if (currentAction == RequestMessageType.EnergyRespond)
        {
            // Counts the energy sent in reply but stores no sends entry.
            StartCoroutine(addSentEnergy(1));
        }
        else if (currentAction == RequestMessageType.Tell)
        {
            ToldFd(pendingFriendId);
        }

        if (OnActionComplete != null)
            OnActionComplete(pendingFriendId, currentAction);
    }
    /// <summary>
    /// Shared failure path used by invites, brags and message accepts.
    /// </summary>
    void onRequestFail(string status, string error)
    {
        MenuController.GetInstance().ShowErrorPopup(status, error);
        sendingRequest = false;
    }

    /// <summary>
    /// Invites a friend after confirmation; success is reached only after a second native call
    /// reloads game user info, and the polling loop keeps counting across both calls.
    /// </summary>
    public IEnumerator sendInvite(string fdId)
    {
        if (sendingRequest)
            yield break;

        yield return StartCoroutine(MenuController.GetInstance().ShowInviteConfirmDialog());
        if (!MenuController.GetInstance().confirmResponse)
            yield break;

        sendingRequest = true;
        currentAction = RequestMessageType.Invite;
        pendingFriendId = fdId;
        KakaoNativeExtension.Instance.sendInviteGameMessage(fdId, "invite_request", null, onSendInviteComplete, onSendInviteFail);

        float timer = 0;
        while (sendingRequest)
        {
            timer += Time.deltaTime;
            if (timer >= requestTimeout)
                sendingRequest = false;
            yield return null;
        }
    }

    void onSendInviteComplete()
    {
        // Completion waits for user info to reload; if that reload fails, onRequestFail shows the
        // error and no invite is recorded.
        KakaoNativeExtension.Instance.loadGameUserInfo(onRequestComplete, onRequestFail);
    }
    void onSendInviteFail(string status, string error)
    {
        MenuController.GetInstance().ShowErrorPopup(status, error);
        sendingRequest = false;
    }

    /// <summary>
    /// Accepts one received message by id, raises OnMessageHandled with it, then reloads account
    /// data. An unknown id or a busy controller ends the coroutine at once.
    /// </summary>
    public IEnumerator receiveEnergy(string id)
    {
        if (!KakaoGameMessages.Instance.gameMessages.ContainsKey(id))
            yield break;

        if (sendingRequest)
            yield break;

        sendingRequest = true;
        currentAction = RequestMessageType.ReceiveEnergy;
        pendingFriendId = id;

        bool failed = false;
        bool accepting = true;
        
        // Read before accepting so the handler receives this message object.
        KakaoGameMessages.GameMessage pendingMsg = KakaoGameMessages.Instance.gameMessages[id];

        KakaoNativeExtension.Instance.acceptGameMessage(id,
                                        () =>
                                        {
                                            accepting = false;
                                            onRequestComplete();
                                            if (OnMessageHandled != null)
                                                OnMessageHandled(pendingMsg);
                                        }, (stat, err) =>
                                        {
                                            accepting = false;
                                            failed = true;
                                            onRequestFail(stat, err);
                                        }); 
        
        // The wait ends only when one of the two callbacks runs.
        while (accepting)
            yield return null;

        if (failed)
        {
            sendingRequest = false;
            yield break;
        }

        // Reloads account data after a successful accept; the flag is cleared again once it
        // finishes.
        yield return StartCoroutine(AccountController.GetInstance().reloadData());
        sendingRequest = false;
    }

    /// <summary>
    /// Accepts an energy request message, then sends energy back to fdid as a response. The
    /// accept's success callback only ends the wait; the send dialog, the sent counter and
    /// OnActionComplete with fdid and EnergyRespond all come from the nested sendEnergy.
    /// </summary>
    public IEnumerator respondEnergy(string id, string fdid)
    {
        if (sendingRequest)
            yield break;

        sendingRequest = true;
        currentAction = RequestMessageType.EnergyRespond;
        pendingFriendId = id;

        bool failed = false;
        bool accepting = true;
        KakaoNativeExtension.Instance.acceptGameMessage(id,
                                        () =>
                                        {
                                            accepting = false;

                                        }, (stat, err) =>
                                        {
                                            accepting = false;
                                            failed = true;
                                            onRequestFail(stat, err);
                                        });

        while (accepting)
            yield return null;

        if (failed)
        {
            sendingRequest = false;
            yield break;
        }

        // Must be cleared first, or sendEnergy would exit at its busy check.
        sendingRequest = false;
        yield return StartCoroutine(sendEnergy(fdid, false, true));
        
    }

    /// <summary>
    /// Sends a brag message whose localised text is formatted with score. On success
    /// onRequestComplete runs the Tell branch, which removes the friend from TellFdIds.
    /// </summary>
    public IEnumerator sendTell(string fdId, int score, int rank)
    {
        if (sendingRequest)
            yield break;

        yield return StartCoroutine(MenuController.GetInstance().ShowBragDialog());
        if (!MenuController.GetInstance().confirmResponse)
            yield break;

        sendingRequest = true;
        currentAction = RequestMessageType.Tell;
        pendingFriendId = fdId;

        KakaoNativeExtension.Instance.SendMessage(
            string.Format(Localization.instance.Get("tell_msg_content"), score),
            fdId,
            string.Empty,
            onRequestComplete,
            onRequestFail);

        float timer = 0;
        while (sendingRequest)
        {
            timer += Time.deltaTime;
            if (timer >= requestTimeout)
                sendingRequest = false;
            yield return null;
        }
    }

    /// <summary>
    /// Accepts every pending message. Each message is added to pendingMessages, and energy requests
    /// are first answered one by one through respondEnergy; then a single native call accepts them
    /// all and, on success, raises OnMessageHandled for each snapshot entry. Only the accept-all
    /// step is bounded by requestTimeout.
    /// </summary>
    public IEnumerator receiveAll()
    {
        //Check if halted.
        if (sendingRequest)
            yield break;

        //Set flag.
        sendingRequest = true;
        // Cleared each run so the success callback sees only this run's messages.
        pendingMessages.Clear();

        foreach (KeyValuePair<string, KakaoGameMessages.GameMessage> kvp in KakaoGameMessages.Instance.gameMessages)
        {
            pendingMessages.Add(kvp.Value);
            // data is checked for null before reading byte 0, so messages without a payload are
            // skipped.
            if (kvp.Value.data != null && kvp.Value.data[0] == (byte)RequestMessageType.RequestEnergy)     //Is energy request.
            {
                //Respond to the request first; respondEnergy returns at once while the flag is set.
                sendingRequest = false;
                yield return StartCoroutine(respondEnergy(kvp.Value.messageId, kvp.Value.senderId));
                sendingRequest = true;
            }
        }

        KakaoNativeExtension.Instance.acceptAllGameMessages(() =>
        {
            sendingRequest = false;
            for (int i = 0; i < pendingMessages.Count; i ++)
            {
                if (OnMessageHandled != null)
                    OnMessageHandled(pendingMessages[i]);
            }
        }, (stat, err) =>
        {
            sendingRequest = false;
            onRequestFail(stat, err);
        });

        float timer = 0;
        while (sendingRequest)
        {
            timer += Time.deltaTime;
            if (timer >= requestTimeout)
                sendingRequest = false;
            yield return null;
        }
    }

    /// <summary>
    /// Sends a ReceiveInvite-tagged message to a friend without a confirmation dialog; success goes
    /// straight to onRequestComplete.
    /// </summary>
    public IEnumerator sendInviteReceive(string fdId)
    {
        if (sendingRequest)
            yield break;

        sendingRequest = true;
        currentAction = RequestMessageType.ReceiveInvite;
        pendingFriendId = fdId;

        fdMsgData[0] = (byte)RequestMessageType.ReceiveInvite;

        KakaoNativeExtension.Instance.sendGameMessage(fdId, "send invite receive_talk", "send invite receive_game", 0,
                                null, fdMsgData, onRequestComplete, null);

        float timer = 0;
        while (sendingRequest)
        {
            timer += Time.deltaTime;
            if (timer >= requestTimeout)
                sendingRequest = false;
            yield return null;
        }
    }

    //Friends status synchronization.
    public IEnumerator loadFriends()
    {
        // Loads friends in two stages, the friend list and then game user info, and only the
        // second stage's success sets loadFriendsSuccess. A call made during a load first waits
        // for it to end, then starts a new load. On timeout the failure handler runs with status
        // "0".
        if (loadingFriends)     //Prevent multiple request if blocked.
        {
            while (loadingFriends)
            {
                yield return null;
            }
        }

        // Reset before the call, so LoadFriendsSuccess reads false until this load succeeds.
        loadFriendsSuccess = false;
        loadingFriends = true;
        KakaoNativeExtension.Instance.loadGameFriends(onLoadFriendsSuccess, onLoadFriendsFail);

        float timer = 0;
        while (loadingFriends)
        {
            timer += Time.deltaTime;
            if (timer >= requestTimeout)
            {
                loadingFriends = false;
                onLoadFriendsFail("0", "Timeout");
            }
            yield return null;
        }
    }

    void onLoadFriendsSuccess()
    {
        KakaoGameFriends.Instance.printToConsole();
        // Second stage; its callbacks end the load.
        KakaoNativeExtension.Instance.loadGameUserInfo(onFinishedLoadingFriendsSuccess, onFinishedLoadingFriendsFail);
    }
    void onLoadFriendsFail(string status, string error)
    {
        loadingFriends = false;
        loadFriendsSuccess = false;
    }

    /// <summary>
    /// Prunes expired entries from the requests, invites and sends lists. Loops run backward so
    /// RemoveAt does not shift entries not yet checked. Example: server_time 1000 and a request
    /// stored at t 975 gives 25 ≥ 20, so it is removed; one stored at 985 gives 15 and stays.
    /// </summary>
    void onFinishedLoadingFriendsSuccess()
    {
        loadingFriends = false;
        loadFriendsSuccess = true;
        //Clean requests states.
        for (int a = AccountController.GetInstance().LocalData.requests.Count - 1; a >= 0; a--)
            if (KakaoGameUserInfo.Instance.server_time - AccountController.GetInstance().LocalData.requests[a].t >= requestEnergyExpireSeconds)
                AccountController.GetInstance().LocalData.requests.RemoveAt(a);
        
        //Clean invites states.
        for (int a = AccountController.GetInstance().LocalData.invites.Count - 1; a >= 0; a--)
            if (KakaoGameUserInfo.Instance.server_time - AccountController.GetInstance().LocalData.invites[a].t >= requestInviteExpireSeconds)
                AccountController.GetInstance().LocalData.invites.RemoveAt(a);
        
        //Clean sends states.
        for (int a = AccountController.GetInstance().LocalData.sends.Count - 1; a >= 0; a--)
            if (KakaoGameUserInfo.Instance.server_time - AccountController.GetInstance().LocalData.sends[a].t >= sendEnergyExpireSeconds)
                AccountController.GetInstance().LocalData.sends.RemoveAt(a);
    }
    void onFinishedLoadingFriendsFail(string status, string error)
    {
        loadingFriends = false;
        loadFriendsSuccess = false;
    }

    //Leaderboard status synchronization.
    public IEnumerator loadLeaderboard()
    {
        // Loads friends first and calls the leaderboard API only when that fails. If friends load,
        // LoadLeaderboardSuccess stays false even though the friend data carries the leaderboard.
        yield return StartCoroutine(loadFriends());

        loadLeaderboardSuccess = false;
        if (loadFriendsSuccess)      //Do not request api when load friend is succesful: friend api contains leaderboard info.
            yield break;

        // Unlike loadFriends, a second call during a load returns at once instead of waiting.
        if (loadingLeaderboard)     //Prevent multiple request if blocked.
            yield break;


        loadingLeaderboard = true;
        KakaoNativeExtension.Instance.loadLeaderboard("DEFAULT", onLoadLeaderboardSuccess, onLoadLeaderboardFailed);

        float timer = 0;
        while (loadingLeaderboard)
        {
            timer += Time.deltaTime;
            if (timer >= requestTimeout)
            {
                loadingLeaderboard = false;
                onLoadLeaderboardFailed("0", "Timeout");
            }
            yield return null;
        }
    }

    void onLoadLeaderboardSuccess()
    {
        loadingLeaderboard = false;
        loadLeaderboardSuccess = true;
    }
    void onLoadLeaderboardFailed(string status, string error)
    {
        loadingLeaderboard = false;
        loadLeaderboardSuccess = false;
    }

    //Load game messages.
    public IEnumerator loadMessages(System.Action<string,string> callback = null)
    {
        // Loads game messages. A caller's failure callback joins a shared multicast delegate; a
        // call made while a load runs waits for it, up to requestTimeout, and returns without
        // starting another, so its callback hears only that load's failure. A failure invokes
        // every collected callback once and then drops them all; a success leaves them registered.
        if (callback != null)
            loadMessageFailedCallbacks += callback;
        
        float timer = 0;

        if (loadingMessages)     //Halt duplicate request.
        {
            while (loadingMessages)
            {
                timer += Time.deltaTime;
                if (timer >= requestTimeout)
                    loadingMessages = false;
                yield return null;
            }
            yield break;
        }
        
        loadingMessages = true;
        KakaoNativeExtension.Instance.loadGameMessages(() =>
        {
            loadingMessages = false;
            if (loadMessageSuccessCallbacks != null)
                loadMessageSuccessCallbacks();
        }, (string status, string message) =>
        {
            loadingMessages = false;
            if (loadMessageFailedCallbacks != null)
            {
                loadMessageFailedCallbacks(status, message);
                loadMessageFailedCallbacks = null;
            }
        });

        timer = 0;
        while (loadingMessages)
        {
            timer += Time.deltaTime;
            if (timer >= requestTimeout)
                loadingMessages = false;
            yield return null;
        }
    }

    /// <summary>
    /// Cache of downloaded textures by URL; only successful downloads are stored, so a failed URL
    /// is tried again on the next request.
    /// </summary>
    Dictionary<string, Texture2D> urlTextureMap = new Dictionary<string, Texture2D>();
    /// <summary>
    /// Uses a cached texture at once, otherwise starts a download. Two requests for the same URL
    /// before the first finishes each start a download, and the later one overwrites the cache
    /// entry.
    /// </summary>
    public void getThumbnailRequest(string url, UITexture uit_fd)
    {
        if (!urlTextureMap.ContainsKey(url))
        {
            StartCoroutine(_getThumbnail(url, uit_fd));
        }
        else
        {
            uit_fd.mainTexture = urlTextureMap[url];
        }
    }

    /// <summary>
    /// On error the texture is left unchanged.
    /// </summary>
    public IEnumerator _getThumbnail(string url, UITexture uit_fd)
    {
        WWW www_img = new WWW(url);

        yield return www_img;

        if (www_img.error == null)
        {
            urlTextureMap[url] = www_img.texture;
            uit_fd.mainTexture = urlTextureMap[url];
        }
    }

    /// <summary>
    /// Loads account data, adds val to the invite count, saves, then checks for a reward. The count
    /// is clamped to 0–255 because it is stored as a byte: 254 + 5 gives 255, not a wrapped 3.
    /// </summary>
    IEnumerator addInviteReceived(int val)
    {
        yield return StartCoroutine(AccountController.GetInstance().loadData());
        int lastInv = AccountController.GetInstance().Data.inv;
        AccountController.GetInstance().Data.inv = (byte)Mathf.Clamp(lastInv + val, 0, 255);
        yield return StartCoroutine(AccountController.GetInstance().saveData());
        yield return StartCoroutine(InvReward(lastInv, AccountController.GetInstance().Data.inv));
    }

    /// <summary>
    /// Same flow for the count of energy sent; the old and new values go to EngReward.
    /// </summary>
    public IEnumerator addSentEnergy(int val)
    {
        yield return StartCoroutine(AccountController.GetInstance().loadData());
        int lastEng = AccountController.GetInstance().Data.eng_snt;

        
        AccountController.GetInstance().Data.eng_snt = (byte)Mathf.Clamp(lastEng + val, 0, 255);
        
        yield return StartCoroutine(AccountController.GetInstance().saveData());
        yield return StartCoroutine(EngReward(lastEng, AccountController.GetInstance().Data.eng_snt));
    }

    /// <summary>
    /// Shows a popup only when the count crosses a threshold: 29 to 30 shows the first, 76 to 77
    /// the second. The else-if means one call shows at most one popup.
    /// </summary>
    IEnumerator InvReward(int lastInv, int thisInv)
    {
        if (lastInv < 30 && thisInv >= 30)
            MenuController.GetInstance().ShowPopUp(string.Format(Localization.instance.Get("You have unlocked {0} by inviting {0} people"),
                Strings.CharName(4), 30), Localization.instance.Get("Congratulations!"));
        else if (lastInv < 77 && thisInv >= 77)
            MenuController.GetInstance().ShowPopUp(string.Format(Localization.instance.Get("You have unlocked {0} by inviting {0} people"),
                Strings.CharName(6), 77), Localization.instance.Get("Congratulations!"));
        yield break;
    }

    /// <summary>
    /// Same crossing test for energy sent, with thresholds 50 and 300.
    /// </summary>
    IEnumerator EngReward(int lastEng, int thisEng)
    {
        if (lastEng < 50 && thisEng >= 50)
            MenuController.GetInstance().ShowPopUp(string.Format(Localization.instance.Get("eng_unlock_char"),
                Strings.CharName(3), 50), Localization.instance.Get("Congratulations!"));

        else if (lastEng < 300 && thisEng >= 300)
            MenuController.GetInstance().ShowPopUp(string.Format(Localization.instance.Get("eng_unlock_char"),
                Strings.CharName(5), 300), Localization.instance.Get("Congratulations!"));
        yield break;

    }

    //For brag.
    int cachedLastScore;
    /// <summary>
    /// cachedLastScore, declared above, is a high-water mark of the player's scores used by
    /// UpdateScore. tellFdIds holds the keys of friends passed in the last UpdateScore call; ToldFd
    /// removes each one after a brag completes.
    /// </summary>
    List<string> tellFdIds = new List<string>();
    public List<string> TellFdIds
    {
        get { return tellFdIds; }
    }

    /// <summary>
    /// -1 until UpdateScore finds a rank.
    /// </summary>
    int tellRank = -1;
    public int TellRank
    {
        get { return tellRank; }
    }
    /// <summary>
    /// Key of the best-ranked friend passed, or empty.
    /// </summary>
    public string passedTellFdId = string.Empty;
    /// <summary>
    /// Collects friends the new score passes. It first finds the player's own entry: if that season
    /// score is above score it returns early with the lists already cleared; otherwise tellRank
    /// starts at the player's rank. Other friends whose score lies in [cachedLastScore, score) are
    /// listed, and tellRank and passedTellFdId follow the lowest rank number met. Example:
    /// cachedLastScore 100, score 250; friends at 90, 100, 200 and 250 give 100 and 200.
    /// </summary>
    public void UpdateScore(int score)
    {
        int last = 0;
        string names = string.Empty;
        passedTellFdId = string.Empty;
        tellFdIds.Clear();
        foreach (KeyValuePair<string, KakaoGameFriends.LeaderboardFriend> kvp in KakaoGameFriends.Instance.leaderboardFriends)
        {
            if (kvp.Value.userid == KakaoGameUserInfo.Instance.user_id)
            {
                if (kvp.Value.seasonScore > score)
                    return;
                tellRank = kvp.Value.rank;
                last = kvp.Value.seasonScore;
                break;
            }
        }

        // cachedLastScore keeps the best of the stored score and the scores of earlier calls, so
        // a friend already passed is not listed again.
        if (last > cachedLastScore)
            cachedLastScore = last;

        foreach (KeyValuePair<string, KakaoGameFriends.LeaderboardFriend> kvp in KakaoGameFriends.Instance.leaderboardFriends)
        {
            if (kvp.Value.userid != KakaoGameUserInfo.Instance.user_id && kvp.Value.seasonScore >= cachedLastScore && kvp.Value.seasonScore < score)
            {
                tellFdIds.Add(kvp.Key);
                names += " " + kvp.Value.nickname;
                if (tellRank > kvp.Value.rank || tellRank == -1)
                {
                    tellRank = kvp.Value.rank;
                    passedTellFdId = kvp.Key;
                }
            }
        }
        // Raises the mark to score so the next call lists only friends at or above it.
        if (score > cachedLastScore)
            cachedLastScore = score;
    }
    public void ToldFd(string id)
    {
        tellFdIds.Remove(id);
    }

    int cachedRank = -1;

    /// <summary>
    /// Returns the higher of the player's leaderboard season score and cachedLastScore, or 0 when
    /// neither is set.
    /// </summary>
    public float getLastBestScore()
    {
        int last = 0;
        foreach (KeyValuePair<string, KakaoGameFriends.LeaderboardFriend> kvp in KakaoGameFriends.Instance.leaderboardFriends)
        {
            if (kvp.Value.userid == KakaoGameUserInfo.Instance.user_id)
            {
                last = kvp.Value.seasonScore;
                break;
            }
        }
        if (last < cachedLastScore)
            return cachedLastScore;
        return last;
    }
}
