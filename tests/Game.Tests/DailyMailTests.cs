/*
 * Drives the Mail view through the scene. Opening the view lists the account's mails as MailGrid
 * rows, and a row's button raises the MailPopup. The answer clicked there decides whether the
 * reward is applied and the mail is removed from memory, from the grid and from the saved RAD
 * file.
 */
using System.Linq;
using UnityEngine;
using Xunit;

// Mail: the Mail view lists it; a row's button claims it after a confirmation.
public class DailyMailTests : SceneTest
{
	static RAD Data { get { return AccountController.GetInstance().Data; } }

	/// <summary>
	/// Read again on every call, so a count taken after a claim sees the rows as the view rebuilt
	/// them.
	/// </summary>
	static MailGrid[] Rows()
	{
		return Find<MessageViewController>().uiGrid.GetComponentsInChildren<MailGrid>();
	}

	/// <summary>
	/// Needs the Mail view open with at least one row, and the MailPopup must be on top before the
	/// answer is clicked.
	/// </summary>
	static void ClaimFirstRow(MenuBtnType answer)
	{
		Rows()[0].btn.SendMessage("OnClick");
		EngineLoop.Step(2);
		Assert.Equal(UIViewType.MailPopup, MenuController.GetInstance().GetTopView());
		Click(answer);
		EngineLoop.Step(5);
	}

	[Fact]
	public void AClaimedMailAddsItsPointsIsRemovedAndSaved()
	{
		EngineLoop.Step(5);
		// The first launch of the day mailed the login gift points.
		Click(MenuBtnType.to_mail);
		Assert.Equal(new[] { "Daily login gift", "Logged in 1 days in a row" }, Rows().Select(r => r.uiLabel_name.text));

		ClaimFirstRow(MenuBtnType.confirm_positive);
		// The claimed login mail carried 10 points, counted in both the total and today's tally.
		Assert.Equal(10, Data.gf_pt);
		Assert.Equal(10, Data.gf_pt_today);
		Assert.Single(Data.mailDataList);
		Assert.Single(Rows());
		Assert.Single(ESXMLSerializer.Deserialize<RAD>(AccountController.GetInstance()._config.radFileName).mailDataList);
	}

	[Fact]
	public void ACancelledClaimKeepsTheMailHeartsAreAddedAndExpiredMailIsCleared()
	{
		EngineLoop.Step(5);
		Data.mailDataList.Clear();
		MailController.GetInstance().addMail(MailType.Heart, Values.RewardDataType.Heart, 1, false);
		MailData old = new MailData(MailType.Gift, Values.RewardDataType.GiftPoint, 10);
		// Backdated so that opening the view drops it as expired and only the heart mail is left.
		old.receiveDate -= TimeController.ConvertFromTimePeriod(31, 0, 0);
		Data.mailDataList.Add(old);
		Click(MenuBtnType.to_mail);
		Assert.Single(Data.mailDataList);
		Assert.Equal("ui_icon_energy", Assert.Single(Rows()).reward_type_icon.spriteName);

		ClaimFirstRow(MenuBtnType.confirm_negative);
		Assert.Single(Rows());
		Assert.Equal(5, Data.hearts);
		ClaimFirstRow(MenuBtnType.confirm_positive);
		Assert.Empty(Rows());
		Assert.Equal(6, Data.hearts);
	}
}
