/*
 * Shows the gold and gems from the level-up reward event. Each time the popup is enabled, it
 * rewinds its tweens and replays them after a delay.
 */
using UnityEngine;
using System.Collections;

public class LvlPopupViewController : MonoBehaviour {
    
    public UILabel goldLabel, gemLabel;
    public UIPlayTween playTween;

	void Awake () {
        GameController.OnLvlUpReward += ev_onLvl;
        MenuController.OnViewAdded += ev_view;
	}
	void OnDestroy(){
		GameController.OnLvlUpReward -= ev_onLvl;
        MenuController.OnViewAdded -= ev_view;
	}

    void ev_onLvl(int gold, int gems) {
        goldLabel.text = "" + gold;
        gemLabel.text = "" + gems;
    }

    void ev_view(UIViewType obj) {
       
    }

    void OnEnable() {
        // Only tweens in group 0 are rewound, so that playTween plays them again from the start
        // each time the popup opens.
        foreach(UITweener ut in GetComponentsInChildren<UITweener>()) {
            if(ut.tweenGroup == 0)
                ut.ResetToBeginning();
        }

        StartCoroutine(animate());
    }

    IEnumerator animate() {
        // The half-second wait comes before the tween is played forward.
        yield return new WaitForSeconds(0.5f);
        playTween.Play(true);
    }
}
