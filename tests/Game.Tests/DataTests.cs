/*
 * Checks, once the title scene has started, that each data table reached its controller, either by
 * counting the rows the controller holds or by reading one known value.
 */
using System.Collections;
using System.Reflection;
using Xunit;

// The title scene loads every shipped table through the controller that reads it.
public class DataTests : SceneTest
{
	/// <summary>
	/// Reads a non-public instance field by reflection and counts it as an ICollection, so a
	/// renamed or retyped field fails the test rather than passing it.
	/// </summary>
	static int Rows(object controller, string field)
	{
		return ((ICollection)controller.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(controller)).Count;
	}

	[Fact]
	public void EveryShippedTableIsLoadedByItsController()
	{
		Assert.Equal(2000, PriceController.Gold()[0].quantity);
		Assert.Equal(40, StageInfoController.GetInstance().getAllStageInfos().Count);
		Assert.Equal(134, Rows(StageController.GetInstance(), "_stageModInfos"));
		Assert.Equal(183, Rows(StageRewardController.Instance, "_allRewards"));
		Assert.Equal(110, Rows(EquipmentsController.GetInstance(), "_equInfos"));
		Assert.Equal(176, Rows(ComponentsController.GetInstance(), "_compInfosList"));
		Assert.Equal(150, Rows(Find<DailyRewardController>(), "_rewardInfo"));
		Assert.Equal(3000f, Find<DailyMissionController>().getDailyMissionProfileByID("dm_distance_1").missionMaxValue);
		Assert.Equal(12, AchievementController.GetInstance().getAchievementProfileCount());
		// A missing key comes back as the key itself, so any other text shows the localization
		// table was loaded.
		Assert.NotEqual("update_msg", Localization.instance.Get("update_msg"));
	}
}
