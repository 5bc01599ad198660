/*
 * Plays tutorial hints by fading sprites and the description label with alpha tweens and by
 * sliding a finger sprite between anchor transforms. TutorialController.OnStartPhase starts a long
 * hint, which includes the label and holds for fadeOutSec. OnShowInstruction starts a short hint
 * without the label fade, held for fadeOutSecShort. Each coroutine sets the text, restarts the
 * fade-in tweens, aims the finger tween, waits, and then restarts the matching fade-out tweens.
 * GameController.OnPrepareRun returns the fade-in tweens to their start. Each hint runs as its own
 * coroutine, so a new hint can start while an earlier one is still waiting.
 */
using UnityEngine;
using System.Collections;

public class TutorialViewController : MonoBehaviour {
	public GameObject obj_tutorParent;

	public UILabel lbl_desc;

	public UISprite spr_tilt;
	public UISprite spr_finger;
	public UISprite spr_arrow_up;
	public UISprite spr_arrow_down;
	public UISprite spr_arrow_left;
	public UISprite spr_arrow_right;

	public TweenAlpha ta_tilt_in;
	public TweenAlpha ta_tilt_out;

	public TweenAlpha ta_finger_in;
	public TweenAlpha ta_finger_out;

	public TweenAlpha ta_arrow_up_in;
	public TweenAlpha ta_arrow_up_out;

	public TweenAlpha ta_arrow_down_in;
	public TweenAlpha ta_arrow_down_out;

	public TweenAlpha ta_arrow_left_in;
	public TweenAlpha ta_arrow_left_out;

	public TweenAlpha ta_arrow_right_in;
	public TweenAlpha ta_arrow_right_out;

	public TweenAlpha ta_label_in;
	public TweenAlpha ta_label_out;

	public TweenTransform tt_finger;
	public UISprite spr_anchor_up;
	public UISprite spr_anchor_down;
	public UISprite spr_anchor_left;
	public UISprite spr_anchor_right;

	/// <summary>
	/// These are hold times in seconds, 5 for long hints and 0.8 for short ones. Values set in the
	/// inspector take their place.
	/// </summary>
	public float fadeOutSec = 5f;
	public float fadeOutSecShort = 0.8f;
	
	void Awake() {
		TutorialController.OnStartPhase += ev_showPhase;
		TutorialController.OnShowInstruction += ev_showInstruction;
		GameController.OnPrepareRun += ev_prepareRun;
	}

	void OnDestroy() {
		TutorialController.OnStartPhase -= ev_showPhase;
		TutorialController.OnShowInstruction -= ev_showInstruction;
		GameController.OnPrepareRun -= ev_prepareRun;
	}

	void Start () {
	
	}

	/// <summary>
	/// A context-menu check that waits fadeOutSec and then plays the long hints one after another.
	/// Each yielded StartCoroutine waits for the hint's own hold, but not for its fade-out tweens.
	/// </summary>
	[ContextMenu("test")]
	void test () {
		StartCoroutine(_test());
	}

	IEnumerator _test() {
		yield return new WaitForSeconds(fadeOutSec);

		yield return StartCoroutine(_playTiltTutor());
		yield return StartCoroutine(_playJumpTutor());
		yield return StartCoroutine(_playSlideTutor());
		yield return StartCoroutine(_playTurnTutor(true));
		yield return StartCoroutine(_playTurnTutor(false));
	}

	void ev_prepareRun() {
		// Only the fade-in tweens are reset here; the fade-out tweens keep their state.
		ta_arrow_down_in.ResetToBeginning();
		ta_arrow_left_in.ResetToBeginning();
		ta_arrow_right_in.ResetToBeginning();
		ta_arrow_up_in.ResetToBeginning();
		ta_finger_in.ResetToBeginning();
		ta_label_in.ResetToBeginning();
		ta_tilt_in.ResetToBeginning();
	}

