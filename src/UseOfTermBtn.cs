/*
 * Passes a click to the controller together with this button's type, delayed until the end of the
 * frame by a coroutine.
 */
using UnityEngine;
using System.Collections;

public class UseOfTermBtn : MonoBehaviour {
    public UseOfTermBtnType btnType;
    public UseOfTermController useOfTermController;

    void OnClick()
    {
        StartCoroutine(clicked());
    }

    IEnumerator clicked()
    {
        yield return new WaitForEndOfFrame();
        useOfTermController.clicked(btnType);
    }
}
