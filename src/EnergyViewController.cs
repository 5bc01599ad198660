using UnityEngine;
public class EnergyViewController : MonoBehaviour {

	public UISprite[] energySpr;
	public UILabel energyLabel;

	void Awake () {
		// These anonymous handlers cannot be unsubscribed, so they stay on the events after this
		// object is destroyed.
		MenuController.OnViewAdded += delegate (UIViewType type) { 
			if (type == UIViewType.Energy) {
				setElements();
			}
		};

		AccountController.OnRDataUpdated += delegate() {
			if (!gameObject.activeInHierarchy) {
				return;
			}
			setElements();
		};
	}
	/// <summary>
	/// Lights one sprite per heart, up to five.
	/// </summary>
	void setElements () {
		int hearts = AccountController.GetInstance().Data.hearts;
		for (int i = 0; i < 5; i ++) {
			energySpr[i].enabled = (i + 1 <= hearts);
		}
		SetEnergyLabel();
	}

	void SetEnergyLabel () {
		if (AccountController.GetInstance().Data.hearts < 5 && AccountController.GetInstance().Data.heartRegenTime != 0) {				
			// Below the cap with a refill pending, the label is blank; this view shows no
			// countdown.
			energyLabel.text = string.Empty;
		} else {
			energyLabel.text = Mathf.Clamp(AccountController.GetInstance().Data.hearts - 5, 0, AccountController.GetInstance().Data.hearts - 5).ToString();
		}
	}
}
