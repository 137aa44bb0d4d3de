// Stand-in for the Unity engine's object model (Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform): a plain replacement that lets the project's scripts run here, with only
// the members they call. The player loop behind it is in EngineHost.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        // A destroyed object reads as null, as the scripts' null checks expect.
        public static implicit operator bool(Object obj)
        {
            return !ReferenceEquals(obj, null) && !obj.destroyed;
        }

        /// <summary>
        /// Two different destroyed objects compare equal here, because both read as null. Unity
        /// compares them by instance, so they stay unequal there.
        /// </summary>
        public static bool operator ==(Object a, Object b)
        {
            bool aLive = a, bLive = b;
            return aLive || bLive ? ReferenceEquals(a, b) : true;
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        /// <summary>
        /// This is plain reference equality, so a destroyed object's Equals(null) is false here.
        /// Unity's Equals treats that case like == and gives true.
        /// </summary>
        public override bool Equals(object other)
        {
            return base.Equals(other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// This returns only the name. Unity's ToString also appends the type name in parentheses.
        /// </summary>
        public override string ToString()
        {
            return name;
        }

        public static void Destroy(Object obj)
        {
            EngineHost.Destroy(obj);
        }

        public static void DestroyObject(Object obj)
        {
            EngineHost.Destroy(obj);
        }

        public static Object Instantiate(Object original)
        {
            return EngineHost.Instantiate(original);
        }

        public static Object FindObjectOfType(Type type)
        {
            return EngineHost.ActiveObjects().SelectMany(go => go.components)
                .FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? ((Component)target).gameObject;
            while (go.transform.parent != null)
                go = go.transform.parent.gameObject;
            go.kept = true;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool inScene;
        internal bool kept;
        internal System.Text.Json.JsonElement? source;

        public GameObject(string name) : this(name, true)
        {
        }

        internal GameObject(string name, bool inScene)
        {
            this.name = name;
            this.inScene = inScene;
            Attach(new Transform());
            if (inScene)
                EngineHost.roots.Add(this);
        }

        public Transform transform
        {
            get { return (Transform)components[0]; }
        }

        public bool activeInHierarchy
        {
            get
            {
                Transform parent = transform.parent;
                return !destroyed && active && (parent == null ? inScene : parent.gameObject.activeInHierarchy);
            }
        }

        public void SetActive(bool value)
        {
            if (active == value)
                return;
            active = value;
            EngineHost.Refresh(this);
        }

        internal void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
        }

        public Component AddComponent(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type);
            Attach(component);
            EngineHost.Refresh(this);
            return component;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
        }

        public T GetComponent<T>() where T : class
        {
            return GetComponent(typeof(T)) as T;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive) where T : class
        {
            List<T> found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> found) where T : class
        {
            if (!includeInactive && !go.activeInHierarchy)
                return;
            found.AddRange(go.components.Where(c => !c.destroyed).OfType<T>());
            foreach (Transform child in go.transform.children)
                Collect(child.gameObject, includeInactive, found);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public T GetComponent<T>() where T : class
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Behaviour : Component
    {
        bool enabled_ = true;

        public bool enabled
        {
            get { return enabled_; }
            set
            {
                enabled_ = value;
                if (gameObject != null)
                    EngineHost.Refresh(gameObject);
            }
        }
    }

    public class Coroutine
    {
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, notified, started;

        class Routine
        {
            public IEnumerator it;
            public string name;
            public int frame;
            public double at;
        }

        readonly List<Routine> routines = new List<Routine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            return Begin(routine, null);
        }

        public Coroutine StartCoroutine(string methodName)
        {
            return StartCoroutine(methodName, null);
        }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            return Begin((IEnumerator)EngineHost.Call(this, methodName, value), methodName);
        }

        /// <summary>Stops only the coroutines started under that method name.</summary>
        public void StopCoroutine(string methodName)
        {
            routines.RemoveAll(r => r.name == methodName);
        }

        /// <summary>
        /// This is internal here, so scripts cannot call it. Unity's
        /// MonoBehaviour.StopAllCoroutines is public.
        /// </summary>
        internal void StopAllCoroutines()
        {
            routines.Clear();
        }

        public void Invoke(string methodName, float time)
        {
            EngineHost.AddInvoke(this, methodName, time);
        }

        Coroutine Begin(IEnumerator it, string name)
        {
            if (it == null)
                return null;
            Routine routine = new Routine { it = it, name = name };
            routines.Add(routine);
            Advance(routine);
            return new Coroutine();
        }

        void Advance(Routine routine)
        {
            bool more;
            try
            {
                more = routine.it.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                more = false;
            }
            if (!more)
            {
                routines.Remove(routine);
                return;
            }
            // Any yielded value other than WaitForSeconds resumes on the next frame, including a
            // nested IEnumerator or a Coroutine. Unity waits for a yielded coroutine to finish
            // first.
            WaitForSeconds wait = routine.it.Current as WaitForSeconds;
            routine.frame = EngineHost.frame;
            routine.at = wait == null ? 0 : EngineHost.time + wait.seconds;
        }

        /// <summary>Resumes each coroutine whose frame or time has come.</summary>
        internal void RunCoroutines()
        {
            foreach (Routine routine in routines.ToArray())
            {
                if (routines.Contains(routine) && routine.frame < EngineHost.frame && EngineHost.time >= routine.at - 1e-6)
                    Advance(routine);
            }
        }
    }

    public class Transform : Component
    {
        Transform parent_;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion localRotation = Quaternion.identity;

        public Transform parent
        {
            get { return parent_; }
            set
            {
                Vector3 world = position;
                SetParent(value);
                position = world;
                EngineHost.Refresh(gameObject);
            }
        }

        internal void SetParent(Transform value)
        {
            if (parent_ != null)
                parent_.children.Remove(this);
            else
                EngineHost.roots.Remove(gameObject);
            parent_ = value;
            if (value != null)
                value.children.Add(this);
            else if (!gameObject.destroyed)
            {
                gameObject.inScene = true;
                EngineHost.roots.Add(gameObject);
            }
        }

        /// <summary>World position: the parents' positions added up (no scale or rotation).</summary>
        public Vector3 position
        {
            get { return parent_ == null ? localPosition : parent_.position + localPosition; }
            set { localPosition = parent_ == null ? value : value - parent_.position; }
        }

        /// <summary>Rotations are not composed along the hierarchy here.</summary>
        public Quaternion rotation
        {
            get { return localRotation; }
            set { localRotation = value; }
        }

        /// <summary>
        /// This is internal and matches only direct children by exact name. Unity's public
        /// Transform.Find also follows slash-separated paths such as "a/b".
        /// </summary>
        internal Transform Find(string childName)
        {
            return children.FirstOrDefault(c => c.name == childName);
        }
    }
}
