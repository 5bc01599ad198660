using System;
using System.Linq;
using UnityEngine;
using Xunit;

// Daily missions: rolled when the title scene starts, advanced by the run counters flushed at the end of a run.
public class DailyMissionTests : SceneTest
{
	static RAD Data { get { return AccountController.GetInstance().Data; } }

	[Fact]
	public void OneMissionOfEachClassIsRolledCompletedByRunsMailedOnceAndListed()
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
		Click(MenuBtnType.to_mail);
		MessageViewBtn tab = Find<MessageViewController>().GetComponentsInChildren<MessageViewBtn>().Single(b => b.btnType == MessageViewBtnType.DailyMission);
		tab.SendMessage("OnClick");
		EngineLoop.Step(2);
		DailyMissionGrid[] rows = Find<DailyMissionViewController>().uiGrid.GetComponentsInChildren<DailyMissionGrid>();
		Assert.Equal(3, rows.Length);
		Assert.Equal(new[] { true, false, false }, rows.Select(r => r.clearSprite.enabled).OrderBy(b => !b));
		Assert.Contains(rows, r => r.progressLabel.text == first.missionMaxValue + " / " + first.missionMaxValue && r.slider.value == 1f);
	}
}