	/// <summary>
	/// Phase values other than these four are ignored. Turn always shows the left-turn hint here.
	/// </summary>
	void ev_showPhase(TutorialController.Phase phase) {
		switch (phase) {
		case TutorialController.Phase.Jump:
			StartCoroutine(_playJumpTutor());
			break;
		case TutorialController.Phase.Slide:
			StartCoroutine(_playSlideTutor());
			break;
		case TutorialController.Phase.Tilt:
			StartCoroutine(_playTiltTutor());
			break;
		case TutorialController.Phase.Turn:
			StartCoroutine(_playTurnTutor(true));
			break;
		}
	}

	/// <summary>
	/// Tilt has no short hint, so a Tilt instruction does nothing. isLeft matters only for Turn.
	/// </summary>
	void ev_showInstruction(TutorialController.Phase phase, bool isLeft) {
		switch (phase) { 
		case TutorialController.Phase.Jump:
			StartCoroutine(_playJumpTutorShort());
			break;
		case TutorialController.Phase.Slide:
			StartCoroutine(_playSlideTutorShort());
			break;
		case TutorialController.Phase.Turn:
			StartCoroutine(_playTurnTutorShort(isLeft));
			break;
		}
	}

	[ContextMenu("play tilt tutor")]
	private void PlayTiltTutor() {
		StartCoroutine(_playTiltTutor());
	}

	IEnumerator _playTiltTutor() {
		lbl_desc.text = Strings.TutorTilt();

		// Resetting before Play restarts the fade from its first frame, even if the tween already
		// finished on an earlier hint.
		ta_tilt_in.ResetToBeginning();
		ta_tilt_in.Play();

		ta_label_in.ResetToBeginning();
		ta_label_in.Play();

		yield return new WaitForSeconds(fadeOutSec);

		ta_tilt_out.ResetToBeginning();
		ta_tilt_out.Play();

		ta_label_out.ResetToBeginning();
		ta_label_out.Play();
	}

	[ContextMenu("play jump tutor")]
	private void PlayJumpTutor() {
		StartCoroutine(_playJumpTutor());
	}

	IEnumerator _playJumpTutor() {
		lbl_desc.text = Strings.TutorJump();

		ta_arrow_up_in.ResetToBeginning();
		ta_arrow_up_in.Play();

		ta_finger_in.ResetToBeginning();
		ta_finger_in.Play();

		ta_label_in.ResetToBeginning();
		ta_label_in.Play();

		// For a jump the finger moves from the down anchor to the up anchor; the slide hint
		// reverses this.
		tt_finger.from = spr_anchor_down.transform;
		tt_finger.to = spr_anchor_up.transform;
		tt_finger.ResetToBeginning();
		tt_finger.Play();

		yield return new WaitForSeconds(fadeOutSec);

		ta_arrow_up_out.ResetToBeginning();
		ta_arrow_up_out.Play();

		ta_finger_out.ResetToBeginning();
		ta_finger_out.Play();

		ta_label_out.ResetToBeginning();
		ta_label_out.Play();
	}

	/// <summary>
	/// The short hint sets the label text but plays neither label tween, so the label keeps
	/// whatever alpha it already had.
	/// </summary>
	IEnumerator _playJumpTutorShort() {
		lbl_desc.text = Strings.TutorJump();

		ta_arrow_up_in.ResetToBeginning();
		ta_arrow_up_in.Play();

		ta_finger_in.ResetToBeginning();
		ta_finger_in.Play();

		tt_finger.from = spr_anchor_down.transform;
		tt_finger.to = spr_anchor_up.transform;
		tt_finger.ResetToBeginning();
		tt_finger.Play();
		
		yield return new WaitForSeconds(fadeOutSecShort);
		
		ta_arrow_up_out.ResetToBeginning();
		ta_arrow_up_out.Play();
		
		ta_finger_out.ResetToBeginning();
		ta_finger_out.Play();
	}

	[ContextMenu("play slide tutor")]
	private void PlaySlideTutor() {
		StartCoroutine(_playSlideTutor());
	}

