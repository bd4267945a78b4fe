// The scenes of the build, as the host builds them. Each scene holds its root components; every
// field that the inspector would set (public and not hidden, or [SerializeField]) gets its own
// child object named after the field, as a prefab holds it. A field points at an existing object
// only where that is one of the scene's root controllers, or the object being built that holds it.
// Fields that hold prefabs get templates under an inactive "Prefabs" object, which the scripts
// clone; fields that the scripts assign themselves stay empty. No art: sprites stay blank.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Scenes
{
    public const string First = "Loading";

    static readonly Type[] LoadingRoots = { typeof(Main), typeof(PlayServicesController), typeof(APIController), typeof(IAPController) };
    static readonly Type[] MainRoots = { typeof(SceneController), typeof(UIController), typeof(WindowController), typeof(TutorialController),
        typeof(CameraController), typeof(SoundController), typeof(AnalyticsController), typeof(AdController),
        typeof(MultiplayerController), typeof(SocketController) };

    // Fields that the scripts assign themselves, or that the prefab leaves empty.
    static readonly HashSet<string> Empty = new HashSet<string> {
        "MissionsWindowCtrl.selectedItem", "SceneItemRenderHelperCtrl.prefabInstance", "SceneItemRenderHelperCtrl.spriteInstance",
        "SceneItemPrefabCtrl._parent", "SceneItemSpriteCtrl._parent", "VisiblityDetectorCtrl.parent",
        "SceneItemSpriteCtrl.container", "SceneItemSpriteCtrl.renderPlane", "SceneItemSpriteCtrl.meshFilter", "SceneItemSpriteCtrl.material",
        "SpriteSheetAnimationComponentCtrl.container", "SpriteSheetAnimationComponentCtrl.renderPlane",
        "SpriteSheetAnimationComponentCtrl.meshFilter", "SpriteSheetAnimationComponentCtrl.material",
        "StageItemBaseCtrl.truck", "SceneController.artilleryControllingOfficer", "GameOverlayWindowCtrl.buttonMask",
        "DialogueComponentCtrl.target", "LocalGameWindowCtrl.ServerDiscovery", "UISpriteAnimationCtrl.image",
        "WaypointsHelperCtrl.StartPoint", "WaypointsHelperCtrl.EndPoint", "WaypointsHelperCtrl.Points", "WaypointsHelperCtrl.Trenches",
        "TutorialMessageWindowCtrl.WindowAnimator",
    };

    // Fields that hold prefabs, besides windows. A GameObject prefab gets the component named after it, where there is one.
    static readonly HashSet<string> PrefabFields = new HashSet<string> {
        "CampaignItem", "CampaignSetItem", "BossItem", "DeckContentItem", "ShopItem", "ShopSetItem", "ColorPicker", "UnitItemButton",
        "ResourceItem", "GiftItem", "BoosterPackItem", "RewardItem", "ToolTipComponent", "PopupComponent", "TutorialArrow",
        "DailyRewardItem", "itemToPool", "SceneItemBase", "StageItemBase", "sceneObjects",
        "ItemButton", "TrenchActionButton", "MoneyBonusItemTapPoint", "DialogueComponent", "MessageLogItem", "UnlockedUnitItem",
        "CollectItem", "CrateCollectItem", "TrenchItemPrefab", "JeepItemPrefab",
    };

    // Components that the scripts get from a field's object, beside the field's own type.
    static readonly Dictionary<string, Type> With = new Dictionary<string, Type> {
        { "TabItemButtonCtrl.BG", typeof(Image) }, { "CrateOpenWindowCtrl.CrateButton", typeof(Image) },
        { "GameOverlayWindowCtrl.ItemButton", typeof(Button) }, { "GameOverlayWindowCtrl.TrenchActionButton", typeof(Button) },
        { "GasPrefabCtrl.ParticleLeft", typeof(ParticleSystem) }, { "GasPrefabCtrl.ParticleRight", typeof(ParticleSystem) },
        { "WindowController.CashResourcePanel", typeof(ResourcePanelCtrl) },
        { "WindowController.CoinResourcePanel", typeof(ResourcePanelCtrl) }, { "WindowController.FuelResourcePanel", typeof(ResourcePanelCtrl) },
    };

    // The resource that a resource panel shows, as the scene sets it by the panel's name.
    static readonly Dictionary<string, int> PanelResources = new Dictionary<string, int> {
        { "Coin", (int)Data.ResourceItemIDs.COIN }, { "Fuel", (int)Data.ResourceItemIDs.FUEL }, { "Cash", (int)Data.ResourceItemIDs.CASH },
        { "Courage", (int)Data.ResourceItemIDs.COURAGE_POINTS }, { "RagePoints", (int)Data.ResourceItemIDs.RAGE_POINTS },
    };

    // Arrays that the scripts index by a fixed count.
    static readonly Dictionary<string, int> Counts = new Dictionary<string, int> {
        { "BGSprites", 2 }, { "PositionBGColors", 3 }, { "ComponentColorVariations", 2 }, { "smokePoints", 1 },
        { "sceneObjects", 1 }, { "bgThumbnails", 1 }, { "tabs", 3 }, { "BoosterPackItemButtons", 3 },
    };

    // The prefab class of a scene item's armature prefab, by the prefab's name in the game data.
    static readonly Dictionary<string, Type> ItemPrefabs = new Dictionary<string, Type> {
        { "MONEY_BONUS", typeof(MoneyBonusItemPrefabCtrl) }, { "STATIONARY_2", typeof(SackMGGuyPrefabCtrl) },
        { "GAS", typeof(GasPrefabCtrl) }, { "AIRCRAFT", typeof(AircraftPrefabCtrl) }, { "STATIONARY_1", typeof(ArtilleryPrefabCtrl) },
    };

    public static void Register()
    {
        SceneManager.AddScene(First, () => Build(LoadingRoots));
        SceneManager.AddScene("MainScene", () =>
        {
            Debug.Log("MainScene loaded");
            Build(MainRoots, FillMainScene);
        });
    }

    static readonly Dictionary<Type, Component> built = new Dictionary<Type, Component>();
    static Type[] roots;
    static List<Component> building;
    static GameObject prefabs;
    static Dictionary<string, Object> prefabCache;

    static void Build(Type[] sceneRoots, Action fill = null)
    {
        roots = sceneRoots;
        building = new List<Component>();
        prefabCache = new Dictionary<string, Object>();
        prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        foreach (Type type in roots) Root(type);
        fill?.Invoke();
        foreach (Type type in roots) built[type].gameObject.SetActive(true);
    }

    static Component Root(Type type)
    {
        if (built.TryGetValue(type, out Component c) && c) return c;
        GameObject go = new GameObject(type.Name);
        go.SetActive(false);
        if (type == typeof(UIController) || type == typeof(WindowController)) go.AddComponent<RectTransform>();
        return Add(go, type);
    }

    static Component Add(GameObject go, Type type)
    {
        Component c = go.AddComponent(type);
        if (roots.Contains(type)) built[type] = c;
        building.Add(c);
        Fill(c, go.transform);
        building.RemoveAt(building.Count - 1);
        if (c is ScrollRect scroll && scroll.content == null) scroll.content = (RectTransform)Child("content", go.transform, typeof(HorizontalLayoutGroup)).transform;
        if (c is ResourcePanelCtrl panel) panel.resourceItemId = PanelResources.First(r => go.name.StartsWith(r.Key)).Value;
        // The booster buttons hold the packs 106, 107 and 108 in their order.
        if (c is BoosterPackItemButtonCtrl booster) booster.id = (int)Data.BoosterPackItemIDs.PRODUCTION_2X + int.Parse(go.name.Substring(go.name.Length - 1));
        if (c is MissionsWindowCtrl) Add(Child("MissionTypeTabs", go.transform), typeof(MissionTypeTabComponentCtrl));
        return c;
    }

    static GameObject Child(string name, Transform parent, params Type[] types) { return Child(name, parent, parent is RectTransform, types); }
    static GameObject Child(string name, Transform parent, bool rect, params Type[] types)
    {
        GameObject go = new GameObject(name);
        if (rect) go.AddComponent<RectTransform>();
        go.transform.SetParent(parent, false);
        foreach (Type t in types) go.AddComponent(t);
        return go;
    }

    static object Fill(object target, Transform parent)
    {
        for (Type t = target.GetType(); t != null && t.Namespace == null; t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                // A hidden public field is still serialized: its list or string is there, empty.
                bool hidden = f.IsPublic && f.IsDefined(typeof(HideInInspector));
                if (hidden && (f.FieldType == typeof(string) || typeof(IList).IsAssignableFrom(f.FieldType)) && f.GetValue(target) == null)
                    f.SetValue(target, f.FieldType.IsArray ? Array.CreateInstance(f.FieldType.GetElementType(), 0) : Value(f.FieldType, f.Name, target, parent));
                bool serialized = f.IsPublic ? !hidden : f.IsDefined(typeof(SerializeField));
                if (serialized && f.GetValue(target) == null && !Empty.Contains(target.GetType().Name + "." + f.Name) && !Empty.Contains(t.Name + "." + f.Name))
                {
                    object value = Value(f.FieldType, f.Name, target, parent);
                    f.SetValue(target, value);
                    GameObject go = value as GameObject ?? (value as Component)?.gameObject;
                    if (go != null && With.TryGetValue(t.Name + "." + f.Name, out Type with) && go.GetComponent(with) == null) Add(go, with);
                }
            }
        return target;
    }

    static object Value(Type type, string name, object owner, Transform parent)
    {
        if (type == typeof(string)) return "";
        if (type.IsArray)
        {
            Array array = Array.CreateInstance(type.GetElementType(), Counts.TryGetValue(name, out int n) ? n : 0);
            for (int i = 0; i < array.Length; i++) array.SetValue(Value(type.GetElementType(), name + i, owner, parent), i);
            return array;
        }
        if (typeof(IList).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null) return Activator.CreateInstance(type);
        if (type.IsDefined(typeof(SerializableAttribute)) && type.Namespace == null && type.GetConstructor(Type.EmptyTypes) != null && !typeof(Object).IsAssignableFrom(type))
            return Fill(Activator.CreateInstance(type), parent);
        if (type == typeof(GameObject) && PrefabFields.Contains(Stem(name))) return Prefab(type, name, parent is RectTransform);
        if (type == typeof(GameObject)) return Child(name, parent);
        if (type == typeof(Transform) || type == typeof(RectTransform)) return Child(name, parent).transform;
        if (type == typeof(Animator)) return Animator((Component)owner);
        if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract) return null;
        if (type.Namespace == null)
        {
            foreach (Type root in roots) if (type.IsAssignableFrom(root)) return Root(root);
            foreach (Type root in LoadingRoots.Concat(MainRoots))
                if (type.IsAssignableFrom(root)) return built.TryGetValue(root, out Component other) && other ? other : null;
            for (int i = building.Count - 1; i >= 0; i--) if (type.IsInstanceOfType(building[i])) return building[i];
            if (PrefabFields.Contains(name) || typeof(ClosableWindowCtrl).IsAssignableFrom(type)) return Prefab(type, name, parent is RectTransform);
        }
        return Add(Child(name, parent), type);
    }

    // A field's name without the index that an array entry's name ends in.
    static string Stem(string name) { return name.TrimEnd("0123456789".ToCharArray()); }

    // A prefab template: active itself, under the inactive "Prefabs" object, built apart from the
    // scene so its references stay inside it.
    static Object Prefab(Type type, string name, bool rect)
    {
        string key = type.Name + ":" + name;
        if (prefabCache.TryGetValue(key, out Object cached)) return cached;
        List<Component> outer = building;
        building = new List<Component>();
        GameObject go = Child(name, prefabs.transform, rect);
        Type component = type == typeof(GameObject) ? typeof(SceneController).Assembly.GetType(Stem(name) + "Ctrl") : type;
        prefabCache[key] = type == typeof(GameObject) ? go : null;
        Component c = component == null ? null : Add(go, component);
        if (type != typeof(GameObject)) prefabCache[key] = c;
        building = outer;
        return prefabCache[key];
    }

    // Animators sit on their owner's object, and a window's hide clip ends in its close event.
    static Animator Animator(Component owner)
    {
        Animator animator = owner.GetComponent<Animator>() ?? owner.gameObject.AddComponent<Animator>();
        if (owner is ClosableWindowCtrl) animator.clipEndEvents["hide"] = owner is TutorialMessageWindowCtrl ? "OnAnimationEndEvent" : "CloseEvent";
        // An opened crate's reward item is collected as its open clip ends.
        if (owner is CrateCollectItemCtrl) animator.clipEndEvents["open"] = "Collect";
        return animator;
    }

    // What MainScene holds by name: the campaign stages, the backgrounds and the pools that the
    // game data names.
    static void FillMainScene()
    {
        SceneController scene = (SceneController)built[typeof(SceneController)];
        JToken data = JToken.Parse(File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "appconfig.txt")));
        string[] Names(string key) => data.SelectTokens("$.." + key).Select(t => (string)t).Where(s => !string.IsNullOrEmpty(s)).Distinct().ToArray();

        scene.stagePrefabs = new[] { Stage("Campaign1", 2), Stage("Campaign3", 3) };
        // The sides of a LAN match mirror each other's x: the generic stage's left clamp centres
        // mission 101's row of waypoints (56.7 long, 0.2 from the clamp) on x 0.
        scene.StageItemBase.CameraClampLeft.localPosition = new Vector3(-28.55f, 0, 0);
        scene.stageItemBGPrefabs = Names("bgpn").Select(n => ((Component)Prefab(typeof(StageItemBgPrefabCtrl), n, false)).gameObject).ToArray();
        // The unit lookups and counts read only the first amountToPool units of a pool, so each pool
        // holds every unit alive at once; a LAN match has had more than 20 on one side.
        scene.userUnitsPooler.amountToPool = scene.enemyUnitsPooler.amountToPool = 50;
        scene.sceneItemPrefabsPoolers = Pools<SceneItemPrefabCtrl>(Names("apn"));
        scene.sceneItemSpritesPoolers = Pools<SceneItemSpriteCtrl>(Names("psn"));
        scene.sceneItemUIPooler = Pools<HealthBarPrefabCtrl>(new[] { "HealthBarPrefab" }).Concat(Pools<RaisingTextPrefabCtrl>(new[] { "RaisingTextPrefab" })).ToArray();
        scene.particlesPooler = Pools<ParticleItemCtrl>(new[] { "DeadStateParticleSystem", "BloodSplatterFX", "BloodSplashFX", "Trail01" }
            .Concat(Names("af").SelectMany(s => s.Split(','))).Distinct());
        scene.projectilesPooler = Pools<ProjectileCtrl>(data.SelectTokens("$..PROJECTILES.items[*].data.C.pn").Select(t => (string)t));
    }

    // Pool templates are saved inactive, so their copies wait in the pool until handed out.
    static GameObjectPooler[] Pools<T>(IEnumerable<string> names) where T : Component
    {
        return names.Select(n =>
        {
            GameObject template = ((Component)Prefab(ItemPrefabs.TryGetValue(n, out Type own) ? own : typeof(T), n, false)).gameObject;
            if (typeof(T) == typeof(ParticleItemCtrl)) template.AddComponent<ParticleSystem>();
            // The sprite sheets are art: a blank one-frame set for each animation that SetState plays.
            if (template.GetComponent<SceneItemSpriteCtrl>() is SceneItemSpriteCtrl sprite)
                sprite.spriteGroup = new SpriteGroup(n) { spriteSets = new[] { "Idle", "Run", "Attack", "Entry", "FallBack", "FallFront" }
                    .Select(a => new SpriteSet(a, new[] { new Texture2D(1, 1) }, 1, 12, new float[7])).ToArray() };
            template.SetActive(false);
            // The money bonus is not pooled: destroyed on its return, it takes its tap point with it.
            return new GameObjectPooler { itemToPool = template, amountToPool = own == typeof(MoneyBonusItemPrefabCtrl) ? 0 : 5 };
        }).ToArray();
    }

    // A campaign stage prefab holds its waypoints: start, then per trench two steps and the trench.
    static GameObject Stage(string name, int trenches)
    {
        StageItemBaseCtrl stage = (StageItemBaseCtrl)Prefab(typeof(StageItemBaseCtrl), name, false);
        WaypointsHelperCtrl helper = stage.WaypointsHelper;
        helper.Points = Enumerable.Range(0, 3 * trenches + 2).Select(i =>
        {
            Transform point = Child("Point" + i, helper.transform).transform;
            point.localPosition = new Vector3(0.2f + 4 * i / 3f, (i + 1) % 3 == 0 ? -0.3f : 0, 0);
            return point;
        }).ToArray();
        helper.Trenches = helper.Points.Where((p, i) => (i + 1) % 3 == 0).ToArray();
        helper.StartPoint = helper.Points[0];
        helper.EndPoint = helper.Points[helper.Points.Length - 1];
        // A boss waits on the enemy side, at the end point.
        stage.BossPosition.position = helper.EndPoint.position;
        return stage.gameObject;
    }
}
