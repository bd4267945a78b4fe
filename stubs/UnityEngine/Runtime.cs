// Stand-in for the Unity engine's player loop: keeps the live objects and, on each Frame(),
// advances Time, runs Start/Update/LateUpdate, Invoke timers, coroutines, end-of-frame
// coroutines and queued Destroy calls, in the engine's order. The host program calls Frame().
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Runtime
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        // Library stand-ins hand over what their threads received here, on the main thread.
        internal static event Action Pump;

        // Runs an action once, at the start of the next frame.
        internal static void NextFrame(Action action)
        {
            Action once = null;
            once = () => { Pump -= once; action(); };
            Pump += once;
        }

        internal static void Register(GameObject go) { objects.Add(go); }
        internal static IEnumerable<GameObject> AllObjects() { return objects.Where(g => !g.destroyed).ToArray(); }

        internal static void Call(MonoBehaviour mb, string method, params object[] args)
        {
            Type[] types = args.Length == 0 ? Type.EmptyTypes : Array.ConvertAll(args, a => a.GetType());
            for (Type t = mb.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(method, All | BindingFlags.DeclaredOnly, null, types, null);
                if (m == null) continue;
                object r;
                try { r = m.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, args, null); } catch (Exception ex) { Debug.LogException(ex); return; }
                // Any called message that returns IEnumerator is started as a coroutine here,
                // Awake and Update included, while Unity lets Start be a coroutine but not Awake
                // or Update.
                if (r is IEnumerator e) mb.StartCoroutine(e);
                return;
            }
        }

        internal static void Wake(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake");
            }
            if (mb.enabled && mb.gameObject.activeInHierarchy && !mb.destroyed) Call(mb, "OnEnable");
        }

        static IEnumerable<GameObject> Tree(GameObject go)
        {
            yield return go;
            foreach (Transform child in go.transform.children.ToArray())
                foreach (GameObject g in Tree(child.gameObject)) yield return g;
        }

        internal static void Activate(GameObject go)
        {
            foreach (GameObject g in Tree(go).ToArray())
                if (g.activeInHierarchy)
                    foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToArray()) Wake(mb);
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (GameObject g in Tree(go).ToArray())
                if (g.activeInHierarchy)
                    foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>().ToArray())
                    {
                        mb.StopAllCoroutines();
                        if (mb.enabled && mb.awoken) Call(mb, "OnDisable");
                    }
        }

        internal static void QueueDestroy(Object obj, float time) { destroyQueue.Add(new KeyValuePair<Object, float>(obj, time)); }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) Deactivate(go);
                foreach (GameObject g in Tree(go).ToArray())
                {
                    foreach (MonoBehaviour mb in g.components.OfType<MonoBehaviour>())
                        if (mb.awoken) Call(mb, "OnDestroy");
                    g.destroyed = true;
                    foreach (Component c in g.components) c.destroyed = true;
                    objects.Remove(g);
                }
                go.transform.SetParent(null);
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb && mb.awoken)
                {
                    mb.StopAllCoroutines();
                    if (mb.enabled && mb.gameObject.activeInHierarchy) Call(mb, "OnDisable");
                    Call(mb, "OnDestroy");
                }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        internal static void DestroyScene(SceneManagement.Scene scene)
        {
            foreach (GameObject g in objects.Where(o => o.transform.parent == null && o.scene.Equals(scene)).ToArray()) DestroyNow(g);
        }

        static IEnumerable<MonoBehaviour> LiveBehaviours()
        {
            return objects.Where(g => !g.destroyed && g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToArray();
        }

        // The app loses the screen to another app, or gets it back: each live behaviour hears
        // OnApplicationPause and OnApplicationFocus.
        public static void Focus(bool focus)
        {
            foreach (MonoBehaviour mb in LiveBehaviours())
            {
                Call(mb, "OnApplicationPause", !focus);
                Call(mb, "OnApplicationFocus", focus);
            }
        }

        // The player's exit: every object is destroyed and nothing more runs (tests start again after it).
        public static void Quit()
        {
            // No OnApplicationQuit message is sent before the objects go, unlike Unity, which
            // sends it to every behaviour when the player exits.
            foreach (GameObject g in objects.Where(o => o.transform.parent == null).ToArray()) DestroyNow(g);
            destroyQueue.Clear();
        }

        // One frame of the engine.
        public static void Frame()
        {
            Time.Advance();
            Pump?.Invoke();
            foreach (MonoBehaviour mb in LiveBehaviours())
                if (!mb.started && mb.awoken && mb.enabled && !mb.destroyed) { mb.started = true; Call(mb, "Start"); }
            foreach (MonoBehaviour mb in LiveBehaviours())
                if (mb.started && mb.enabled && !mb.destroyed) Call(mb, "Update");
            foreach (MonoBehaviour mb in LiveBehaviours())
            {
                foreach (KeyValuePair<string, float> i in mb.invokes.Where(i => i.Value <= Time.time).ToArray())
                {
                    if (mb.destroyed || !mb.gameObject.activeInHierarchy) break;
                    mb.invokes.Remove(i);
                    float rate;
                    if (mb.repeats.TryGetValue(i.Key, out rate)) mb.invokes.Add(new KeyValuePair<string, float>(i.Key, Time.time + rate));
                    try { mb.GetType().GetMethod(i.Key, All).Invoke(mb, BindingFlags.DoNotWrapExceptions, null, null, null); } catch (Exception ex) { Debug.LogException(ex); }
                }
            }
            StepCoroutines(false);
            foreach (MonoBehaviour mb in LiveBehaviours())
                if (mb.started && mb.enabled && !mb.destroyed) Call(mb, "LateUpdate");
            SceneManagement.SceneManager.Step();
            StepCoroutines(true);
            foreach (KeyValuePair<Object, float> d in destroyQueue.Where(d => d.Value <= Time.time).ToArray())
            {
                destroyQueue.Remove(d);
                DestroyNow(d.Key);
            }
        }

        static void StepCoroutines(bool endOfFrame)
        {
            foreach (MonoBehaviour mb in LiveBehaviours())
            {
                foreach (Coroutine c in mb.coroutines.ToArray())
                    if (!c.done && c.endOfFrame == endOfFrame && !mb.destroyed) c.Step();
                mb.coroutines.RemoveAll(c => c.done);
            }
        }

        // Instantiate: a clone of the object tree; the fields of each component are copied
        // and references into the original tree are pointed at the clone.
        internal static Object Clone(Object original, Transform parent)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject copy = CloneTree(source, map);
            copy.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map.ToArray())
                if (pair.Key is Component from) CopyFields(from, (Component)pair.Value, map);
            if (parent != null) copy.transform.SetParent(parent, false);
            if (copy.activeInHierarchy) Activate(copy);
            return original is GameObject ? copy : map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject copy = new GameObject(source.name, source.transform is RectTransform);
            copy.SetActiveQuiet(source.activeSelf);
            copy.tag = source.tag;
            copy.layer = source.layer;
            map[source] = copy;
            copy.transform.CopyFrom(source.transform);
            map[source.transform] = copy.transform;
            foreach (Component c in source.components.Skip(1))
            {
                Component cc = (Component)Activator.CreateInstance(c.GetType());
                cc.gameObject = copy;
                copy.components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in source.transform.children)
                CloneTree(child.gameObject, map).transform.SetParentQuiet(copy.transform);
            return copy;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            bool library = from.GetType().Namespace != null;
            for (Type t = from.GetType(); t != null && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(All | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsLiteral) continue;
                    bool serialized = f.IsPublic || f.IsDefined(typeof(SerializeField), false);
                    if (!library && (!serialized || f.IsDefined(typeof(NonSerializedAttribute), false))) continue;
                    if (t == typeof(MonoBehaviour) || t == typeof(Behaviour) && f.Name != "_enabled") continue;
                    f.SetValue(to, Remap(f.GetValue(from), map));
                }
            }
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            Object o = value as Object;
            if (o != null) return map.TryGetValue(o, out Object mapped) ? mapped : o;
            if (value is IList list && value.GetType().IsGenericType && value is not string)
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(Remap(item, map));
                return copy;
            }
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(Remap(array.GetValue(i), map), i);
                return copy;
            }
            // Other class instances, dictionaries included, are shared between original and clone
            // here; Unity's Instantiate gives the clone its own copy of each serializable class
            // field and does not carry dictionary fields over.
            return value;
        }
    }
}
