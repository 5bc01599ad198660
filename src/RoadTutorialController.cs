/*
 * Triggers road tutorials in rising index order only, and tracks the highest index shown so far in
 * static state.
 */
using System;
using UnityEngine;

public class RoadTutorialController
{
	// #Tutorial
	public static event Action<int,RoadCell.cellDirection> OnRoadTutorialTriggered;
	public static int LastTutorialIndex = 3;
	public static int LatestTutorialTriggered=0;

	public static bool TriggerTutorialIfNotShownYet (int tutorialIndex,RoadCell.cellDirection direction)
	{
		// After index 2 has fired, a call with 1 or 2 returns false and raises nothing.
		if (tutorialIndex>LatestTutorialTriggered) {
			LatestTutorialTriggered = tutorialIndex;
			if(OnRoadTutorialTriggered != null) OnRoadTutorialTriggered(tutorialIndex,direction);
			return true;
		}
		return false;
	}

	public static void SaveTutorialsDone ()
	{
	}
}
