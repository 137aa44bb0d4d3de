// Stand-in for NGUI's UIWrapContent, the base of the project's UICustomWrapContent: a fixed set of
// item views (the children) that wrap around as the scroll view moves, each told its entry's index.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIWrapContent : MonoBehaviour
{
    public delegate void OnInitializeItem(GameObject go, int wrapIndex, int realIndex);

    public int itemSize = 100;
    public bool cullContent = true;
    public int minIndex;
    public int maxIndex;
    public OnInitializeItem onInitializeItem;

    protected bool mHorizontal;
    protected UIScrollView mScroll;
    protected bool mFirstTime = true;
    List<Transform> mChildren = new List<Transform>();

    /// <summary>
    /// Lays the item views out in order from the start and initialises each: realIndex 0, -1, -2
    /// ... down a vertical list, 0, 1, 2 ... along a horizontal one.
    /// </summary>
    public void SortBasedOnScrollMovement()
    {
        mScroll = NGUITools.FindInParents<UIScrollView>(gameObject);
        mHorizontal = mScroll != null && mScroll.movement == UIScrollView.Movement.Horizontal;
        mChildren = transform.children.Where(t => t.gameObject).ToList();
        for (int i = 0; i < mChildren.Count; i++)
        {
            mChildren[i].localPosition = mHorizontal ? new Vector3(i * itemSize, 0, 0) : new Vector3(0, -i * itemSize, 0);
            UpdateItem(mChildren[i], i);
        }
    }

    void UpdateItem(Transform item, int wrapIndex)
    {
        float along = mHorizontal ? item.localPosition.x : item.localPosition.y;
        if (onInitializeItem != null)
            onInitializeItem(item.gameObject, wrapIndex, (int)Math.Round(along / itemSize));
    }

    /// <summary>
    /// A view more than half the views' extent away from the centre of the panel's view moves
    /// to the other end, as long as its new index stays within minIndex..maxIndex.
    /// </summary>
    public void WrapContent()
    {
        if (mScroll == null)
            return;
        float extent = itemSize * mChildren.Count;
        Vector2 clip = mScroll.panel.clipOffset;
        for (int i = 0; i < mChildren.Count; i++)
        {
            Transform item = mChildren[i];
            while (true)
            {
                float distance = mHorizontal ? item.localPosition.x + transform.localPosition.x - clip.x
                                             : item.localPosition.y + transform.localPosition.y - clip.y;
                float shift = distance < -extent / 2 ? extent : distance > extent / 2 ? -extent : 0;
                Vector3 moved = item.localPosition + (mHorizontal ? new Vector3(shift, 0, 0) : new Vector3(0, shift, 0));
                int realIndex = (int)Math.Round((mHorizontal ? moved.x : moved.y) / itemSize);
                if (shift == 0 || realIndex < minIndex || realIndex > maxIndex)
                    break;
                item.localPosition = moved;
                UpdateItem(item, i);
            }
        }
    }

    public void OnMove(UIPanel panel)
    {
        WrapContent();
    }
}
