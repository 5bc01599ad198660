/*
 * Editor context-menu tools that batch-edit NGUI widgets under this object. One scales anchor
 * offsets and label font sizes by a factor, one swaps atlases, and one filters a sprite list by
 * atlas. Auto-anchoring runs two passes over every child rect except this object's own. The first
 * points all four sides at the nearest ancestor rect and measures offsets that keep each rect
 * where it is. The second turns those pixel offsets into fractions of the ancestor's span.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpriteTweaker : MonoBehaviour {
    /// <summary>
    /// Set Atlas moves sprites from fromAtlas to toAtlas.
    /// </summary>
    public UIAtlas fromAtlas;
    public UIAtlas toAtlas;
    /// <summary>
    /// Find Atlas keeps only the sprList entries that use this atlas.
    /// </summary>
    public UIAtlas findAtlas;

    public List<UISprite> sprList;

    /// <summary>
    /// Multiplier for Set Anchor. With 1.5, an offset of 15 becomes 22 and -15 becomes -22, because
    /// the cast truncates toward zero.
    /// </summary>
    public float anchorTimes = 2;

    [ContextMenu("Set Anchor")]
    void anchor()
    {
        // Passing true includes inactive children. Only the absolute parts of the anchors change,
        // so relative fractions keep their meaning.
        foreach (UISprite s in GetComponentsInChildren<UISprite>(true))
        {
            s.leftAnchor.absolute = (int)(s.leftAnchor.absolute * anchorTimes);
            s.rightAnchor.absolute = (int)(s.rightAnchor.absolute * anchorTimes);
            s.topAnchor.absolute = (int)(s.topAnchor.absolute * anchorTimes);
            s.bottomAnchor.absolute = (int)(s.bottomAnchor.absolute * anchorTimes);
        }

        foreach (UILabel s in GetComponentsInChildren<UILabel>(true))
        {
            // Labels also get their font size scaled, so text keeps its proportion to the widened
            // offsets.
            s.fontSize = (int)(s.fontSize * anchorTimes);
            s.leftAnchor.absolute = (int)(s.leftAnchor.absolute * anchorTimes);
            s.rightAnchor.absolute = (int)(s.rightAnchor.absolute * anchorTimes);
            s.topAnchor.absolute = (int)(s.topAnchor.absolute * anchorTimes);
            s.bottomAnchor.absolute = (int)(s.bottomAnchor.absolute * anchorTimes);
        }
    }

    [ContextMenu("Set Atlas")]
    void atlas()
    {
        foreach (UISprite s in GetComponentsInChildren<UISprite>(true))
        {
            // Sprites on any other atlas are left alone.
            if (s.atlas == fromAtlas)
            {
                s.atlas = toAtlas;
            }
        }
    }

    [ContextMenu("Find Atlas")]
    void find()
    {
        // Walking backwards lets RemoveAt run without shifting entries that are still to be
        // checked.
        for (int i = sprList.Count - 1; i >= 0; --i)
        {
            var t = sprList[i];
            if (t.atlas != findAtlas)
            {
                sprList.RemoveAt(i);
            }
        }
    }

    [ContextMenu("Auto Anchor Children")]
    void autoAnchor()
    {
        // Order matters: the second pass converts the absolute offsets the first pass has just
        // computed.
        autoAnchor1();
        autoAnchor2();
    }

    void autoAnchor1()
    {
        foreach (UIRect r in GetComponentsInChildren<UIRect>(true))
        {
            // Keeps this object's own rect from being anchored to its ancestors.
            if (r == GetComponent<UIRect>())
            {
                continue;
            }

            UIRect parentRect = NGUITools.FindInParents<UIRect>(r.cachedTransform.parent);

            // Rects whose nearest ancestor rect sits on a panel are skipped.
            if (parentRect != null && parentRect.GetComponent<UIPanel>() == null)
            {
                // All four sides target the same ancestor. The update calls below then derive
                // offsets that leave the rect's current position unchanged.
                r.leftAnchor.target = parentRect.cachedTransform;
                r.rightAnchor.target = parentRect.cachedTransform;
                r.topAnchor.target = parentRect.cachedTransform;
                r.bottomAnchor.target = parentRect.cachedTransform;
                UpdateHorizontalAnchor(r, r.leftAnchor);
                UpdateHorizontalAnchor(r, r.rightAnchor);
                UpdateVerticalAnchor(r, r.bottomAnchor);
                UpdateVerticalAnchor(r, r.topAnchor);
            }
        }
    }

    void autoAnchor2()
    {
        foreach (UIRect r in GetComponentsInChildren<UIRect>(true))
        {
            if (r == GetComponent<UIRect>())
            {
                continue;
            }

            UIRect parentRect = NGUITools.FindInParents<UIRect>(r.cachedTransform.parent);

            if (parentRect != null && parentRect.GetComponent<UIPanel>() == null)
            {
                // The sides are read by the indices below as left, top, right and bottom,
                // expressed in the child's space.
                Vector3[] sides = parentRect.GetSides(r.cachedTransform);
                // Left and right use the horizontal span; top and bottom use the vertical span.
                bool[] isX = { true, true, false, false };
                for (int i = 0; i < 4; i++)
                {
                    float min, max;
                    if (isX[i])
                    {
                        min = sides[0].x;
                        max = sides[2].x;
                    }
                    else
                    {
                        min = sides[3].y;
                        max = sides[1].y;
                    }

                    if (i == 0)
                    {
                        // Example: with a span of 200, relative 0.5 and absolute -20, val is
                        // floor(0.5 + 100 - 20) = 80. Relative becomes 0.4 and absolute 0, so the
                        // side stays put at the current size but now scales with the parent.
                        float val = Mathf.Floor(0.5f + Mathf.Lerp(0f, max - min, r.leftAnchor.relative) + r.leftAnchor.absolute);
                        r.leftAnchor.relative = val / (max - min);
                        r.leftAnchor.absolute = 0;
                    }
                    else if (i == 1)
                    {
                        float val = Mathf.Floor(0.5f + Mathf.Lerp(0f, max - min, r.rightAnchor.relative) + r.rightAnchor.absolute);
                        r.rightAnchor.relative = val / (max - min);
                        r.rightAnchor.absolute = 0;
                    }
                    else if (i == 2)
                    {
                        float val = Mathf.Floor(0.5f + Mathf.Lerp(0f, max - min, r.topAnchor.relative) + r.topAnchor.absolute);
                        r.topAnchor.relative = val / (max - min);
                        r.topAnchor.absolute = 0;
                    }
                    else if (i == 3)
                    {
                        float val = Mathf.Floor(0.5f + Mathf.Lerp(0f, max - min, r.bottomAnchor.relative) + r.bottomAnchor.absolute);
                        r.bottomAnchor.relative = val / (max - min);
                        r.bottomAnchor.absolute = 0;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Points one horizontal side of r at its anchor target, measured from the midpoint of corners
    /// 0 and 1 (left) or 2 and 3 (right) in parent space.
    /// </summary>
    static void UpdateHorizontalAnchor(UIRect r, UIRect.AnchorPoint anchor)
    {
        if (anchor.target == null)
        {
            return;
        }

        anchor.rect = anchor.target.GetComponent<UIRect>();
        Transform parent = r.cachedTransform.parent;

        // Without a parent there is no space to express the offsets in, so the anchor is left
        // partly updated.
        if (parent == null)
        {
            return;
        }

        bool right = anchor == r.rightAnchor;
        int i0 = right ? 2 : 0;
        int i1 = right ? 3 : 1;
        Vector3[] wc = r.worldCorners;
        Vector3 worldPoint = parent.InverseTransformPoint(Vector3.Lerp(wc[i0], wc[i1], 0.5f));

        if (anchor.rect != null)
        {
            Vector3[] wc2 = anchor.rect.worldCorners;
            Vector3 anchorPoint0 = parent.InverseTransformPoint(Vector3.Lerp(wc2[0], wc2[1], 0.5f));
            Vector3 anchorPoint1 = parent.InverseTransformPoint(Vector3.Lerp(wc2[2], wc2[3], 0.5f));
            float fromLeft = (worldPoint.x - anchorPoint0.x);
            float fromRight = (worldPoint.x - anchorPoint1.x);
            float fromCenter = (worldPoint.x - Vector3.Lerp(anchorPoint0, anchorPoint1, 0.5f).x);
            // Gives SetToNearest the signed distances from the target rect's left edge, centre and
            // right edge.
            anchor.SetToNearest(fromLeft, fromCenter, fromRight);
        }
        else if (anchor.target.camera != null)
        {
            // For a camera target, the camera's view sides in parent space stand in for the rect
            // edges: index 0 is left and index 2 is right.
            Vector3[] wc2 = NGUITools.GetSides(anchor.target.camera, parent);
            Vector3 leftSide = wc2[0];
            Vector3 rightSide = wc2[2];
            float fromLeft = (worldPoint.x - leftSide.x);
            float fromRight = (worldPoint.x - rightSide.x);
            float fromCenter = (worldPoint.x - Vector3.Lerp(leftSide, rightSide, 0.5f).x);
            anchor.SetToNearest(fromLeft, fromCenter, fromRight);
        }
        else
        {
            Vector3 ap = anchor.target.position;
            if (anchor.targetCam != null)
            {
                // Maps the target through its camera's viewport into r's anchor camera, so the two
                // cameras' spaces line up.
                ap = anchor.targetCam.WorldToViewportPoint(ap);
            }
            if (r.anchorCamera != null)
            {
                ap = r.anchorCamera.ViewportToWorldPoint(ap);
            }
            ap = parent.InverseTransformPoint(ap);

            // Adding 0.5 before flooring rounds half up. A distance of 30.4 gives 30, and 30.6
            // gives 31.
            anchor.absolute = Mathf.FloorToInt(worldPoint.x - ap.x + 0.5f);
            anchor.relative = right ? 1f : 0f;
        }
    }

    /// <summary>
    /// Vertical counterpart of the horizontal update. The bottom side uses corners 0 and 3 and the
    /// top uses 1 and 2.
    /// </summary>
    static void UpdateVerticalAnchor(UIRect r, UIRect.AnchorPoint anchor)
    {
        if (anchor.target == null)
        {
            return;
        }

        anchor.rect = anchor.target.GetComponent<UIRect>();
        Transform parent = r.cachedTransform.parent;

        if (parent == null)
        {
            return;
        }

        // The top anchor gets relative 1 and the bottom anchor relative 0.
        bool top = anchor == r.topAnchor;
        int i0 = top ? 1 : 0;
        int i1 = top ? 2 : 3;
        Vector3[] wc = r.worldCorners;
        Vector3 worldPoint = parent.InverseTransformPoint(Vector3.Lerp(wc[i0], wc[i1], 0.5f));

        if (anchor.rect != null)
        {
            Vector3[] wc2 = anchor.rect.worldCorners;
            // anchorPoint0 is the midpoint of the target's bottom edge and anchorPoint1 the
            // midpoint of its top edge.
            Vector3 anchorPoint0 = parent.InverseTransformPoint(Vector3.Lerp(wc2[0], wc2[3], 0.5f));
            Vector3 anchorPoint1 = parent.InverseTransformPoint(Vector3.Lerp(wc2[1], wc2[2], 0.5f));
            float fromBottom = (worldPoint.y - anchorPoint0.y);
            float fromTop = (worldPoint.y - anchorPoint1.y);
            float fromCenter = (worldPoint.y - Vector3.Lerp(anchorPoint0, anchorPoint1, 0.5f).y);
            anchor.SetToNearest(fromBottom, fromCenter, fromTop);
        }
        else if (anchor.target.camera != null)
        {
            Vector3[] wc2 = NGUITools.GetSides(anchor.target.camera, parent);
            // In the camera's sides, index 3 is the bottom and index 1 is the top.
            Vector3 bottomSide = wc2[3];
            Vector3 topSide = wc2[1];
            float fromBottom = (worldPoint.y - bottomSide.y);
            float fromTop = (worldPoint.y - topSide.y);
            float fromCenter = (worldPoint.y - Vector3.Lerp(bottomSide, topSide, 0.5f).y);
            anchor.SetToNearest(fromBottom, fromCenter, fromTop);
        }
        else
        {
            Vector3 ap = anchor.target.position;
            if (anchor.targetCam != null)
            {
                ap = anchor.targetCam.WorldToViewportPoint(ap);
            }
            if (r.anchorCamera != null)
            {
                ap = r.anchorCamera.ViewportToWorldPoint(ap);
            }
            ap = parent.InverseTransformPoint(ap);

            anchor.absolute = Mathf.FloorToInt(worldPoint.y - ap.y + 0.5f);
            anchor.relative = top ? 1f : 0f;
        }
    }
}
