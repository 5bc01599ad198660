/*
 * Checks the game's hooks into outside services. It captures analytics reports through a Muneris
 * app-event callback and covers Muneris text messages, takeovers and cargo, VirtualStore purchase
 * answers, the Propeller badge and launch, and the title scene's event banner. The constructor
 * registers a new Reports and resets EventServer; Dispose resets it again and zeroes the Propeller
 * challenge count. Calls such as Application.OpenURL and the Propeller launch show up as console
 * lines, which Log captures. LoadTitle reloads the title scene so that its start-up login and
 * queries run again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Muneris.AppEvent;
using Muneris.Takeover;
using UnityEngine;
using Xunit;

// Analytics, Muneris messages and takeovers, the update prompt, Propeller and the event banner.
public class SocialServicesTests : SceneTest, IDisposable
{
	// Captures the game's analytics reports as an app-event callback registered with Muneris.
	class Reports : IAppEventCallback
	{
		/// <summary>
		/// Names and Args stay index-aligned: Args[i] holds the arguments that came with Names[i].
		/// </summary>
		public readonly List<string> Names = new List<string>();
		public readonly List<Hashtable> Args = new List<Hashtable>();
		public void OnEvent(string eventName, Hashtable args) { Names.Add(eventName); Args.Add(args); }
	}

	readonly Reports reports = new Reports();

	public SocialServicesTests()
	{
		// Each test instance registers its own callback, so reports start out empty.
		Muneris.Muneris.AddCallback(reports);
		EventServer.Reset();
	}

	public void Dispose()
	{
		EventServer.Reset();
		// Zeroed so that a badge count does not carry into the next test.
		PropellerSDK.ChallengeCount = 0;
	}

	static bool StepUntil(Func<bool> done)
	{
		for (int i = 0; i < 500 && !done(); i++)
		{
			EngineLoop.Step(1);
			Thread.Sleep(10);
		}
		return done();
	}

	static string Log(Action action)
	{
		// Console.Out is swapped only while the action runs and is restored in finally, even if
		// the action throws.
		TextWriter old = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		try { action(); }
		finally { Console.SetOut(old); }
		return log.ToString();
	}

	[Fact]
	public void MenuButtonsAreReportedByName()
	{
		Click(MenuBtnType.to_mail);
		Click(MenuBtnType.to_option);
		Click(MenuBtnType.to_achievement);
		// to_option is not reported, so only two names are expected.
		Assert.Equal(new[] { "to_mail", "to_achievement" }, reports.Names.ToArray());
	}

	[Fact]
	public void LevelUpsAreReportedByTheirEnglishNameAndAFirstLevelAsAnUnlock()
	{
		Localization.instance.currentLanguage = "English";
		// Level 1 is reported as an unlock and level 4 as a level up, carrying the name and
		// LevelReached.
		EquipmentsController.OnEquLvlUp(2, 1);
		EquipmentsController.OnEquLvlUp(2, 4);
		Assert.Equal(new[] { "Equipment Unlocked", "Equipment level up" }, reports.Names.ToArray());
		Assert.Equal(Strings.EquNameFromNum(2), reports.Args[1]["name"]);
		Assert.Equal(4, reports.Args[1]["LevelReached"]);
		// The language is still English after the report, so reporting does not change the current
		// language.
		Assert.Equal("English", Localization.instance.currentLanguage);

		// Invoking the static event directly adds a third report, whose amount arrives as the
		// string "100".
		AddCoinsBtn.OnCoinAdded(100);
		Assert.Equal("100", reports.Args[2]["amount"]);
	}

	[Fact]
	public void APurchasesAnswerIsReportedAsCancelledOrComplete()
	{
		Muneris.VirtualStore.VirtualStore.ProductPackages.Add(new Muneris.VirtualStore.ProductPackage("gems10", "0.99", 10));
		// The first purchase is not paid and is reported as cancelled; the second, after
		// TestPayNextPurchase, is reported as complete with the gem count as a string.
		Muneris.VirtualStore.VirtualStore.Purchase("gems10");
		Muneris.VirtualStore.VirtualStore.TestPayNextPurchase();
		Muneris.VirtualStore.VirtualStore.Purchase("gems10");
		Assert.Equal(new[] { "IAP cancelled", "IAP complete" }, reports.Names.ToArray());
		Assert.Equal("10", reports.Args[1]["gem"]);
	}

	[Fact]
	public void ATextMessageFromTheServiceShowsAsAPopup()
	{
		Muneris.Muneris.SendTextMessage("Hello runners");
		EngineLoop.Step(2);
		Assert.Equal(UIViewType.Popup, MenuController.GetInstance().GetTopView());
		Assert.Equal("Hello runners", Find<PopupViewController>().textLabel.text);
	}

	[Fact]
	public void AnOfferTakeoverMarksAnAdShowingUntilDismissed()
	{
		Takeovers.Available.Add("offers");
		Click(MenuBtnType.offer);
		Assert.True(MunerisController.GetInstance().IsShowingAD);
		Takeovers.Dismiss("offers");
		Assert.False(MunerisController.GetInstance().IsShowingAD);
	}

	[Fact]
	public void TheUpdatePromptOfTheCargoOpensTheStore()
	{
		// This cargo flag makes the version check require an update when the title scene loads.
		Muneris.Muneris.TestSetCargo("needCriticalUpdate", true);
		LoadTitle();
		EngineLoop.Step(2);
		Assert.True(Find<MunerisAppVersionController>().requireNewVersion);
		Assert.Equal(UIViewType.Dialog, MenuController.GetInstance().GetTopView());
		Assert.Equal("A new version is out. Please update.", MenuController.GetInstance().dialogText);
		// Confirming the dialog logs the OpenURL call with the store URL.
		Assert.Contains("Application.OpenURL " + Values.StoreURL(), Log(() => Click(MenuBtnType.confirm_dialog)));
	}

	[Fact]
	public void ThePropellerBadgeShowsWaitingChallengesAndTheButtonLaunches()
	{
		// The main view syncs the count after a second; leaving the splash shows the main view again.
		PropellerSDK.ChallengeCount = 3;
		// 40 frames cover the main view's one-second sync.
		EngineLoop.Step(40);
		// Pops at most three views until the main title view is on top.
		for (int i = 0; i < 3 && MenuController.GetInstance().GetTopView() != UIViewType.Title_Main; i++)
			Click(MenuBtnType.pop_view);
		MainViewController main = Find<MainViewController>();
		Assert.True(main.propellerNotifcation.activeSelf);
		Assert.Equal("3", main.propellerNotificationLabel.text);

		string log = Log(() => Click(MenuBtnType.to_propeller));
		Assert.Contains("Propeller: launch", log);
		Assert.Contains("to_propeller", reports.Names);
	}

	// A new load of the title scene starts the event client again, against the stand-in's events.
	static void LoadTitle()
	{
		Application.LoadLevel("title");
		EngineLoop.Step(1);
	}

	[Fact]
	public void TheEventBannerLoadsWhenTheTitleStarts()
	{
		// Events 8 (priority 1) and 7 (priority 2): the banner that loads links to event 8, so the
		// lower number wins.
		EventServer.Events.Add(new EventServer.Event { id = 7, priority = 2 });
		EventServer.Events.Add(new EventServer.Event { id = 8, priority = 1 });
		string link = null;
		Texture2D banner = null;
		EventSystemController.OnEventBannerLoadCompleted += (t, l) => { banner = t; link = l; };
		LoadTitle();

		Assert.True(StepUntil(() => banner != null));
		Assert.Equal(EventServer.Start() + "event/8", link);
		Assert.Equal(1, banner.width);
	}

	[Fact]
	public void ALaterStartLogsInAgainAndShowsABannerOnlyAsOftenAsItRepeats()
	{
		EventServer.Events.Add(new EventServer.Event { id = 1 });
		bool loggedIn = false, queried = false, shown = false;
		EventSystemController.OnEventBannerLoadCompleted += (t, l) => shown = true;
		LoadTitle();
		// The first load of the title shows event 1's banner.
		Assert.True(StepUntil(() => shown));

		shown = false;
		EventSystemController.OnLoginCompleted += () => loggedIn = true;
		EventSystemController.OnQueryCompleted += () => queried = true;
		// The second load logs in and queries again, but event 1 has no repeat set, so no banner
		// is shown this time.
		LoadTitle();
		Assert.True(StepUntil(() => queried));
		EngineLoop.Step(5);
		Assert.True(loggedIn);
		Assert.False(shown);
	}

	[Fact]
	public void ABannerFallsBackToItsDefaultLanguageAndAMissingImageFails()
	{
		// Event 2 offers only Korean, which is also its default, and has no image, so it fails
		// with a 404. Event 3's default, Japanese, is not among its languages, which gives the
		// language error.
		EventServer.Events.Add(new EventServer.Event { id = 2, languages = new[] { "Korean" }, defaultLang = "Korean", noImage = true });
		EventServer.Events.Add(new EventServer.Event { id = 3, languages = new[] { "Korean" }, defaultLang = "Japanese", priority = 5 });
		List<string> failures = new List<string>();
		EventSystemController.OnEventBannerLoadFailed += failures.Add;
		LoadTitle();

		// Both failures arrive, the language error first and then the 404.
		Assert.True(StepUntil(() => failures.Count == 2));
		Assert.Equal("Language setting error", failures[0]);
		Assert.StartsWith("404", failures[1]);
	}
}
