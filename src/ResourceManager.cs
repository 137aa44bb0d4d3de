/*
 * Caches assets loaded from Resources by path: Load returns a new instance of the cached prefab on
 * every call, while ResourceLoad returns the cached asset itself. A path that loads null stays
 * cached as null.
 */
using UnityEngine;
using System.Collections.Generic;

public class ResourceManager : Singleton<ResourceManager>
{
	Dictionary<string, Object> ResourceList =
		new Dictionary<string, Object>();

	Dictionary<string, List<GameObject>> GameObjectList =
		new Dictionary<string, List<GameObject>>();

	void Start()
    {
    }

	public GameObject Load(string objName)
	{
        if (!ResourceList.ContainsKey(objName))
        {
            Object objPrefab = Resources.Load(objName);
            ResourceList.Add(objName, objPrefab);
        }

        return Instantiate(ResourceList[objName]) as GameObject;
	}

    public Object ResourceLoad(string resourceName)
    {
        if (!ResourceList.ContainsKey(resourceName))
        {
            Object objPrefab = Resources.Load(resourceName);
            ResourceList.Add(resourceName, objPrefab);
        }

        return ResourceList[resourceName];
    }
}
