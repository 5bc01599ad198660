using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Achievements: the AchievementController that the stage, character and equipment controllers create as they wake.
public class DailyAchievementTests : SceneTest
{
	static RAD Data { get { return AccountController.GetInstance().Data; } }

	static AchievementProfile Profile(string id)
	{
		AchievementController a = AchievementController.GetInstance();
		return Enumerable.Range(0, a.getAchievementProfileCount()).Select(a.getAchievementProfileAt).Single(p => p.id == id);
	}

	[Fact]
	public void AReachedPlayerLevelIsRewardedOnceByMail()
	{
		List<string> rewarded = new List<string>();
		AchievementController.OnAchievementRewarded += p => rewarded.Add(p.id);
		EngineLoop.Step(5);
		// Levels are paid on the way back to the title after a run.
		Data.lvl = 4;
		Data.exp = 500;
		Click(MenuBtnType.to_title_from_game);
		Assert.Equal(5, Data.lvl);
		Assert.Equal(new[] { "level_5" }, rewarded);
		MailData mail = Data.mailDataList.Last();
		Assert.Equal(MailType.Achievement, mail.mailType);
		Assert.Equal(Values.RewardDataType.GiftPoint, mail.mailRewardType);
		Assert.Equal(100, mail.value);
		Assert.Contains(new KeyValuePair<string, string>("desc", "Reach player level 5"), mail.extraData);

		Data.exp = 600;
		Click(MenuBtnType.to_title_from_game);
		Assert.Equal(6, Data.lvl);
		Assert.Single(rewarded);
		Assert.Equal("level_5", Data.rewardedAchievementIds);

		// Account data made afresh has rewarded nothing; a destroyed controller gives way to a new one.
		RAD fresh = new RAD();
		fresh.init();
		Assert.Equal(string.Empty, fresh.rewardedAchievementIds);
		AchievementController.GetInstance().destroy();
		Assert.Equal(0, AchievementController.GetInstance().getAchievementProfileCount());
	}

	[Fact]
	public void GoldSpentCountsTowardItsGoalAndAHiddenGoalStaysHidden()
	{
		EngineLoop.Step(5);
		Data.gold = 20000;
		Click(MenuBtnType.purchase_item, "cbst");
		EngineLoop.Step(5);
		Assert.Equal(1000, Data.goldSpent);
		AchievementController a = AchievementController.GetInstance();
		Assert.Equal(0.1f, a.getAchievementProgress(Profile("spend_10000")));
		Assert.Equal("Spend 10000 coins", a.getAchievementDesc(Profile("spend_10000")));
		Assert.Equal("Hidden achievement", a.getAchievementDesc(Profile("spend_1000000")));
	}
}
