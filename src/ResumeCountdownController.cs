/*
 * Runs the countdown shown before a paused game resumes. Whenever a view is added or removed while
 * Resume is the top view, the countdown restarts from startSeconds. Update ticks it only while
 * Resume stays on top. At zero it hides the label and sends game_resume.
 */
using UnityEngine;

public class ResumeCountdownController : MonoBehaviour
{
	public UITweener[] countDownTweens;
	public UILabel countDownLabel;
	public int startSeconds;
	public string SFX = "ui_countdown";

	private int currentSeconds;
	private float currentDelta;
	
	private bool countDownActive;

	private void Awake ()
	{
		MenuController.OnViewAdded += _OnEnable;
		MenuController.OnViewRemoved += _OnEnable;
	}
	
	private void OnDestroy()
	{
		MenuController.OnViewAdded -= _OnEnable;
		MenuController.OnViewRemoved -= _OnEnable;
	}
	
	private void Update()
	{
		// Another view over Resume holds the count until Resume is on top again.
		if(countDownActive &&
			MenuController.GetInstance().GetTopView() == UIViewType.Resume)
		{
			currentDelta -= Time.deltaTime;
			
			if(currentDelta < 0)
			{
				countDownLabel.gameObject.SetActive(false);
				
				MenuBtn.sendEvent(MenuBtnType.game_resume, null);
				
				countDownActive = false;
			}
			else if(((int)(currentDelta+1)) < currentSeconds)
			{
				currentSeconds = (int)(currentDelta+1);
				
				countDownLabel.text = currentSeconds.ToString();
				
				for(int i=0;i<countDownTweens.Length;++i)
				{
					countDownTweens[i].ResetToBeginning();
					countDownTweens[i].Play(true);
				}

				AudioController.GetInstance().PlaySE(SFX);
			}
		}
	}
	
	private void _OnEnable(UIViewType type)
	{
		if(MenuController.GetInstance().GetTopView() == UIViewType.Resume)
		{
			countDownLabel.gameObject.SetActive(false);
			countDownActive = false;
			
			countDownLabel.gameObject.SetActive(true);
			
			// Starting just under startSeconds keeps (int)(currentDelta + 1) equal to startSeconds
			// on the first frame.
			currentDelta = startSeconds - 0.001f;
			currentSeconds = startSeconds;
			
			countDownActive = true;
			
			countDownLabel.text = currentSeconds.ToString();

			for(int i=0;i<countDownTweens.Length;++i)
			{
				countDownTweens[i].ResetToBeginning();
				countDownTweens[i].Play(true);
			}

			AudioController.GetInstance().PlaySE(SFX);
		}
	}
}
