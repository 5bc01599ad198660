/*
 * Fills the pause screen's mission line when the pause view is added. Tutorial runs show the hint
 * for the current tutorial phase and Propellor runs show a dash. Other modes show the current
 * mission's description with a cleared mark. hasCleared is reset when a stage is confirmed and set
 * when a stage clear event arrives.
 */
using UnityEngine;

public class PauseViewController : MonoBehaviour
{
	public UILabel missionDesc;
	public UISprite missionSpr;
	public bool hasCleared;

	public UIButton restartBtn;
	
	public UISprite charSpr;
	public UITexture playerTex;
	public UILabel nameLabel;
	public UILabel scoreLabel;

	public UISprite equSpr;
	
	//events
	void ev_viewAdded(UIViewType t) {
		if (t == UIViewType.Pause) {
			setElements ();
		}
	}

	void ev_stageConfirmed(string s) {
		hasCleared = false;
	}

	void ev_stageClear(string s) {
		hasCleared = true;
	}

	//unity callbacks
	void Awake () {
		MenuController.OnViewAdded += ev_viewAdded;
		MenuController.OnStageConfirmed += ev_stageConfirmed;
		StageInfoController.OnStageClear += ev_stageClear;
	}

	private void OnDestroy()
	{
		MenuController.OnViewAdded -= ev_viewAdded;
		MenuController.OnStageConfirmed -= ev_stageConfirmed;
		StageInfoController.OnStageClear -= ev_stageClear;
	}

	//private
	void setElements ()
	{
		if (GameController.GetInstance ().mode == GameMode.Tutorial) {
			// The dash stays if the tutorial phase matches none of the cases below.
			missionDesc.text = "-";
			
			switch (TutorialController.Instance.CurrentPhase) {
			case TutorialController.Phase.Jump:
				missionDesc.text = Strings.TutorJump();
				break;
				
			case TutorialController.Phase.Slide:
				missionDesc.text = Strings.TutorSlide();
				break;
				
			case TutorialController.Phase.Tilt:
				missionDesc.text = Strings.TutorTilt();
				break;
				
			case TutorialController.Phase.Turn:
				missionDesc.text = Strings.TutorTurn();
				break;
				
			case TutorialController.Phase.Start:
				missionDesc.text = Localization.instance.Get ("Tutorial");
				break;
			}
			
			missionSpr.enabled = false;
		} else if (GameController.GetInstance ().mode == GameMode.Propellor) {
			missionDesc.text = "-";
			missionSpr.enabled = false;
		} else {
			missionDesc.text = StageInfoController.GetInstance ().getMissionDesc (StageInfoController.GetInstance ().CurrentMission);
			// The mark shows if the mission was cleared before or was completed during this run.
			missionSpr.enabled = StageInfoController.GetInstance ().isCurrentMissionCleared () || StageInfoController.GetInstance ().completedMissionThisRun ();
		}


		//CATCH
		if (GameController.GetInstance ().mode == GameMode.Tutorial || GameController.GetInstance ().mode == GameMode.Propellor) {
			// Tutorial and Propellor modes end with the mark hidden, whatever the branches above
			// set.
			missionSpr.enabled = false;
		}
	}
}
