/*
 * Context-menu helper that sets the hover and pressed scales of every active UIButtonScale in the
 * loaded scenes to these two vectors.
 */
using UnityEngine;

public class ChangeAllUIButtonScale : MonoBehaviour {
    public Vector3 hoverScaleTarget = new Vector3(1f, 1f, 1f);
    public Vector3 pressedScaleTarget = new Vector3(0.95f, 0.95f, 0.95f);

    [ContextMenu("update UI Button Scale")]
    void updateUIButtonScale()
    {
        UIButtonScale[] ary = (UIButtonScale[]) GameObject.FindObjectsOfType(typeof(UIButtonScale));
        for (int i = 0; i < ary.Length; ++i)
        {
            ary[i].hover = hoverScaleTarget;
            ary[i].pressed = pressedScaleTarget;
        }
    }
}
