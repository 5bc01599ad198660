/*
 * Fills the equipment draw result view from DrawEquipmentsController when that view is added. Its
 * reveal then plays on the next Update: a sound, then the group-0 tweens reset to their start and
 * played forward.
 */
using UnityEngine;

public class DrawEquipmentsResultViewController : MonoBehaviour {
	public UISprite drawnSpr, drawnSprEff, drawnGradeSpr;
	public UIPlayTween animation;
	public UILabel message;
	
	private bool pendingAnimation = false;
	
	void Awake () {
		MenuController.OnViewAdded += this.setElements;
	}
	
	void OnDestroy () {
		MenuController.OnViewAdded -= this.setElements;
	}
	
	void setElements (UIViewType type) {
		if (type != UIViewType.Draw_equ_result) {
			return;
		}
		// The animation is left to Update, which runs only while this component is active and
		// enabled, so it plays once the view is shown.
		pendingAnimation = true;
		drawnSpr.spriteName = Strings.SpriteNames.Equ(DrawEquipmentsController.GetInstance().DrawnNum);
		drawnSprEff.spriteName = Strings.SpriteNames.Equ(DrawEquipmentsController.GetInstance().DrawnNum);
		drawnGradeSpr.spriteName = Strings.SpriteNames.EquGrade(Values.EquGradeFromNum(DrawEquipmentsController.GetInstance().DrawnNum));
		
		message.text = DrawEquipmentsController.GetInstance().DrawnMessage;
	}
	
	void Update () {
		if (pendingAnimation) {
			AudioController.GetInstance().PlaySE("ui_upgrade");
			pendingAnimation = false;
			// The true argument includes inactive children, so tweens on hidden parts are reset
			// too.
			foreach (UITweener t in animation.GetComponentsInChildren<UITweener>(true)) {
				if (t.tweenGroup == 0) {
					t.ResetToBeginning();
				}
			}
			
			animation.Play(true);
		}
	}
}
