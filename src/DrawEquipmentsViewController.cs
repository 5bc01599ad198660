/*
 * Enables or greys out the three equipment draw buttons whenever the Draw_equ or Equipments view
 * is added or opened, and after every drawn equipment. The normal button follows canNormalDraw,
 * and both premium buttons follow canPremiumDraw.
 */
using UnityEngine;

public class DrawEquipmentsViewController : MonoBehaviour {
	public MenuBtn nrmBtn, preBtn, preBtn_gem;
	
	void ev_viewAddedOrOpened (UIViewType type) {
		if (type == UIViewType.Draw_equ || type == UIViewType.Equipments) {
			setElements();
		}
	}
	void ev_drawnEqu (int i) {
		setElements();
	}

	void Awake () {
		MenuController.OnViewAdded += this.ev_viewAddedOrOpened;
		MenuController.OnViewOpened += this.ev_viewAddedOrOpened;
		
		DrawEquipmentsController.OnDrawnEqu += this.ev_drawnEqu;
	}
	void OnDestroy () {
		MenuController.OnViewAdded -= this.ev_viewAddedOrOpened;
		MenuController.OnViewOpened -= this.ev_viewAddedOrOpened;
		
		DrawEquipmentsController.OnDrawnEqu -= this.ev_drawnEqu;
	}
	/// <summary>
	/// Turning a collider off stops the button from receiving clicks. UpdateColor with the same
	/// flag gives it the matching enabled or disabled look, so the two are always set together.
	/// </summary>
	void setElements () {
		if (DrawEquipmentsController.GetInstance().canNormalDraw()) {
			nrmBtn.GetComponent<Collider>().enabled = true;
			nrmBtn.GetComponent<UIButton>().UpdateColor(true, true);
		} else {
			nrmBtn.GetComponent<Collider>().enabled = false;
			nrmBtn.GetComponent<UIButton>().UpdateColor(false, true);
		}
		
		if (DrawEquipmentsController.GetInstance().canPremiumDraw()) {
			preBtn.GetComponent<Collider>().enabled = true;
			preBtn.GetComponent<UIButton>().UpdateColor(true, true);
		} else {
			preBtn.GetComponent<Collider>().enabled = false;
			preBtn.GetComponent<UIButton>().UpdateColor(false, true);
		}
		
		if (DrawEquipmentsController.GetInstance().canPremiumDraw()) {
			preBtn_gem.GetComponent<Collider>().enabled = true;
			preBtn_gem.GetComponent<UIButton>().UpdateColor(true, true);
		} else {
			preBtn_gem.GetComponent<Collider>().enabled = false;
			preBtn_gem.GetComponent<UIButton>().UpdateColor(false, true);
		}
	}
}
