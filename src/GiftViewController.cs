/*
 * Shows gift-point progress and the number of draws available. It refreshes when the gift view is
 * opened or added and after each gift draw.
 */
using UnityEngine;

public class GiftViewController : MonoBehaviour 
{
	public UISlider giftBar;
	public GameObject giftObj;
	public  UILabel giftLabel;
	public UILabel gpToday;
	public UILabel gpBarLabel;

	public UIButton giftBtn; 

	void ev_viewAdd(UIViewType obj)
	{
		if(obj == UIViewType.Gift)
		{
			setElements();
		}
	}

	void ev_drawGift(Values.GiftType type, int index)
	{
		setElements();
	}

	void Awake()
	{
		MenuController.OnViewOpened += ev_viewAdd;
		MenuController.OnViewAdded += ev_viewAdd;
		GiftController.OnDrawnGift += ev_drawGift;
	}

	void OnDestroy()
	{
		MenuController.OnViewOpened -= ev_viewAdd;
		MenuController.OnViewAdded -= ev_viewAdd;
		GiftController.OnDrawnGift -= ev_drawGift;
	}

	void setElements()
	{
		int totalGP = AccountController.GetInstance().Data.gf_pt;
		// Integer division gives whole draws. If GiftPointsPerDraw() returns 200, then 450 points
		// gives 2 draws, and the badge and button are enabled.
		if(totalGP/Values.GiftPointsPerDraw() > 0)
		{
			giftObj.SetActive(true);
			giftLabel.text = (totalGP/Values.GiftPointsPerDraw()).ToString();

			giftBtn.GetComponent<Collider>().enabled = true;
			giftBtn.UpdateColor(true, true);
		}
		else
		{
			giftObj.SetActive(false);

			giftBtn.GetComponent<Collider>().enabled = false;
			giftBtn.UpdateColor(false, true);
		}

		// The remainder is progress toward the next draw: 450 % 200 = 50, giving a bar value of
		// 0.25. The label prints the remainder over a fixed 200.
		giftBar.value = totalGP % Values.GiftPointsPerDraw() / (float)Values.GiftPointsPerDraw();
		gpBarLabel.text = (totalGP % Values.GiftPointsPerDraw()).ToString() + " / 200";
		gpToday.text = AccountController.GetInstance().Data.gf_pt_today.ToString();
	}
}
