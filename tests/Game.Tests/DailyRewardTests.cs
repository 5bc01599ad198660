using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The daily reward: once a day after the next 04:00, a roll for each owned skill. Seeds pick the rolls.
public class DailyRewardTests : SceneTest
{
	static RAD Data { get { return AccountController.GetInstance().Data; } }

	static string[] DailyEffects()
	{
		return GameController.GetInstance().getActivatedItems().Where(id => id.StartsWith("se_")).ToArray();
	}

	// Every skill at level 10, after the first launch's check (nothing owned then).
	static void OwnAllSkills()
	{
		EngineLoop.Step(30);
		for (int i = 1; i <= 7; i++) Data.sk[i] = 10;
		for (int i = 1; i <= 8; i++) Data.sk2[i] = 10;
	}

	// The app comes back to the front on a later day: the server time is past the stored next reward time.
	static void ResumeNextDay(int seed)
	{
		KakaoGameUserInfo.Instance.server_time = (long)Data.nextDayTime + 60;
		UnityEngine.Random.seed = seed;
		Find<DailyRewardController>().SendMessage("OnApplicationPause", false);
		EngineLoop.Step(5);
	}

	[Fact]
	public void OwnedSkillsAreRewardedOnceADayShownAndSaved()
	{
		OwnAllSkills();
		double next = TimeController.ConvertToTimestamp(DateTime.Today.AddDays(1).AddHours(4));
		Assert.Equal(next, Data.nextDayTime);

		ResumeNextDay(3);
		Assert.Equal(3, Data.gems);
		Assert.Equal(200, Data.gf_pt);
		Assert.Equal(new[] { "se_106", "se_107", "se_207" }, DailyEffects());
		Assert.Equal("You have been rewarded 130 Gift Points", MenuController.GetInstance().popupText);
		RAD saved = ESXMLSerializer.Deserialize<RAD>(AccountController.GetInstance()._config.radFileName);
		Assert.Equal(200, saved.gf_pt);
		Assert.Equal(next, saved.nextDayTime);

		// The same day again pays nothing.
		Find<DailyRewardController>().SendMessage("OnApplicationPause", false);
		EngineLoop.Step(5);
		Assert.Equal(200, Data.gf_pt);
	}

	[Fact]
	public void ANewDayEndsYesterdaysBoostsAndStoredFreeItemsAreUsedUp()
	{
		OwnAllSkills();
		ResumeNextDay(3);
		Data.fr_wg = 1;
		Click(MenuBtnType.purchase_item, "wing");
		EngineLoop.Step(5);
		// The day's wing boost pays for the wing; the stored one is kept.
		Assert.Equal(1, GameController.GetInstance().util_wing);
		Assert.Equal(1, Data.fr_wg);
		Assert.Equal(5, Data.hearts);

		ResumeNextDay(1);
		Assert.Empty(DailyEffects());
		Assert.Equal(25, Data.hearts);
		Assert.Equal(5, Data.fr_rb);
		Assert.Equal(530, Data.gold);
		// A stored draw coupon pays for the first draw.
		Click(MenuBtnType.start_draw_booster, 0);
		EngineLoop.Step(5);
		Assert.Equal(4, Data.fr_rb);
		Assert.Equal(530, Data.gold);
	}
}
