/*
 * Sets the RectTransform's sizeDelta along one axis. The size is the sum of its active children's
 * sizes on that axis, plus the layout group's padding and one spacing between each pair of
 * children. ChangeRects takes a snapshot of the children; ResizeVertical takes a fresh one, but
 * ResizeHorizontal uses the last one, so call ChangeRects before it. For example, three children
 * 100 high, spacing 10 and padding 5 and 5 give 5 + 5 + 300 + 20 = 330.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sizes a content RectTransform to hold its active children, with the spacing and padding of
/// its layout group.
/// </summary>
public class ResizeContent : MonoBehaviour
{
    protected List<RectTransform> mRects = new List<RectTransform>();

    /// <summary>
    /// Collects the active children to size for.
    /// </summary>
    public void ChangeRects()
    {
        mRects.Clear();
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            RectTransform rt = child.GetComponent<RectTransform>();
            // activeSelf reads the child's own flag, so a child that is inactive only because this
            // object is inactive still counts.
            if (rt != null && child.gameObject.activeSelf)
            {
                mRects.Add(rt);
            }
        }
    }

    public void ResizeHorizontal()
    {
        RectTransform content = GetComponent<RectTransform>();
        HorizontalOrVerticalLayoutGroup layout = GetComponent<HorizontalOrVerticalLayoutGroup>();
        float width = layout != null ? layout.padding.left + layout.padding.right : 0f;
        foreach (RectTransform rt in LiveRects())
        {
            width += rt.sizeDelta.x;
        }
        width += Gaps(layout);
        content.sizeDelta = new Vector2(width, content.sizeDelta.y);
    }

    public void ResizeVertical()
    {
        ChangeRects();
        RectTransform content = GetComponent<RectTransform>();
        HorizontalOrVerticalLayoutGroup layout = GetComponent<HorizontalOrVerticalLayoutGroup>();
        float height = layout != null ? layout.padding.top + layout.padding.bottom : 0f;
        foreach (RectTransform rt in LiveRects())
        {
            height += rt.sizeDelta.y;
        }
        height += Gaps(layout);
        content.sizeDelta = new Vector2(content.sizeDelta.x, height);
    }

    // Children destroyed since ChangeRects no longer count.
    protected List<RectTransform> LiveRects()
    {
        mRects.RemoveAll(rt => rt == null);
        return mRects;
    }

    protected float Gaps(HorizontalOrVerticalLayoutGroup layout)
    {
        // With no children or one child there is no gap.
        return layout != null && mRects.Count > 1 ? layout.spacing * (mRects.Count - 1) : 0f;
    }
}
