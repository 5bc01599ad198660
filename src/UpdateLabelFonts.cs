/*
 * Context-menu helper that moves every active UILabel from fromFont to targetFont. Labels using
 * other fonts stay unchanged.
 */
using UnityEngine;

public class UpdateLabelFonts : MonoBehaviour {
    public Font fromFont;
    public Font targetFont;

    [ContextMenu("update Label Fonts")]
    void updateFonts()
    {
        UILabel[] ary = (UILabel[])GameObject.FindObjectsOfType(typeof(UILabel));
        for (int i = 0; i < ary.Length; ++i)
        {
            if(ary[i].trueTypeFont == fromFont)
            {
                ary[i].trueTypeFont = targetFont;
            }
        }
    }
}
