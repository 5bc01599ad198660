using System;
using System.Linq;
using UnityEngine;
using Xunit;

// Gifts: gift points by mail (login, streak, social events) and the gift draw that spends them.
public class DailyGiftTests : SceneTest
{
	static RAD Data { get { return AccountController.GetInstance().Data; } }

	static string LastDesc()
	{
		return Data.mailDataList.Last().extraData.Single(kv => kv.Key == "desc").Value;
	}

	[Fact]
	public void LoginPointsComeByMailAndTheGiftDrawSpendsThem()
	{
		EngineLoop.Step(5);
		Assert.Equal(new[] { "Daily login gift", "Logged in 1 days in a row" },
			Data.mailDataList.Where(m => m.mailType == MailType.Gift).Select(m => m.extraData[0].Value));
		Assert.Equal(TimeController.ConvertToTimestamp(DateTime.Today.AddDays(1).AddHours(4)), Data.gf_rstTime);

		Data.gf_pt = 250;
		Click(MenuBtnType.to_gift);
		GiftViewController gift = Find<GiftViewController>();
		Assert.Equal("1", gift.giftLabel.text);
		Assert.Equal("50 / 200", gift.gpBarLabel.text);
		gift.giftBtn.SendMessage("OnClick");
		EngineLoop.Step(2);
		Assert.Equal(UIViewType.Gift_draw, MenuController.GetInstance().GetTopView());

		UnityEngine.Random.seed = 6;
		Click(MenuBtnType.gift_draw);
		EngineLoop.Step(5);
		Assert.Equal(50, Data.gf_pt);
		Assert.Equal(2500, Data.gold);
		Assert.Equal(Strings.GiftName(Values.GiftType.gold_2500), Find<GiftDrawViewController>().prizeLbl[0].text);
		Assert.False(gift.giftObj.activeSelf);
	}

	[Fact]
	public void TheLoginStreakGrowsDayByDayAndRestartsAfterAMissedDay()
	{
		EngineLoop.Step(5);
		// The next day, after 04:00.
		KakaoGameUserInfo.Instance.server_time = (long)Data.gf_rstTime + 60;
		Application.LoadLevel("title");
		EngineLoop.Step(5);
		Assert.Equal("Logged in 2 days in a row", LastDesc());
		Assert.Equal(20, Data.mailDataList.Last().value);

		// The last login was two days before that.
		Data.gf_rstTime -= 2 * 86400;
		Application.LoadLevel("title");
		EngineLoop.Step(5);
		Assert.Equal("Logged in 1 days in a row", LastDesc());
	}

	// FacebookController raises these after a Facebook send or score post; a login's score load first runs the
	// display-name check, whose new password breaks RAD's hashes, so the test raises them as FacebookController does.
	[Fact]
	public void InvitesAndRankUpsMailTheirPoints()
	{
		EngineLoop.Step(5);
		FacebookController.OnFacebookInviteSent("Ann");
		Assert.Equal("You invited Ann", LastDesc());
		Assert.Equal(Values.GP_invite(), Data.mailDataList.Last().value);
		FacebookController.OnFacebookRankUp(2);
		Assert.Equal("You went up 2 ranks", LastDesc());
		Assert.Equal(Values.GP_rank_up(2), Data.mailDataList.Last().value);
	}
}
