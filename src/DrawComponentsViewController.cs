using UnityEngine;

public class DrawComponentsViewController : MonoBehaviour
{
	public MenuBtn  nrmBtn, advBtn, preBtn;

	void Awake ()
	{
		// The buttons are re-evaluated on every view event, because draw availability can change
		// after any draw.
		MenuController.OnViewAdded += (a) => { setElements(); };
		MenuController.OnViewOpened += (a) => { setElements(); };
		DrawComponentsController.OnDrawnComp += (a) => { setElements(); };
	}

	void setElements ()
	{
		if (DrawComponentsController.GetInstance().canNormalDraw())
		{
			nrmBtn.GetComponent<Collider>().enabled = true;
			nrmBtn.GetComponent<UIButton>().UpdateColor(true, true);
		}
		else
		{
			nrmBtn.GetComponent<Collider>().enabled = false;
			nrmBtn.GetComponent<UIButton>().UpdateColor(false, true);
		}

		if (DrawComponentsController.GetInstance().canAdvanceDraw())
		{
			advBtn.GetComponent<Collider>().enabled = true;
			advBtn.GetComponent<UIButton>().UpdateColor(true, true);
		}
		else
		{
			advBtn.GetComponent<Collider>().enabled = false;
			advBtn.GetComponent<UIButton>().UpdateColor(false, true);
		}

		if (DrawComponentsController.GetInstance().canPremiumDraw())
		{
			preBtn.GetComponent<Collider>().enabled = true;
			preBtn.GetComponent<UIButton>().UpdateColor(true, true);
		}
		else
		{
			preBtn.GetComponent<Collider>().enabled = false;
			preBtn.GetComponent<UIButton>().UpdateColor(false, true);
		}
	}
}
