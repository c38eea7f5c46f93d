// Stand-in for Unity's object model (UnityEngine): Object, GameObject, Component, Behaviour and MonoBehaviour.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string objectName;

        public virtual string name { get => objectName; set => objectName = value; }

        // A destroyed object equals null and is false, as in Unity.
        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object other) => ReferenceEquals(this, other);
        public override int GetHashCode() => base.GetHashCode();

        internal Object CloneMembers() => (Object)MemberwiseClone();

        /// <summary>
        /// Both overloads cast the original to GameObject, so passing a component throws
        /// InvalidCastException here, while Unity clones that component's object and returns the
        /// copy's component.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object => (T)(Object)Engine.Clone((GameObject)(Object)original);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            GameObject clone = Engine.Clone((GameObject)(Object)original, position, rotation);
            return (T)(Object)clone;
        }

        public static void Destroy(Object obj) => Engine.Destroy(obj);
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        // Set by the host on a prefab's root: prefabs are templates kept out of the scene.
        public bool isPrefab;
        public string tag = "Untagged";
        public Transform transform { get; }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
        }

        internal void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
            Engine.components.Add(component);
        }

        internal bool InScene
        {
            get
            {
                Transform root = transform;
                while (root.parent != null)
                    root = root.parent;
                return !destroyed && !root.gameObject.isPrefab;
            }
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value)
                return;
            bool wasActive = activeInHierarchy;
            active = value;
            if (activeInHierarchy != wasActive)
                Engine.ChangeActive(this, value);
        }

        public T GetComponent<T>()
        {
            foreach (Component component in components)
                if (component is T found)
                    return found;
            return default;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            Attach(component);
            if (!Engine.loading && InScene && activeInHierarchy)
                Engine.Wake(component);
            return component;
        }

        public T[] GetComponentsInChildren<T>()
        {
            List<T> found = new List<T>();
            Collect(this, found);
            return found.ToArray();
        }

        static void Collect<T>(GameObject gameObject, List<T> found)
        {
            if (!gameObject.activeInHierarchy)
                return;
            foreach (Component component in gameObject.components)
                if (component is T match)
                    found.Add(match);
            foreach (Transform child in gameObject.transform.children)
                Collect(child.gameObject, found);
        }

        /// <summary>
        /// An undefined tag just finds nothing and gives null in this stub, unlike Unity, which
        /// throws. The first match in the order components were attached wins.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (Component component in Engine.components)
                if (component is Transform t && t.gameObject.tag == tag && t.gameObject.activeInHierarchy && t.gameObject.InScene)
                    return t.gameObject;
            return null;
        }
    }

    public class Component : Object
    {
        internal bool awoken, started;

        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponentsInChildren<T>() => gameObject.GetComponentsInChildren<T>();
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;

        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value)
                    return;
                isEnabled = value;
                // Unlike SetActive(false), disabling keeps the behaviour's coroutines running.
                if (awoken && !destroyed && gameObject.activeInHierarchy)
                    Engine.Send(this, value ? "OnEnable" : "OnDisable");
            }
        }

        public bool isActiveAndEnabled => isEnabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// Only the string form exists here; Unity's StartCoroutine also takes an IEnumerator.
        /// </summary>
        public void StartCoroutine(string methodName) => Engine.StartCoroutine(this, methodName, null);
        public void StartCoroutine(string methodName, object value) => Engine.StartCoroutine(this, methodName, value);
        public void StopCoroutine(string methodName) => Engine.StopCoroutines(this, methodName);
        public void StopAllCoroutines() => Engine.StopCoroutines(this, null);
    }
}
