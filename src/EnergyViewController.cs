/*
 * Shows the heart count on the energy bar: five sprites lit up to the current hearts, and a label
 * that is empty while hearts regenerate and otherwise shows hearts above five. It refreshes when
 * the Energy view is added and, while active, on every account data update.
 */
using UnityEngine;
public class EnergyViewController : MonoBehaviour {

	public UISprite[] energySpr;
	public UILabel energyLabel;
	System.Action<UIViewType> _onViewAdded;
	System.Action _onRDataUpdated;

	void Awake () {
		// These anonymous handlers are kept so OnDestroy can unsubscribe them.
		MenuController.OnViewAdded += _onViewAdded = delegate (UIViewType type) { 
			if (type == UIViewType.Energy) {
				setElements();
			}
		};

		AccountController.OnRDataUpdated += _onRDataUpdated = delegate() {
			if (!gameObject.activeInHierarchy) {
				return;
			}
			setElements();
		};
	}

	void OnDestroy () {
		MenuController.OnViewAdded -= _onViewAdded;
		AccountController.OnRDataUpdated -= _onRDataUpdated;
	}
	void setElements () {
		// energySpr needs at least five entries; with 4 hearts, sprites 0 to 3 are lit.
		int hearts = AccountController.GetInstance().Data.hearts;
		for (int i = 0; i < 5; i ++) {
			energySpr[i].enabled = (i + 1 <= hearts);
		}
		SetEnergyLabel();
	}

	void SetEnergyLabel () {
		if (AccountController.GetInstance().Data.hearts < 5 && AccountController.GetInstance().Data.heartRegenTime != 0) {				
			energyLabel.text = string.Empty;
		} else {
			// Hearts minus five, floored at 0: 8 hearts show 3.
			energyLabel.text = Mathf.Clamp(AccountController.GetInstance().Data.hearts - 5, 0, AccountController.GetInstance().Data.hearts - 5).ToString();
		}
	}
}
