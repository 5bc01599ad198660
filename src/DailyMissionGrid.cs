/*
 * Fills one row of the daily mission list for a mission id: the localized description with the
 * target inserted, a "current / target" label, a slider fill, and a cleared mark once the target
 * is reached.
 */
using UnityEngine;
using System.Collections.Generic;

public class DailyMissionGrid : MonoBehaviour {
	public UILabel name ;
	public UILabel progressLabel ;
	public UISlider slider;
	public UISprite clearSprite;
	
	public void updateInfo(KeyValuePair<string, bool> missionInfo) {
		DailyMissionProfile mp = DailyMissionController.getInstance().getDailyMissionProfileByID(missionInfo.Key);		
		string locKey = DailyMissionController.getInstance().getDailyMissionLocalizationKey(mp);
		string locDesc = Localization.instance.Get(locKey);
		// The localized text is used as a format string whose {0} receives the target value.
		name.text = string.Format(locDesc, mp.missionMaxValue);
		int currentMissionValue = DailyMissionController.getInstance().getCurrentMissionValue(mp.missionType);
		progressLabel.text = currentMissionValue.ToString() + " / " + mp.missionMaxValue.ToString();
		// missionMaxValue is a float, so this is float division: 150 done of 300 gives 0.5.
		slider.value = currentMissionValue / mp.missionMaxValue;
		clearSprite.enabled = currentMissionValue >= mp.missionMaxValue;
	}

}
