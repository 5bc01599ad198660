/*
 * Rebuilds the daily mission list each time the view is enabled. Old rows are removed, one prefab
 * row is made per entry in the account's mission list, and the grid lays them out.
 */
using UnityEngine;
using System.Collections.Generic;

public class DailyMissionViewController : MonoBehaviour {
	public UIGrid uiGrid;
	public UIScrollView uiScrollView;
	public Object dailyMissionGrid;
	
	void OnEnable () {
		setElements();
	}
	
	public void setElements() {
		// Children are gathered first and destroyed afterwards, since destroying them while
		// iterating the transform would change the collection being walked.
		List<GameObject> targets = new List<GameObject>();
		foreach(Transform child in uiGrid.transform) {
            targets.Add(child.gameObject);
        }

        for (int i = 0; i < targets.Count; i++) {
            DestroyImmediate(targets[i]);
        }
		
		List<KeyValuePair<string, bool>> dailyMissionProgress = DailyMissionController.getInstance().getDailyMissionProgress();
		
		for (int i = 0; i < dailyMissionProgress.Count; i++) {
			GameObject go = (GameObject)Instantiate (dailyMissionGrid);
			go.GetComponentInChildren<DailyMissionGrid>().updateInfo(dailyMissionProgress[i]);
			go.GetComponent<UIDragScrollView>().scrollView = uiScrollView;
			
			go.transform.position = uiGrid.transform.position;
			go.transform.rotation = uiGrid.transform.rotation;
			// After reparenting, local position, scale and rotation are reset so that only the
			// grid decides where each row sits.
			go.transform.parent = uiGrid.transform;
			go.transform.localPosition = new Vector3(0,0,0);
			go.transform.localScale = new Vector3(1,1,1);
			go.transform.localRotation = Quaternion.identity;						
		}
		// Asks the NGUI grid to lay out its children again now that the rows were replaced.
		uiGrid.repositionNow = true;
	}
}
