/*
 * Editor helper: the Find UILabel context-menu command refills objects with each UILabel
 * FindObjectsOfType returns whose font kind matches isSpriteFont (bitmapFont set when true, null
 * when false). sd then stamps depth onto every collected label.
 */
using UnityEngine;
using System.Collections.Generic;

public class ActiveComponentFinder : MonoBehaviour
{
    public List<UILabel> objects;
    public int depth;
    public bool isSpriteFont;

    [ContextMenu("Find UILabel")]
    void fu()
    {
        objects.Clear();
        UILabel[] m_objects = FindObjectsOfType<UILabel>();
        foreach (UILabel go in m_objects)
        {
            if((go.bitmapFont != null) && isSpriteFont)
            {
                objects.Add(go);
            }
            else if((go.bitmapFont == null) && !isSpriteFont)
            {
                objects.Add(go);
            }
        }
    }

    void sd()
    {
        foreach (UILabel go in objects)
        {
            go.depth = depth;
        }
    }
}
