/*
 * Base component for list items; subclasses override InitItem to display one data entry.
 */
using UnityEngine;

// 自定义UI基类
public class UICustomItemBase : MonoBehaviour {
    /// <summary>
    /// Does nothing by default, so items that do not override it ignore their data.
    /// </summary>
    virtual public void InitItem(object info) {

    }
}
