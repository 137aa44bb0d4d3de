/*
 * Gives each component type T one shared instance: Instance first looks for an existing object of
 * type T in the scene and otherwise creates a new GameObject carrying T. OnDestroy or quitting
 * clears the cached reference, so the next access searches again.
 */
using UnityEngine;

// 싱글톤을 쉽게 제작
public class Singleton<T> : MonoBehaviour
  where T : UnityEngine.Object
{
  protected static T instance_;

  public static bool IsState()
  {
    return instance_ == null ? false : true;
  }

  public static T Instance
  {
    get
    {
      if (instance_ == null)
      {
        instance_ = FindObjectOfType(typeof(T)) as T;
        if (instance_ == null)
        {
          var singletonObj = new GameObject(typeof(T).Name);
          instance_ = singletonObj.AddComponent(typeof(T)) as T;
        }
      }

      return instance_;
    }
  }

  protected virtual void OnDestroy()
  {
    instance_ = null;
  }

  void OnApplicationQuit()
  {
    instance_ = null;
  }
}
