/*
 * On the mission-clear result view, shows the current mission's description and its gem reward as
 * "+ N", so a reward of 5 reads "+ 5".
 */
using UnityEngine;

public class ResultClearViewController : MonoBehaviour
{
	public UILabel missionDesc;
	public UILabel gemMsg;
		
		//events
	private void ev_viewAdded(UIViewType t)
	{
			if(t == UIViewType.Result_clear)
			{
					setElements();
			}
	}

	// unity
	private void Awake()
	{
			MenuController.OnViewAdded += ev_viewAdded;
	}
		
	private void OnDestroy()
	{	
			MenuController.OnViewAdded -= ev_viewAdded;
	}

	//private
	void setElements()
	{
			missionDesc.text = StageInfoController.GetInstance().getMissionDesc(StageInfoController.GetInstance().CurrentMission);

			int gems = StageInfoController.GetInstance().getGemReward(StageInfoController.GetInstance().CurrentMission);

			gemMsg.text = "+ " + gems;


	}
}
