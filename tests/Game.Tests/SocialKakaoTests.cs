/*
 * Drives the Kakao social features: it seeds KakaoGameFriends leaderboard entries,
 * KakaoGameMessages game messages and invite-kit requests, then presses rows or menu buttons and
 * answers the Confirm dialogs. Sent messages are read back from KakaoNativeExtension's
 * sentMessages, and records are read from AccountController's request, send and invite entries.
 * Row builds a friend-row button outside any view by reflection; other tests take rows from the
 * views' grids. The waiting helpers step frames up to a bound, and also sleep between frames where
 * a download is involved.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using Xunit;

// Kakao friends: energy requests, sends, receipts, invites, brags, loads and the leaderboard's top friend.
public class SocialKakaoTests : SceneTest
{
	/// <summary>
	/// Stores the friend under its id, so a repeated id replaces the earlier entry; the nickname is
	/// "n" + id, which later asserts match (n2, n3).
	/// </summary>
	static KakaoGameFriends.LeaderboardFriend Friend(string id, int score, int rank, string picture = "")
	{
		KakaoGameFriends.LeaderboardFriend f = new KakaoGameFriends.LeaderboardFriend { userid = id, nickname = "n" + id, seasonScore = score, rank = rank, profileImageUrl = picture };
		KakaoGameFriends.Instance.leaderboardFriends[id] = f;
		return f;
	}

	static void Message(string id, string sender, RequestMessageType kind)
	{
		// The first data byte carries the RequestMessageType, the same form in which sent messages
		// are checked.
		KakaoGameMessages.Instance.gameMessages[id] = new KakaoGameMessages.GameMessage { messageId = id, senderId = sender, data = new byte[] { (byte)kind } };
	}

	// Answers the confirm dialog the action shows (within a few frames).
	static void Confirm(bool yes = true)
	{
		// Waits at most 10 frames and then asserts the dialog is on top, so a missing dialog fails
		// here rather than at a later, less clear assert.
		for (int i = 0; i < 10 && MenuController.GetInstance().GetTopView() != UIViewType.Confirm; i++)
			EngineLoop.Step(1);
		Assert.Equal(UIViewType.Confirm, MenuController.GetInstance().GetTopView());
		Click(yes ? MenuBtnType.confirm_positive : MenuBtnType.confirm_negative);
	}

	// A friend row as a friends list holds it: the button with its widgets, initialized for a message and its sender.
	static T Row<T>(string messageId, string friendId) where T : MonoBehaviour
	{
		// Collider and UIButton come first, the way a list row has them, and the collider is what
		// the asserts check for locking.
		GameObject row = new GameObject(typeof(T).Name);
		row.AddComponent<BoxCollider>();
		row.AddComponent<UIButton>();
		T btn = row.AddComponent<T>();
		// Fills each public field with a new component of that field's type on its own GameObject,
		// so Init finds no null labels or sprites.
		foreach (System.Reflection.FieldInfo f in typeof(T).GetFields())
			f.SetValue(btn, new GameObject(f.Name).AddComponent(f.FieldType));
		// Init is called with (friendId) when messageId is null and with (messageId, friendId)
		// otherwise; an argument count that doesn't fit Init makes Invoke throw.
		typeof(T).GetMethod("Init").Invoke(btn, messageId == null ? new object[] { friendId } : new object[] { messageId, friendId });
		return btn;
	}

	static List<KakaoNativeExtension.SentMessage> Sent { get { return KakaoNativeExtension.Instance.sentMessages; } }
	static RAD Data { get { return AccountController.GetInstance().Data; } }
	// The popup the action shows once its save has gone through.
	static string PopupText
	{
		get
		{
			// Waits up to 30 frames for a popup, then reads the label whether or not one came.
			for (int i = 0; i < 30 && MenuController.GetInstance().GetTopView() != UIViewType.Popup; i++)
				EngineLoop.Step(1);
			return Find<PopupViewController>().textLabel.text;
		}
	}
	/// <summary>
	/// The cached current time, used as a send time that has not yet expired.
	/// </summary>
	static double Now { get { return TimeController.Instance.getCurrentTimeFromCache(); } }

	[Fact]
	public void AFriendIsAskedForEnergyFromTheEnergyRequestView()
	{
		Friend("1", 100, 2);
		// Friend 2 also appears in the energy-request list, with appUserId app2.
		KakaoGameInviteKit.instance.energyRequestFriends["2"] = Friend("2", 300, 1);
		KakaoGameInviteKit.instance.energyRequests.Add(new KakaoGameInviteKit.EnergyRequest { id = "2", appUserId = "app2" });

		Click(MenuBtnType.energy_request);
		FriendEnergyRequestBtn row = Find<EnergyRequestViewController>().uiGrid.GetComponentInChildren<FriendEnergyRequestBtn>();
		Press(row);
		Confirm();

		Assert.False(row.GetComponent<Collider>().enabled);
		// The request is addressed to appUserId, not to the friend id, and carries data byte 0.
		Assert.Equal("app2", Sent[0].receiverId);
		Assert.Equal(0, Sent[0].data[0]);
		Assert.Equal("fdid=1", Sent[0].executeUrl);
		Assert.NotNull(AccountController.GetInstance().getRequestEntry("app2"));
	}

	[Fact]
	public void AnAskedFriendsRowLocksAndADeclinedAskSendsNothing()
	{
		Friend("2", 300, 1);
		FriendRequestBtn row = Row<FriendRequestBtn>(null, "2");
		Press(row);
		// Declining sends nothing and leaves the row clickable; accepting on the second press
		// sends, locks the row and relabels it REQUESTED.
		Confirm(false);
		Assert.Empty(Sent);
		Assert.True(row.GetComponent<Collider>().enabled);

		Press(row);
		Confirm();
		Assert.Equal("2", Sent[0].receiverId);
		Assert.False(row.GetComponent<Collider>().enabled);
		Assert.Equal("REQUESTED", row.uiLabel_btnWording.text);
	}

	[Fact]
	public void SendAllSendsToFriendsNotSentToAndTheFiftiethHeartUnlocksACharacter()
	{
		Friend("1", 100, 3);
		Friend("2", 200, 2);
		Friend("3", 300, 1);
		// Friend 3 already has a send entry timed now, so send_all skips them; the asserts also
		// expect nothing sent to friend 1.
		AccountController.GetInstance().LocalData.sends.Add(new RequestEntry("3", Now));
		// 49 hearts sent so far, so this send brings the count to 50, the number that unlocks
		// character 3.
		Data.eng_snt = 49;

		Click(MenuBtnType.send_all);
		// Two Confirm dialogs come up in turn, and both are accepted.
		Confirm();
		Confirm();

		Assert.Single(Sent);
		Assert.Equal("2", Sent[0].receiverId);
		Assert.Equal((byte)RequestMessageType.SendEnergy, Sent[0].data[0]);
		Assert.NotNull(AccountController.GetInstance().getSendEntry("2"));
		Assert.Equal(50, Data.eng_snt);
		Assert.Contains(Strings.CharName(3) + " by sending 50", PopupText);
		Assert.True(Find<CharactersController>().isCharPurchaseUnlocked(3));
	}

	[Fact]
	public void AReceivedHeartIsAcceptedAndARequestIsAnsweredWithAHeart()
	{
		Friend("2", 200, 2);
		Friend("3", 300, 1);
		Message("m1", "2", RequestMessageType.SendEnergy);
		Message("m2", "3", RequestMessageType.RequestEnergy);

		ReceiveEnergyBtn receive = Row<ReceiveEnergyBtn>("m1", "2");
		// Accepting m1 needs no confirm: the message is removed and the row is locked.
		Press(receive);
		Assert.False(KakaoGameMessages.Instance.gameMessages.ContainsKey("m1"));
		Assert.False(receive.GetComponent<Collider>().enabled);

		RespondEnergyBtn respond = Row<RespondEnergyBtn>("m2", "3");
		Press(respond);
		// Answering m2 sends EnergyRespond to friend 3 and raises eng_snt from 0 to 1, but records
		// no send entry for friend 3.
		Confirm();
		Assert.Empty(KakaoGameMessages.Instance.gameMessages);
		Assert.Equal("3", Sent[0].receiverId);
		Assert.Equal((byte)RequestMessageType.EnergyRespond, Sent[0].data[0]);
		Assert.Null(AccountController.GetInstance().getSendEntry("3"));
		Assert.Equal(1, Data.eng_snt);
		Assert.False(respond.GetComponent<Collider>().enabled);
	}

	[Fact]
	public void ReceiveAllAnswersEachRequestThenAcceptsEveryMessage()
	{
		Message("m1", "2", RequestMessageType.SendEnergy);
		Message("m2", "3", RequestMessageType.RequestEnergy);
		List<string> handled = new List<string>();
		// OnMessageHandled is a static event; the handler records each handled message id.
		RequestsController.OnMessageHandled += m => handled.Add(m.messageId);

		Click(MenuBtnType.receive_all);
		// A single confirm covers both messages: the request is answered, then every message is
		// accepted.
		Confirm();

		Assert.Equal("3", Sent[0].receiverId);
		Assert.Equal((byte)RequestMessageType.EnergyRespond, Sent[0].data[0]);
		Assert.Empty(KakaoGameMessages.Instance.gameMessages);
		Assert.Contains("m1", handled);
		Assert.Contains("m2", handled);
	}

	[Fact]
	public void TheThirtiethInviteShowsItsUnlock()
	{
		// 29 invites so far, so this invite makes 30, the count whose unlock popup is checked.
		Data.inv = 29;
		// sendInvite is a coroutine, started directly for friend id 5 and given frames to reach
		// its confirm.
		RequestsController.Instance.StartCoroutine(RequestsController.Instance.sendInvite("5"));
		EngineLoop.Step(2);
		Confirm();

		Assert.Equal("invite", Sent[0].kind);
		Assert.Equal("5", Sent[0].receiverId);
		Assert.NotNull(AccountController.GetInstance().getInviteEntry("5"));
		Assert.Equal(30, Data.inv);
		Assert.Contains("by inviting 30 people", PopupText);
	}

	[Fact]
	public void AFriendPassedByTheScoreIsBraggedToFromTheTellView()
	{
		Friend("1", 100, 3);
		Friend("2", 150, 2);
		Friend("3", 500, 1);
		// A score of 200 passes friend 2 (150) but not friend 3 (500), so only 2 is listed and the
		// player's rank becomes 2.
		RequestsController.Instance.UpdateScore(200);
		Assert.Equal(new List<string> { "2" }, RequestsController.Instance.TellFdIds);
		Assert.Equal(2, RequestsController.Instance.TellRank);

		Click(MenuBtnType.to_tell);
		TellRequestBtn row = Find<TellRequestViewController>().uiGrid.GetComponentInChildren<TellRequestBtn>();
		Assert.Equal("n2", row.uiLabel_name.text);
		Press(row);
		Confirm();

		Assert.Equal("talk", Sent[0].kind);
		Assert.Equal("2", Sent[0].receiverId);
		// Bragging to friend 2 removes them from TellFdIds and locks the row.
		Assert.Empty(RequestsController.Instance.TellFdIds);
		Assert.False(row.GetComponent<Collider>().enabled);
	}

	[Fact]
	public void AScoreBelowThePlayersBestPassesNoFriend()
	{
		Friend("1", 300, 1);
		Friend("2", 150, 2);
		// Friend 2's 150 is below 200, yet the asserts expect no friend to be listed.
		RequestsController.Instance.UpdateScore(200);
		Assert.Empty(RequestsController.Instance.TellFdIds);
	}

	[Fact]
	public void FriendsLoadAtStartAndALoadDropsExpiredEntries()
	{
		// The friends load has already succeeded during the scene's start.
		Assert.True(RequestsController.Instance.LoadFriendsSuccess);
		AccountData local = AccountController.GetInstance().LocalData;
		double server = KakaoGameUserInfo.Instance.server_time;
		// Requests are timed against the server: one 30 s in the past is dropped and one 60 s
		// ahead is kept; invites 32 days old are dropped and one an hour old is kept.
		local.requests.Add(new RequestEntry("old", server - 30));
		local.requests.Add(new RequestEntry("new", server + 60));
		local.invites.Add(new RequestEntry("old", server - 32 * 24 * 3600));
		local.invites.Add(new RequestEntry("new", server - 3600));

		// Running loadFriends again is what prunes the expired entries.
		RequestsController.Instance.StartCoroutine(RequestsController.Instance.loadFriends());
		EngineLoop.Step(2);

		Assert.Equal("new", Assert.Single(local.requests).id);
		Assert.Equal("new", Assert.Single(local.invites).id);
	}

	[Fact]
	public void TheStageViewShowsTheTopFriendWithTheirPicture()
	{
		string picture = EventServer.Start() + "img/p3.png";
		Friend("2", 200, 2);
		// With this public data the view is expected to show character sprite 4 and equipment
		// sprite 2.
		Friend("3", 300, 1, picture).publicData = System.Text.Encoding.UTF8.GetBytes("<RADP><data>24</data></RADP>");
		Click(MenuBtnType.to_stage_info, "1");
		MenuController.GetInstance().AddView(UIViewType.Stage_info);
		EngineLoop.Step(2);

		StageInfoViewController view = Find<StageInfoViewController>();
		Assert.Equal("n3", view.nameLabel.text);
		Assert.Equal("300", view.scoreLabel.text);
		Assert.Equal(Strings.SpriteNames.CharSmall(4), view.charSpr.spriteName);
		Assert.Equal(Strings.SpriteNames.Equ(2), view.equSpr.spriteName);
		// The picture arrives asynchronously, so StepUntil waits for it; the served image is 1
		// pixel wide.
		Assert.True(StepUntil(() => view.playerTex.mainTexture != null));
		Assert.Equal(1, view.playerTex.mainTexture.width);
	}

	[Fact]
	public void AThumbnailIsCachedByAddressAndAFailedOneIsNot()
	{
		string root = EventServer.Start();
		UITexture first = new GameObject("a").AddComponent<UITexture>(), second = new GameObject("b").AddComponent<UITexture>(), third = new GameObject("c").AddComponent<UITexture>();
		// The first request downloads the image; later requests for the same address get a texture
		// without any stepping, and the same object each time.
		RequestsController.Instance.getThumbnailRequest(root + "img/p.png", first);
		Assert.True(StepUntil(() => first.mainTexture != null));
		RequestsController.Instance.getThumbnailRequest(root + "img/p.png", second);
		RequestsController.Instance.getThumbnailRequest(root + "img/p.png", third);
		Assert.NotNull(second.mainTexture);
		Assert.Same(second.mainTexture, third.mainTexture);

		UITexture missing = new GameObject("c").AddComponent<UITexture>();
		// A missing file leaves no texture; frames plus a sleep give the failed response time to
		// come back first.
		RequestsController.Instance.getThumbnailRequest(root + "none.png", missing);
		EngineLoop.Step(30);
		Thread.Sleep(200);
		EngineLoop.Step(2);
		Assert.Null(missing.mainTexture);
	}

	/// <summary>
	/// Steps up to 500 frames, sleeping 10 ms after each, and returns the final check so callers
	/// can assert on it.
	/// </summary>
	static bool StepUntil(Func<bool> done)
	{
		for (int i = 0; i < 500 && !done(); i++)
		{
			EngineLoop.Step(1);
			Thread.Sleep(10);
		}
		return done();
	}
}
