/*
 * Exercises the title scene's Facebook flow against Muneris.Facebook's Graph table, which the
 * constructor fills before each test with three friends' scores and pictures. Tests click menu
 * buttons, step frames while the login runs, and then read MainViewController's ranking rows,
 * FacebookController's state and AccountController's send, mail and invite entries. The player has
 * id 1000 and a score of 300; Ann (500) and Bob (350) rank above them, and Bob's picture is a
 * silhouette. After a login the tests expect the encryption password to have changed and RAD reads
 * to throw.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Muneris.Facebook;
using UnityEngine;
using Xunit;

// Facebook: log in and out, friend scores and the main view's ranking, posting a score, hearts, app requests and invites.
// Every friend-score load runs into the display-name check: the encryption password becomes the current time.
public class SocialFacebookTests : SceneTest
{
	/// <summary>
	/// Builds a Hashtable from alternating key and value arguments, so nested calls mirror the
	/// shape of Graph's JSON. An odd count throws IndexOutOfRangeException on the last key's
	/// missing value.
	/// </summary>
	static Hashtable Table(params object[] pairs)
	{
		Hashtable t = new Hashtable();
		for (int i = 0; i < pairs.Length; i += 2)
			t[pairs[i]] = pairs[i + 1];
		return t;
	}

	// The app's friend scores (the player "1000" among them), each friend with a picture.
	public SocialFacebookTests()
	{
		ArrayList scores = new ArrayList();
		// Each row holds an id, a name and a score, all as strings, in that order.
		foreach (string[] f in new[] { new[] { "1000", "Me", "300" }, new[] { "2001", "Ann", "500" }, new[] { "2002", "Bob", "350" } })
		{
			scores.Add(Table("score", f[2], "user", Table("id", f[0], "name", f[1])));
			// Each picture URL points to the image path under EventServer's root; only 2002 has
			// is_silhouette set to true.
			Facebook.Graph[f[0]] = Table("picture", Table("data", Table("is_silhouette", f[0] == "2002", "url", EventServer.Start() + "img/" + f[0] + ".png")));
		}
		// The scores list is keyed as the app id followed by /scores, the path the score load is
		// answered from.
		Facebook.Graph[Values.FacebookAppID() + "/scores"] = Table("data", scores);
	}

	// A button, then the frames that the login's steps (user id, permissions, scores) take.
	static void ClickAndWait(MenuBtnType type, object parameter = null)
	{
		Click(type, parameter);
		EngineLoop.Step(10);
	}

	/// <summary>
	/// The true argument includes inactive rows, so hidden rows such as the player's own are
	/// listed; each read builds a new list.
	/// </summary>
	static List<RankingRequestBtn> Ranking { get { return new List<RankingRequestBtn>(Find<MainViewController>().rankingGrid.GetComponentsInChildren<RankingRequestBtn>(true)); } }

	[Fact]
	public void LoggingInListsTheFriendsRankingOnTheMainViewAndResetsThePassword()
	{
		// Read before the login so it can be compared afterwards.
		string installPassword = LocalSaveConfig.GetEncryptionPW();
		ClickAndWait(MenuBtnType.facebook_login);

		MainViewController main = Find<MainViewController>();
		Assert.False(main.loginBtnObj.activeSelf);
		Assert.True(main.rankingListObj.activeSelf);
		// Rows are ordered by score, highest first: Ann 500, Bob 350, Me 300.
		Assert.Equal(new[] { "Ann", "Bob", "Me" }, Ranking.ConvertAll(r => r.uiLabel_name.text));
		Assert.Equal("1", Ranking[0].uiLabel_rank.text);
		// The player's own row exists but is inactive.
		Assert.False(Ranking[2].gameObject.activeSelf);
		Assert.Equal(300, FacebookController.Instance.UserScore);

		// The display name from the native bridge is not the constant: RAD's hashes no longer verify.
		Assert.NotEqual(installPassword, LocalSaveConfig.GetEncryptionPW());
		// Reading hearts after the login throws NullReferenceException; the asserts expect RAD to
		// be unreadable in this state.
		Assert.Throws<NullReferenceException>(() => AccountController.GetInstance().Data.hearts.ToString());
	}

	[Fact]
	public void LoggingOutShowsTheLoginButtonAgain()
	{
		ClickAndWait(MenuBtnType.facebook_login);
		ClickAndWait(MenuBtnType.facebook_logout);
		Assert.True(Find<MainViewController>().loginBtnObj.activeSelf);
		Assert.False(Find<MainViewController>().rankingListObj.activeSelf);
		Assert.Equal(string.Empty, FacebookController.Instance.UserID);

		// Logging in again while the score load fails once: the retry dialog's Retry loads the scores anew.
		Facebook.TestFailNextCall(Values.FacebookAppID() + "/scores");
		ClickAndWait(MenuBtnType.facebook_login);
		Assert.Equal(UIViewType.Confirm, MenuController.GetInstance().GetTopView());
		ClickAndWait(MenuBtnType.confirm_positive);
		Assert.NotEqual(UIViewType.Confirm, MenuController.GetInstance().GetTopView());
		Assert.True(Find<MainViewController>().rankingListObj.activeSelf);
		Assert.Equal(300, FacebookController.Instance.UserScore);
	}

	[Fact]
	public void PicturesLoadForFriendsAndASilhouetteHasNone()
	{
		ClickAndWait(MenuBtnType.facebook_login);
		// Polls for up to 300 frames with 10 ms sleeps, because the download finishes outside the
		// stepped frames.
		for (int i = 0; i < 300 && FacebookController.Instance.GetProfilePicFromCache("2001") == null; i++)
		{
			EngineLoop.Step(1);
			System.Threading.Thread.Sleep(10);
		}
		// The served image is 1 pixel wide.
		Assert.Equal(1, FacebookController.Instance.GetProfilePicFromCache("2001").width);
		// Nothing is cached for the friend whose picture is a silhouette.
		Assert.Null(FacebookController.Instance.GetProfilePicFromCache("2002"));
		// Ranking[0] is Ann and her picture texture is shown; Ranking[1] is Bob and his stays
		// disabled.
		Assert.True(Ranking[0].uit_fd.enabled);
		Assert.False(Ranking[1].uit_fd.enabled);
	}

	[Fact]
	public void AScoreAboveTheLoadedOneIsPostedFromTheResultAndCountsTheRanksGained()
	{
		int ranksGained = 0;
		// OnFacebookRankUp is a static event; the handler keeps the last count of ranks gained.
		FacebookController.OnFacebookRankUp += n => ranksGained = n;
		// Posting 400 over the loaded 300 passes Bob (350) but not Ann (500), so one rank is
		// gained.
		ClickAndWait(MenuBtnType.facebook_login_and_post, 400);

		Assert.True(FacebookController.Instance.PostingScoreThisRun);
		Assert.Equal(FacebookController.PostScoreState.Complete, FacebookController.Instance.postScoreState);
		Assert.Equal(400, FacebookController.Instance.UserScore);
		Assert.Equal(1, ranksGained);
		// The next score poll reads the posted score back.
		EngineLoop.Step(30 * 10);
		Assert.Equal(400, FacebookController.Instance.UserScore);
		Assert.Equal("400", Ranking.Find(r => r.uiLabel_name.text == "Me").uiLabel_mark.text);
	}

	[Fact]
	public void AScoreBelowTheLoadedOneIsNotPosted()
	{
		// 200 is below the loaded 300, so nothing is posted and the login-and-post flag is
		// cleared.
		ClickAndWait(MenuBtnType.facebook_login_and_post, 200);
		Assert.False(FacebookController.Instance.PostingScoreThisRun);
		Assert.Equal(300, FacebookController.Instance.UserScore);
		Assert.False(FacebookController.Instance.LoggingInAndPost);
	}

	[Fact]
	public void AHeartSentFromTheRankingIsRecordedUntilItExpires()
	{
		Click(MenuBtnType.to_title_from_game);
		ClickAndWait(MenuBtnType.facebook_login);
		// Ranking[0] is Ann (2001); her row's OnClick sends the heart.
		Ranking[0].gameObject.SendMessage("OnClick");
		EngineLoop.Step(2);

		// Recorded; the heart-sent listeners then read RAD and crash on its hashes, which the login's display-name check left stale.
		Assert.NotNull(AccountController.GetInstance().getSendEntry("2001"));
		// After 30 × 31 frames the send entry has expired and the lookup returns null.
		EngineLoop.Step(30 * 31);
		Assert.Null(AccountController.GetInstance().getSendEntry("2001"));
	}

	[Fact]
	public void HeartRequestsFromThisAppBecomeHeartMailInOnePoll()
	{
		// Of the four requests, r1 and r4 come from this app and carry the heart object; r2 comes
		// from another app, and r3 has neither field.
		Facebook.Graph["me/apprequests"] = Table("data", new ArrayList {
			Table("id", "r1", "application", Table("id", Values.FacebookAppID()), "object", Table("id", Values.FacebookHeartObjID()), "from", Table("id", "2001", "name", "Ann")),
			Table("id", "r4", "application", Table("id", Values.FacebookAppID()), "object", Table("id", Values.FacebookHeartObjID()), "from", Table("id", "2002", "name", "Bob")),
			Table("id", "r2", "application", Table("id", "other"), "object", Table("id", Values.FacebookHeartObjID()), "from", Table("id", "2002", "name", "Bob")),
			Table("id", "r3", "from", Table("id", "2002", "name", "Bob")) });
		int mail = AccountController.GetInstance().getMailDataList().Count;
		Click(MenuBtnType.to_title_from_game);
		ClickAndWait(MenuBtnType.facebook_login);
		// The extra 45 frames cover one request poll after the login.
		EngineLoop.Step(45);

		List<MailData> mails = AccountController.GetInstance().getMailDataList();
		// Two new mails, one each for r1 and r4; Graph's request list is left with two of its four
		// entries.
		Assert.Equal(mail + 2, mails.Count);
		Assert.Equal(MailType.Heart, mails[mails.Count - 1].mailType);
		Assert.Equal(2, ((ArrayList)Facebook.Graph["me/apprequests"]["data"]).Count);
	}

	[Fact]
	public void AnInvitableFriendIsInvitedFromTheInviteView()
	{
		// A single invitable friend, Cy, with a silhouette and an empty picture URL.
		Facebook.Graph["me/invitable_friends"] = Table("data", new ArrayList {
			Table("id", "i1", "name", "Cy", "picture", Table("data", Table("is_silhouette", true, "url", ""))) });
		Click(MenuBtnType.to_title_from_game);
		ClickAndWait(MenuBtnType.facebook_login);
		EngineLoop.Step(45);
		Click(MenuBtnType.to_invite);

		InviteRequestBtn row = Find<InviteViewController>().uiGrid.GetComponentInChildren<InviteRequestBtn>();
		Assert.Equal("Cy", row.uiLabel_name.text);
		row.gameObject.SendMessage("OnClick");
		EngineLoop.Step(2);
		// The invite entry is keyed by the name Cy, and the row's collider is switched off so it
		// cannot be clicked again.
		Assert.NotNull(AccountController.GetInstance().getInviteEntry("Cy"));
		Assert.False(row.GetComponent<Collider>().enabled);
	}
}
