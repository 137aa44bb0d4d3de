/*
 * Shows any number of data entries in a scrolling list using a fixed pool of PrefabCount prefab
 * instances under this object. The public InitItem copies the entries, builds the pool, sets the
 * wrap index bounds, scrolls back to the start and hooks the panel's clip movement. As the
 * inherited wrap logic moves instances, the private InitItem gives each one the entry at its index
 * or hides it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 本类继承自 UIWrapContent.
/// 本类允许在不生成实例化的情况下，根据列表无限维持固定数量的元素
/// 本类函数ResetPosition可以通过滚动列表强制UI从顶部开始
/// </summary>
public class UICustomWrapContent : UIWrapContent
{
    public GameObject ListPrefab;   //需要生成滚动的Prefab
    public byte PrefabCount;        //生成滚动的Prefab的个数  
    private ArrayList listInfo_ = new ArrayList();      // list数据
    private List<GameObject> itemObjList_ = new List<GameObject>();//动态生成的ListPrefabObj的实例引用

    /// <summary>
    /// List清理
    /// </summary>
    private void ListDestroy()
    {
        //动态生成的ListPrefabObj删除
        foreach(GameObject go in itemObjList_)
        {
            NGUITools.Destroy(go);
        } 
        itemObjList_.Clear();
		listInfo_.Clear();
    }

    /// <summary>
    /// ResetItem
    /// </summary>
	public void InitItem<T>(List<T> itemList)
    {
        cullContent = false;

        // List清理
        listInfo_.Clear();

        // List的info参数赋值
        foreach (T item in itemList)
        {
            // Entries are copied, so later changes to the caller's list are not seen until
            // InitItem is called again.
            listInfo_.Add (item);
        }
        
        // 动态生成ListPrefabObj放到列表中
        if(ListPrefab != null && itemObjList_.Count != PrefabCount)
        {
            // The pool is created only when its size differs from PrefabCount, so repeated calls
            // with the same size reuse the existing instances.
            for (int i = 0; i < PrefabCount; ++i)
            {
                GameObject tempGo = NGUITools.AddChild(gameObject, ListPrefab);
                if (tempGo != null)
                {
                    tempGo.name = i.ToString();
                    itemObjList_.Add(tempGo);
                }
            }
        }
        
        // 初始化动态生成的ListPrefabObj的回调
        onInitializeItem = InitItem;

        // 根据相对大小确定排序
        SortBasedOnScrollMovement();

        // 根据横向/竖向确定索引的最小/最大值
        if (!mHorizontal)
        {
			//纵向排序
            minIndex = (itemList.Count - 1) * -1;
            // Vertical real indices run from minus (count - 1) up to 0. For 5 entries, minIndex is
            // -4 and maxIndex is 0.
            maxIndex = 0;
        }
        else
        {
			//横向排序
            minIndex = 0;
            maxIndex = itemList.Count - 1;
        }

        // 添加panel的onClipMove的回调
        ResetPosition();
		if(mScroll != null)
		{
        	// Panel clip movement drives the inherited OnMove, so scrolling keeps wrapping items.
        	mScroll.GetComponent<UIPanel>().onClipMove = OnMove;
		}

        mFirstTime = false;
    }

    /// <summary>
    /// 重设panel的相对位置
	/// 滚动ResetPosition，让UI到顶部
    /// </summary>
    public void ResetPosition()
    {
        // 算出panel的真正位置
        Transform tf = mScroll.panel.cachedTransform; 
        if (mHorizontal)
        {
            // 横向
            tf.localPosition = new Vector3(tf.localPosition.x + mScroll.panel.clipOffset.x, tf.localPosition.y, tf.localPosition.z);
            // The scroll offset is folded into the panel position and the clip offset is set to
            // zero.
            mScroll.panel.clipOffset = new Vector2(0f, mScroll.panel.clipOffset.y);
        }
        else
        {
            // 纵向
            tf.localPosition = new Vector3(tf.localPosition.x, tf.localPosition.y + mScroll.panel.clipOffset.y, tf.localPosition.z);
            mScroll.panel.clipOffset = new Vector2(mScroll.panel.clipOffset.x, 0f);
        }

        mScroll.ResetPosition();
        // Wrapping is skipped for zero or one entry.
        if (listInfo_.Count > 1)
        {
            WrapContent();
        }
    }

    /// <summary>
    /// 初始化Item
    /// </summary>
    /// <param name="go"> 动态生成的ListPrefabObj</param>
    /// <param name="wrapIndex"> 索引(ListInfo的数量范围内)</param>
    /// <param name="realIndex"> 排序过的索引(ListInfo的数量范围内)</param>
    private void InitItem(GameObject go, int wrapIndex, int realIndex)
    {
        if (go.GetComponent<UICustomItemBase>() != null)
        {
            //若索引越界，则隐藏gameObject
            int curIndex = Mathf.Abs(realIndex);
            // Vertical indices are negative, so a realIndex of -3 maps to entry 3. Indices past
            // the data hide the item.
            if (listInfo_.Count <= curIndex)
            {
                go.SetActive(false);
            }
            else
            {
                go.SetActive(true);
                go.GetComponent<UICustomItemBase>().InitItem(listInfo_[curIndex]);
            }
        }
    }
}
