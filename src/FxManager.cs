/*
 * Loads effect prefabs from Resources under "FX/Prefabs/" once per name, caches them by name, and
 * creates copies on request. FxPlay and FxResourceLoad share the same cache. A created copy can be
 * placed at a target either as a child that follows it or at a one-time world pose.
 */
using UnityEngine;
using System.Collections.Generic;

public class FxManager : Singleton<FxManager>
{
    /// <summary>
    /// Effect name to loaded resource. A name that failed to load stays cached as null, so later
    /// calls do not retry the load.
    /// </summary>
    Dictionary<string, Object> FxResourceList = new Dictionary<string, Object>();

    public GameObject FxPlay(string fxName, Transform taget = null, bool isFollow = false)
    {
        if (!FxResourceList.ContainsKey(fxName))
        {
            Object obj = Resources.Load(string.Format("FX/Prefabs/{0}", fxName));
            FxResourceList.Add(fxName, obj);
        }

        // A cached null produces no instance, and the error below is logged on every call for that
        // name.
        GameObject fx = FxResourceList[fxName] == null ? null : Instantiate(FxResourceList[fxName]) as GameObject;

        if (fx == null)
        {
            Debug.LogError(string.Format(" Fx Err {0}", fxName));
            return null;
        }

        if (taget != null)
        {
            FxReSetPos(fx.transform, taget, isFollow);
        }

        return fx;
    }

    public void AllFxDestroy()
    {
        // Passes every cached resource to NGUITools.Destroy; the dictionary keeps its keys.
        foreach(Object fx in FxResourceList.Values)
        {
            NGUITools.Destroy(fx);
        }
    }

    public Object FxResourceLoad(string fxResourceName)
    {
        if (!FxResourceList.ContainsKey(fxResourceName))
        {
            Object obj = Resources.Load(string.Format("FX/Prefabs/{0}", fxResourceName));
            FxResourceList.Add(fxResourceName, obj);
        }

        return FxResourceList[fxResourceName];
    }

    private void FxReSetPos(Transform fx, Transform taget, bool isFollow)
    {
        // Following: the effect becomes a child of the target with an identity local pose.
        // Otherwise it only copies the target's world position and rotation and stays where it is
        // parented.
        if (isFollow)
        {
            fx.parent = taget;
            fx.localPosition = Vector3.zero;
            fx.localRotation = Quaternion.identity;
            fx.localScale = Vector3.one;
        }
        else
        {
            fx.position = taget.position;
            fx.rotation = taget.rotation;
            fx.localScale = Vector3.one;
        }
    }
}
