// The scenes of the build, as the host builds them: each holds its root components, and every
// field that the inspector would set (public and not hidden, or [SerializeField]) points at the
// scene's one object of that type, made on first use as a child of the object that needs it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Scenes
{
    public const string First = "Loading";

    public static void Register()
    {
        SceneManager.AddScene(First, () => Build(typeof(Main), typeof(PlayServicesController), typeof(APIController), typeof(IAPController)));
        SceneManager.AddScene("MainScene", () =>
        {
            Debug.Log("MainScene loaded");
            Build(typeof(SceneController), typeof(UIController), typeof(WindowController), typeof(TutorialController),
                typeof(CameraController), typeof(SoundController), typeof(AnalyticsController), typeof(AdController),
                typeof(MultiplayerController), typeof(SocketController));
            // The campaign stages are prefabs with no art here: blank stages by the names asked for.
            SceneController.instance.stagePrefabs = new[] { Prefab("Campaign1"), Prefab("Campaign3") };
        });
    }

    static Dictionary<Type, Component> built;

    static void Build(params Type[] roots)
    {
        built = new Dictionary<Type, Component>();
        List<GameObject> made = new List<GameObject>();
        foreach (Type type in roots) if (!built.ContainsKey(type)) made.Add(Make(type, null).gameObject);
        foreach (GameObject go in made) go.SetActive(true);
    }

    static Component Make(Type type, Transform parent)
    {
        GameObject go = new GameObject(type.Name);
        go.SetActive(false);
        if (parent != null) go.transform.SetParent(parent, false);
        Component c = go.AddComponent(type);
        built[type] = c;
        Fill(c, go.transform);
        if (parent != null) go.SetActive(true);
        return c;
    }

    static GameObject Prefab(string name)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        Fill(go.AddComponent<StageItemBaseCtrl>(), go.transform);
        return go;
    }

    static object Fill(object target, Transform parent)
    {
        for (Type t = target.GetType(); t != null && t.Namespace == null; t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                bool serialized = f.IsPublic ? !f.IsDefined(typeof(HideInInspector)) : f.IsDefined(typeof(SerializeField));
                if (serialized && f.GetValue(target) == null) f.SetValue(target, Value(f.FieldType, parent));
            }
        return target;
    }

    static object Value(Type type, Transform parent)
    {
        if (type == typeof(string)) return "";
        if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
        if (typeof(IList).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null) return Activator.CreateInstance(type);
        if (type == typeof(GameObject)) { GameObject go = new GameObject(); go.transform.SetParent(parent, false); return go; }
        if (type.IsDefined(typeof(SerializableAttribute)) && type.Namespace == null && type.GetConstructor(Type.EmptyTypes) != null && !typeof(Component).IsAssignableFrom(type)) return Fill(Activator.CreateInstance(type), parent);
        if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract) return null;
        foreach (KeyValuePair<Type, Component> pair in built) if (type.IsAssignableFrom(pair.Key)) return pair.Value;
        return Make(type, parent);
    }
}
