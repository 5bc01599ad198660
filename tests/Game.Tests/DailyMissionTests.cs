using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Daily missions: rolled when the title scene starts, advanced by the day's run counters flushed at the end of a run.
public class DailyMissionTests : RunScene
{
	static RAD Data { get { return AccountController.GetInstance().Data; } }
	static RAD Saved() { return ESXMLSerializer.Deserialize<RAD>(AccountController.GetInstance()._config.radFileName); }

	static DailyMissionGrid[] MissionTab()
	{
		MenuController.GetInstance().PopAllViews();
		Click(MenuBtnType.to_mail);
		Find<MessageViewController>().GetComponentsInChildren<MessageViewBtn>().Single(b => b.btnType == MessageViewBtnType.DailyMission).SendMessage("OnClick");
		EngineLoop.Step(2);
		return Find<DailyMissionViewController>().uiGrid.GetComponentsInChildren<DailyMissionGrid>();
	}

	[Fact]
	public void OneMissionOfEachClassIsRolledCompletedByTheDaysRunsMailedOnceListedAndKeptOverARelaunch()
	{
		EngineLoop.Step(5);
		DailyMissionController missions = DailyMissionController.getInstance();
		DailyMissionProfile[] today = Data.dailyMissionProgress.Select(m => missions.getDailyMissionProfileByID(m.Key)).ToArray();
		Assert.Equal(new[] { 1, 2, 3 }, today.Select(p => p.classLv));
		Assert.Equal(DateTime.Today, Data.dailyMissionDate);

		// A run that meets the first mission's target, flushed as the end of a run does; then another run.
		DailyMissionProfile first = today[0];
		GameSessionDataController session = GameSessionDataController.GetInstance();
		session.incrementData((GameSessionDataType)Enum.Parse(typeof(GameSessionDataType), first.missionType.ToString()), (int)first.missionMaxValue);
		session.flushSessionDataToPermanentSave();
		session.flushSessionDataToPermanentSave();
		EngineLoop.Step(5);
		MailData mail = Assert.Single(Data.mailDataList, m => m.mailType == MailType.DailyMission);
		Assert.Equal(Values.RewardDataType.GiftPoint, mail.mailRewardType);
		Assert.Equal(100, mail.value);
		Assert.Contains(Data.dailyMissionProgress, m => m.Key == first.id && m.Value);

		// The mail view's daily-mission tab lists them with their progress.
		DailyMissionGrid[] rows = MissionTab();
		Assert.Equal(3, rows.Length);
		Assert.Equal(new[] { true, false, false }, rows.Select(r => r.clearSprite.enabled).OrderBy(b => !b));
		Assert.Contains(rows, r => r.progressLabel.text == first.missionMaxValue + " / " + first.missionMaxValue && r.slider.value == 1f);

		// Started again the same day: the missions, the mails' details, a draw and a run, each saved.
		string[] listed = rows.Select(r => r.name.text + " " + r.progressLabel.text).ToArray();
		KeyValuePair<string, bool>[] progress = Data.dailyMissionProgress.ToArray();
		Reopen();
		Assert.Equal(progress, Data.dailyMissionProgress);
		Assert.Equal(listed, MissionTab().Select(r => r.name.text + " " + r.progressLabel.text));
		Assert.Equal("Daily login gift", Data.mailDataList.First(m => m.mailType == MailType.Gift).extraData[0].Value);
		Data.gold = 15000;
		MenuController.GetInstance().PopAllViews();
		Click(MenuBtnType.to_draw_equ);
		Press(Find<DrawEquipmentsViewController>().nrmBtn, 5);
		Assert.Equal(UIViewType.Draw_equ_result, MenuController.GetInstance().GetTopView());
		Assert.Equal(Data.e, Saved().e);
		MenuController.GetInstance().PopAllViews();
		int exp = Data.exp;
		StartStage("39. Btn_1");
		Play(240);
		Click(MenuBtnType.game_pause);
		Click(MenuBtnType.game_quit);
		Assert.Equal(UIViewType.Result, MenuController.GetInstance().GetTopView());
		Assert.True(Saved().exp > exp);
		Assert.Equal(Data.gold, Saved().gold);

		// The next day's missions count that day's play only: a day-1 play past every target is yesterday's.
		session = GameSessionDataController.GetInstance();
		foreach (GameSessionDataType type in Enum.GetValues(typeof(GameSessionDataType)))
		{
			session.incrementData(type, 100000);
			session.flushSessionDataToPermanentSave();
			Data.setDailyTotalGameSessionDataDate(type, DateTime.Now.AddDays(-1));
		}
		Data.dailyMissionDate = DateTime.Today.AddDays(-1);
		ESXMLSerializer.Serialize(AccountController.GetInstance()._config.radFileName, Data);
		Reopen();
		EngineLoop.Step(5);
		int mails = Data.mailDataList.Count;
		GameSessionDataController.GetInstance().flushSessionDataToPermanentSave();
		EngineLoop.Step(5);
		Assert.Equal(mails, Data.mailDataList.Count);
		Assert.All(MissionTab(), r => Assert.Equal(0f, r.slider.value));
	}
}
