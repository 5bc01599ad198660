/*
 * Enables or greys out the normal, advanced and premium draw buttons, following
 * DrawComponentsController's three availability checks.
 */
using UnityEngine;

public class DrawComponentsViewController : MonoBehaviour
{
	/// <summary>
	/// Each is checked through its own availability method in setElements.
	/// </summary>
	public MenuBtn  nrmBtn, advBtn, preBtn;
	System.Action<UIViewType> _onViewAdded, _onViewOpened;
	System.Action<int> _onDrawnComp;

	void Awake ()
	{
		// The buttons are re-evaluated on every view event, because draw availability can change
		// after any draw. The lambdas are kept so OnDestroy can remove them.
		MenuController.OnViewAdded += _onViewAdded = (a) => { setElements(); };
		MenuController.OnViewOpened += _onViewOpened = (a) => { setElements(); };
		DrawComponentsController.OnDrawnComp += _onDrawnComp = (a) => { setElements(); };
	}

	void OnDestroy ()
	{
		MenuController.OnViewAdded -= _onViewAdded;
		MenuController.OnViewOpened -= _onViewOpened;
		DrawComponentsController.OnDrawnComp -= _onDrawnComp;
	}

	void setElements ()
	{
		// Each button is handled alike: the collider is toggled so taps are blocked, and
		// UpdateColor greys it to match.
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
