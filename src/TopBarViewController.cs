/*
 * Shows the account level, level progress, gold and gems in the top bar. setElements runs once in
 * Start and again on every AccountController.OnRDataUpdated event, which Awake subscribes to and
 * OnDestroy removes.
 */
using UnityEngine;

public class TopBarViewController : MonoBehaviour {
	public UILabel lvLabel;
	public UISlider lvProgSlider;
	public UILabel lvProgLabel;

	public UILabel coinLabel;
	public UILabel gemLabel;

	void ev_rDataUpdated() {
		setElements();
	}

	void Awake() {
		AccountController.OnRDataUpdated += ev_rDataUpdated;
	}

	void OnDestroy() {
		AccountController.OnRDataUpdated -= ev_rDataUpdated;
	}

	void Start() {
		setElements();
	}

	void setElements() {
		lvLabel.text = AccountController.GetInstance().Data.lvl.ToString();
		lvProgSlider.value = GameController.GetInstance().getCurrentLvlProgress();
		// The fraction is scaled and truncated toward zero, so a progress of 0.456 shows "45%".
		lvProgLabel.text = ((int)(GameController.GetInstance().getCurrentLvlProgress() * 100f)).ToString() + "%";

		// "N0" adds group separators with no decimals in the current culture; 12345 shows as
		// "12,345" where the comma is the separator.
		coinLabel.text = AccountController.GetInstance().Data.gold.ToString("N0");
		gemLabel.text = AccountController.GetInstance().Data.gems.ToString("N0");
	}
}