	IEnumerator _playSlideTutor() {
		lbl_desc.text = Strings.TutorSlide();

		ta_arrow_down_in.ResetToBeginning();
		ta_arrow_down_in.Play();

		ta_finger_in.ResetToBeginning();
		ta_finger_in.Play();

		ta_label_in.ResetToBeginning();
		ta_label_in.Play();

		tt_finger.from = spr_anchor_up.transform;
		tt_finger.to = spr_anchor_down.transform;
		tt_finger.ResetToBeginning();
		tt_finger.Play();
		
		yield return new WaitForSeconds(fadeOutSec);
		
		ta_arrow_down_out.ResetToBeginning();
		ta_arrow_down_out.Play();
		
		ta_finger_out.ResetToBeginning();
		ta_finger_out.Play();
		
		ta_label_out.ResetToBeginning();
		ta_label_out.Play();
	}

	IEnumerator _playSlideTutorShort() {
		lbl_desc.text = Strings.TutorSlide();
		
		ta_arrow_down_in.ResetToBeginning();
		ta_arrow_down_in.Play();
		
		ta_finger_in.ResetToBeginning();
		ta_finger_in.Play();
		
		tt_finger.from = spr_anchor_up.transform;
		tt_finger.to = spr_anchor_down.transform;
		tt_finger.ResetToBeginning();
		tt_finger.Play();
		
		yield return new WaitForSeconds(fadeOutSecShort);
		
		ta_arrow_down_out.ResetToBeginning();
		ta_arrow_down_out.Play();
		
		ta_finger_out.ResetToBeginning();
		ta_finger_out.Play();
	}

	/// <summary>
	/// From the context menu the default applies, so the left-turn hint plays.
	/// </summary>
	[ContextMenu("play turn tutor")]
	private void PlayTurnTutor(bool isLeft = true) {
		StartCoroutine(_playTurnTutor(isLeft));
	}

	IEnumerator _playTurnTutor(bool isLeft) {
		lbl_desc.text = Strings.TutorTurn();

		if (isLeft) ta_arrow_left_in.ResetToBeginning();
		else ta_arrow_right_in.ResetToBeginning();
		if (isLeft) ta_arrow_left_in.Play();
		else ta_arrow_right_in.Play();

		ta_finger_in.ResetToBeginning();
		ta_finger_in.Play();

		ta_label_in.ResetToBeginning();
		ta_label_in.Play();

		// A left turn moves the finger from the right anchor to the left one, and a right turn
		// does the opposite.
		tt_finger.from = isLeft ? spr_anchor_right.transform : spr_anchor_left.transform;
		tt_finger.to = isLeft ? spr_anchor_left.transform : spr_anchor_right.transform;
		tt_finger.ResetToBeginning();
		tt_finger.Play();

		yield return new WaitForSeconds(fadeOutSec);

		// Only the arrow that faded in for this side is faded out.
		if (isLeft) ta_arrow_left_out.ResetToBeginning();
		else ta_arrow_right_out.ResetToBeginning();
		if (isLeft) ta_arrow_left_out.Play();
		else ta_arrow_right_out.Play();

		ta_finger_out.ResetToBeginning();
		ta_finger_out.Play();

		ta_label_out.ResetToBeginning();
		ta_label_out.Play();
	}

	IEnumerator _playTurnTutorShort(bool isLeft) {
		lbl_desc.text = Strings.TutorTurn();

		if (isLeft) ta_arrow_left_in.ResetToBeginning();
		else ta_arrow_right_in.ResetToBeginning();
		if (isLeft) ta_arrow_left_in.Play();
		else ta_arrow_right_in.Play();
		
		ta_finger_in.ResetToBeginning();
		ta_finger_in.Play();

		tt_finger.from = isLeft ? spr_anchor_right.transform : spr_anchor_left.transform;
		tt_finger.to = isLeft ? spr_anchor_left.transform : spr_anchor_right.transform;
		tt_finger.ResetToBeginning();
		tt_finger.Play();
		
		yield return new WaitForSeconds(fadeOutSecShort);

		if (isLeft) ta_arrow_left_out.ResetToBeginning();
		else ta_arrow_right_out.ResetToBeginning();
		if (isLeft) ta_arrow_left_out.Play();
		else ta_arrow_right_out.Play();
		
		ta_finger_out.ResetToBeginning();
		ta_finger_out.Play();
	}
}
