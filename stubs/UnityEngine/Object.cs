// Stand-in for the Unity engine's UnityEngine.Object, GameObject, Component, Behaviour and
// MonoBehaviour: a plain object tree with the engine's lifecycle calls (Awake, OnEnable, Start,
// Update, LateUpdate, OnDisable, OnDestroy), driven by UnityEngine.Runtime.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string _name;
        public virtual string name { get { return _name; } set { _name = value; } }
        /// <summary>
        /// The runtime hash of the reference, which two live objects can share, whereas Unity hands
        /// out unique instance IDs.
        /// </summary>
        public int GetInstanceID() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }
        public override string ToString() { return name; }
        public override bool Equals(object other) { return ReferenceEquals(this, other) || (other == null && destroyed); }
        public override int GetHashCode() { return GetInstanceID(); }

        public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.destroyed; }
        public static bool operator ==(Object a, Object b)
        {
            bool an = ReferenceEquals(a, null) || a.destroyed, bn = ReferenceEquals(b, null) || b.destroyed;
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { if (obj) Runtime.QueueDestroy(obj, Time.time + t); }
        public static void DestroyImmediate(Object obj) { if (obj) Runtime.DestroyNow(obj); }
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // Moves the root of whatever hierarchy the target is in, whereas Unity applies
            // DontDestroyOnLoad only to root objects and warns for others.
            if (go != null) go.transform.root.gameObject.scene = SceneManager.dontDestroyScene;
        }

        public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Runtime.AllObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().ToArray();
        }

        public static T Instantiate<T>(T original) where T : Object { return (T)Runtime.Clone(original, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Runtime.Clone(original, parent); }
        /// <summary>
        /// worldPositionStays is ignored here; Unity uses it to decide whether the clone keeps its
        /// world pose or its local one under the parent.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Runtime.Clone(original, parent); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return Instantiate(original, position, rotation, null);
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            T clone = (T)Runtime.Clone(original, parent);
            Transform t = clone is GameObject g ? g.transform : (clone as Component)?.transform;
            if (t != null) { t.position = position; t.rotation = rotation; }
            return clone;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool _active = true;
        internal Scene scene;
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            scene = SceneManager.GetActiveScene();
            components.Add(new Transform { gameObject = this });
            Runtime.Register(this);
            foreach (Type t in types) AddComponent(t);
        }
        internal GameObject(string name, bool rect)
        {
            this.name = name;
            scene = SceneManager.GetActiveScene();
            components.Add(rect ? new RectTransform { gameObject = this } : new Transform { gameObject = this });
            Runtime.Register(this);
        }

        public Transform transform { get { return (Transform)components[0]; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return _active; } }
        public bool activeInHierarchy { get { return _active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

        public void SetActive(bool value)
        {
            if (value == _active) return;
            bool was = activeInHierarchy;
            if (was) Runtime.Deactivate(this);
            _active = value;
            if (activeInHierarchy) Runtime.Activate(this);
        }

        /// <summary>
        /// A plain string comparison here; Unity logs an error for a tag not defined in the
        /// project.
        /// </summary>
        public bool CompareTag(string t) { return tag == t; }
        internal void SetActiveQuiet(bool value) { _active = value; }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (typeof(RectTransform) == type && !(transform is RectTransform))
            {
                RectTransform rt = new RectTransform { gameObject = this };
                rt.CopyFrom(transform);
                components[0] = rt;
                return rt;
            }
            Component c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            if (activeInHierarchy && c is MonoBehaviour mb) Runtime.Wake(mb);
            return c;
        }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
        public Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }
        public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }
        static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            found.AddRange(go.components.OfType<T>());
            foreach (Transform child in go.transform.children) Collect(child.gameObject, includeInactive, found);
        }
        /// <summary>
        /// Searches inactive ancestors too, whereas Unity's parameterless form only looks on active
        /// objects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default(T);
        }

        public void SendMessage(string methodName, object value = null)
        {
            foreach (Component c in components.ToArray())
            {
                // Every component is tried whatever its object's active state, and a name no
                // component defines is skipped silently, while Unity sends no messages to inactive
                // objects and by default logs an error when nothing receives one.
                MethodInfo m = c.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (m != null) m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { value });
            }
        }

        public static GameObject Find(string name)
        {
            // Matches the whole name only, without the slash-separated path form that Unity's
            // GameObject.Find accepts.
            return Runtime.AllObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
        public static GameObject FindWithTag(string tag)
        {
            return Runtime.AllObjects().FirstOrDefault(g => g.tag == tag && g.activeInHierarchy);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }
        public bool CompareTag(string t) { return gameObject.tag == t; }
        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return gameObject.GetComponent(type); }
        public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return gameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }
        public void SendMessage(string methodName, object value = null) { gameObject.SendMessage(methodName, value); }
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (this is MonoBehaviour mb && gameObject.activeInHierarchy && mb.awoken) Runtime.Call(mb, value ? "OnEnable" : "OnDisable");
            }
        }
        public bool isActiveAndEnabled { get { return _enabled && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal readonly List<KeyValuePair<string, float>> invokes = new List<KeyValuePair<string, float>>();
        internal readonly Dictionary<string, float> repeats = new Dictionary<string, float>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine c = new Coroutine(this, routine);
            coroutines.Add(c);
            c.Step();
            return c;
        }
        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo m = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return StartCoroutine((IEnumerator)m.Invoke(this, null));
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
        public void StopCoroutine(IEnumerator routine) { foreach (Coroutine c in coroutines) if (c.Holds(routine)) c.done = true; }
        public void StopAllCoroutines() { foreach (Coroutine c in coroutines) c.done = true; }

        public void Invoke(string methodName, float time) { invokes.Add(new KeyValuePair<string, float>(methodName, Time.time + time)); }
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Invoke(methodName, time);
            repeats[methodName] = repeatRate;
        }
        public void CancelInvoke() { invokes.Clear(); repeats.Clear(); }
        public void CancelInvoke(string methodName)
        {
            invokes.RemoveAll(i => i.Key == methodName);
            repeats.Remove(methodName);
        }
        public bool IsInvoking(string methodName) { return invokes.Any(i => i.Key == methodName); }

        public static void print(object message) { Debug.Log(message); }
    }
}
