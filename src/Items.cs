/*
 * Builds an in-memory game catalogue from one JSON config, read either from the bundled
 * streaming-assets file or from a server endpoint. Loading first flattens a tree of named groups
 * into one list of generic items, each tagged with its immediate group, and records every group's
 * direct child group names. Typed passes then walk a named subtree such as MISSIONS and wrap each
 * item's data in a typed record held in its own list. PopulateAllItems must run before every typed
 * pass and InitGameConfigs, since they read only that flat list and the group map. Most lookups
 * are linear scans returning the first match or null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using static Data;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Not derived from MonoBehaviour, so coroutine work is started on Main.instance instead.
/// </summary>
public class Items
{
    /// <summary>
    /// Set by the constructor, so the most recently constructed Items wins; several methods here
    /// reach the catalogue through it rather than through this.
    /// </summary>
    public static Items instance;

    /// <summary>
    /// InitGameConfigs does not assign this, so it keeps its initial 8 after loading.
    /// </summary>
    public int troopsSlots = 8;
    /// <summary>
    /// This and the next two fields are set by InitGameConfigs from GAME_CONFIGS entries and stay
    /// at their previous value (0 at first) when an entry is missing.
    /// </summary>
    public int missionCost;
    public int moneyBonusThresholdLimit;
    public int missionsCount;
    /// <summary>
    /// Maps a numeric id parsed from a JSON key to its limit; rebuilt from empty on every
    /// InitGameConfigs call.
    /// </summary>
    public Dictionary<int, int> maxCounts;

    /// <summary>
    /// Root of the loaded config; its "groups" array must hold, as its first element, an object
    /// keyed by group name that includes "ROOT".
    /// </summary>
    private JSONObject _config;
    /// <summary>
    /// Group name to the names of its direct subgroups, in config order. Typed passes index this
    /// directly, so walking a group name that never got an entry throws KeyNotFoundException.
    /// </summary>
    private Dictionary<string, List<string>> _groupsDictionary;
    /// <summary>
    /// Every item of every group in depth-first order; each entry knows only its immediate group,
    /// not its ancestors.
    /// </summary>
    private List<ItemData> _items;
    private List<SceneItemData> _sceneItems;
    private List<PlayerLevelItemData> _playerLevelItems;
    private List<UnitLevelItemData> _unitLevelItems;
    /// <summary>
    /// Uses the same record type as unit levels but is filled from the BOSS_LEVEL subtree and
    /// looked up separately.
    /// </summary>
    private List<UnitLevelItemData> _bossLevelItems;
    private List<MissionItemData> _missionItems;
    private List<BoosterPackItemData> _boosterPackItems;
    private List<ResourceItemData> _resourceItems;
    private List<TutorialItemData> _tutorialItems;
    private List<MarketItemData> _marketItems;
    private List<DailyRewardItemData> _dailyRewardItems;
    private List<DialoguesData> _dialoguesItems;
    private List<BossItemData> _bossItems;
    private List<ShopItemData> _shopItems;
    private List<CrateItemData> _crateItems;
    private List<ProjectileItemData> _projectileItems;


    public Items()
    {
        instance = this;
    }

    /// <summary>
    /// Replaces every list and the group map with empty ones, so a second load starts fresh instead
    /// of appending duplicate entries.
    /// </summary>
    public void Init()
    {
        _groupsDictionary = new Dictionary<string, List<string>>();
        _items = new List<ItemData>();
        _sceneItems = new List<SceneItemData>();
        _playerLevelItems = new List<PlayerLevelItemData>();
        _unitLevelItems = new List<UnitLevelItemData>();
        _bossLevelItems = new List<UnitLevelItemData>();
        _missionItems = new List<MissionItemData>();
        _boosterPackItems = new List<BoosterPackItemData>();
        _resourceItems = new List<ResourceItemData>();
        _tutorialItems = new List<TutorialItemData>();
        _marketItems = new List<MarketItemData>();
        _dailyRewardItems = new List<DailyRewardItemData>();
        _dialoguesItems = new List<DialoguesData>();
        _bossItems = new List<BossItemData>();
        _shopItems = new List<ShopItemData>();
        _crateItems = new List<CrateItemData>();
        _projectileItems = new List<ProjectileItemData>();
    }

    /// <summary>
    /// Resets state, then loads either from the server or from the bundled file; the callback runs
    /// only after all populate passes have finished.
    /// </summary>
    public void LoadConfigs(Action callback)
    {
        Init();

        if (__Config.inHouseServerEnabled)
        {
            LoadConfigsFromServer(callback);
            return;
        }

        // The coroutine needs a MonoBehaviour host to run, which Main.instance provides.
        Main.instance.StartCoroutine(_LoadConfigs(callback));
    }

    /// <summary>
    /// In the macOS editor the file is read synchronously; other platforms fetch it through WWW,
    /// because streaming assets can sit inside a packaged archive that File APIs cannot open.
    /// </summary>
    private IEnumerator _LoadConfigs(Action callback)
    {
        string appConfigPath = Path.Combine(Application.streamingAssetsPath, "appconfig.txt");

        if (Application.platform == RuntimePlatform.OSXEditor)
        {
            if (File.Exists(appConfigPath))
            {
                string configContent = File.ReadAllText(appConfigPath);
                _config = new JSONObject(configContent);
            }
        }
        else
        {
            WWW data = new WWW(Path.Combine(Application.streamingAssetsPath, "appconfig.txt"));
            // Suspends the coroutine until the request completes, so data.text and data.error are
            // final below.
            yield return data;

            // On a failed request _config stays null, which skips every populate pass below.
            if (string.IsNullOrEmpty(data.error))
            {
                _config = new JSONObject(data.text);
            }

            data.Dispose();
        }

        // With no config (file absent in the editor or a request error) nothing is filled and the
        // callback is never invoked, so the caller gets no completion signal.
        if (_config != null)
        {
            // Must come first: every later pass reads _items and _groupsDictionary, which only
            // this call fills.
            PopulateAllItems();
            PopulateAllResourceItems();
            PopulateAllBoosterPackItems();
            PopulateAllSceneItems();
            PopulateAllLevelItems();
            PopulateAllMissionItems();
            PopulateAllTutorialItems();
            PopulateAllMarketItems();
            PopulateAllDailyRewards();
            PopulateAllDialogues();
            PopulateAllBossItems();
            // Reads GAME_CONFIGS entries from _items, so it needs PopulateAllItems to have run but
            // none of the typed passes.
            InitGameConfigs();
            PopulateAllProjectileItems();
            PopulateAllShopItems();
            PopulateAllCrateItems();

            // Called without a null check on this path, so callers must pass a callback here.
            callback();
        }
    }

    /// <summary>
    /// Calls Init itself, so it can also be used directly; this path runs fewer passes than the
    /// file path, and dialogue, projectile, shop and crate lists stay empty after it.
    /// </summary>
    public void LoadConfigsFromServer(Action callback)
    {
        Init();

        APIController.instance.Get("/appconfig", null, delegate(IOResponse response)
        {
            // The response payload is used as the whole config and must have the same "groups"
            // layout as the bundled file.
            _config = response.data;
            PopulateAllItems();
            PopulateAllResourceItems();
            PopulateAllBoosterPackItems();
            PopulateAllSceneItems();
            PopulateAllLevelItems();
            PopulateAllMissionItems();
            PopulateAllTutorialItems();
            PopulateAllMarketItems();
            PopulateAllDailyRewards();
            PopulateAllBossItems();
            InitGameConfigs();

            // Unlike the file path, a null callback is tolerated here.
            if (callback != null)
            {
                callback();
            }
        });
    }

    /// <summary>
    /// The first element of "groups" is the object holding "ROOT" and, nested through subgroups,
    /// every other group.
    /// </summary>
    public void PopulateAllItems()
    {
        JSONObject group = _config["groups"].list[0];
        _TraverseRecursivelyThroughGroupForPopulateItems(group, "ROOT");
    }

    /// <summary>
    /// Takes the object that contains the parentGroup key: the top groups object for ROOT, or a
    /// one-key wrapper such as {"MISSIONS": {...}} for each subgroup. Adds the group's items to
    /// _items, records its subgroup names, then recurses depth-first.
    /// </summary>
    private void _TraverseRecursivelyThroughGroupForPopulateItems(JSONObject groups, string parentGroup)
    {
        // A missing key returns before the group is registered, so a typed pass later walking that
        // name throws at its dictionary lookup.
        if (!groups.keys.Contains(parentGroup))
        {
            return;
        }

        List<string> subGroupsList;

        // A group name met twice reuses its list, so subgroups from both places are merged under
        // one name.
        if (_groupsDictionary.ContainsKey(parentGroup))
        {
            subGroupsList = _groupsDictionary[parentGroup];
        }
        else
        {
            subGroupsList = new List<string>();
            _groupsDictionary.Add(parentGroup, subGroupsList);
        }

        JSONObject group = groups[parentGroup];
        List<JSONObject> subGroups = group["subgroups"].list;
        List<JSONObject> items = group["items"].list;

        for (var i = 0; i < items.Count; i++)
        {
            JSONObject itemData = items[i];
            ItemData item = new ItemData();

            // The numeric field is cast to int, so any fractional part is dropped.
            item.id = (int)itemData["id"].n;
            item.parentGroup = parentGroup;
            item.SetData(itemData);

            _items.Add(item);
        }

        for (int i = 0; i < subGroups.Count; i++)
        {
            JSONObject subGroup = subGroups[i];
            // Only the wrapper's first key is used as the subgroup name; extra keys in the same
            // wrapper are ignored.
            string subGroupKey = subGroup.keys[0];

            subGroupsList.Add(subGroupKey);

            _TraverseRecursivelyThroughGroupForPopulateItems(subGroup, subGroupKey);
        }
    }

    /// <summary>
    /// Matches only direct members of the group, not items in its subgroups; returns a new list
    /// each call, empty for an unknown name.
    /// </summary>
    public List<ItemData> GetItemsByGroup(string groupName)
    {
        List<ItemData> itemDataList = new List<ItemData>();

        for (var i = 0; i < _items.Count; i++)
        {
            ItemData itemData = _items[i];

            if (itemData.parentGroup == groupName)
            {
                itemDataList.Add(itemData);
            }
        }

        return itemDataList;
    }

    public void PopulateAllSceneItems()
    {
        _TraverseRecursivelyThroughGroupForPopulateSceneItems("SCENE_ITEMS");
    }

    /// <summary>
    /// Collects the group's own items, then recurses through its subgroups from _groupsDictionary,
    /// so a parent's entries precede its children's. Every typed pass below follows this same
    /// pattern over its own subtree and list.
    /// </summary>
    private void _TraverseRecursivelyThroughGroupForPopulateSceneItems(string parentGroup)
    {
        List<ItemData> itemsList = GetItemsByGroup(parentGroup);

        for (int i = 0; i < itemsList.Count; i++)
        {
            ItemData itemData = itemsList[i];

            SceneItemData sceneItemData = new SceneItemData();
            sceneItemData.SetData(itemData.data);

            _sceneItems.Add(sceneItemData);
        }

        List<string> subGroups = _groupsDictionary[parentGroup];

        foreach (string group in subGroups)
        {
            _TraverseRecursivelyThroughGroupForPopulateSceneItems(group);
        }
    }

    /// <summary>
    /// Linear scan; returns the first entry with that id or null.
    /// </summary>
    public SceneItemData GetSceneItemById(int itemId)
    {
        for (int i = 0; i < _sceneItems.Count; i++)
        {
            SceneItemData item = _sceneItems[i];

            if (item.itemId == itemId)
            {
                return item;
            }
        }

        return null;
    }

    /// <summary>
    /// Searches only items sitting directly in the group, returning the first whose name matches or
    /// null.
    /// </summary>
    public ItemData GetItemByName(string groupName, string itemName)
    {
        List<ItemData> itemDataList = GetItemsByGroup(groupName);

        for (var i = 0; i < itemDataList.Count; i++)
        {
            ItemData itemData = itemDataList[i];

            if (itemData.name == itemName)
            {
                return itemData;
            }
        }

        return null;
    }

    /// <summary>
    /// Null when nextLevel resolves to no scene item, which marks the end of the level chain.
    /// </summary>
    public SceneItemData GetNextLevelItem(SceneItemData data)
    {
        return GetSceneItemById(data.nextLevel);
    }

    public SceneItemData GetParentLevelItem(SceneItemData data)
    {
        return GetSceneItemById(data.parentLevel);
    }

    /// <summary>
    /// Follows nextLevel links from itemId, including itemId itself. Example: 10 links to 11, 11 to
    /// 12, and 12 to an id with no scene item, giving [10, 11, 12]; an unknown start id gives an
    /// empty list.
    /// </summary>
    public List<SceneItemData> GetSceneItemLevels(int itemId)
    {
        List<SceneItemData> itemLevels = new List<SceneItemData>();
        _GetSceneItemLevelsParse(itemId, itemLevels);

        return itemLevels;
    }

    /// <summary>
    /// The chain must end at an id with no scene item; a chain that loops back recurses until the
    /// stack overflows.
    /// </summary>
    private void _GetSceneItemLevelsParse(int itemId, List<SceneItemData> itemLevels)
    {
        SceneItemData data = GetSceneItemById(itemId);

        if (data != null)
        {
            itemLevels.Add(data);
            _GetSceneItemLevelsParse(data.nextLevel, itemLevels);
        }
    }

    public void PopulateAllLevelItems()
    {
        _TraverseRecursivelyThroughGroupForPopulatePlayerLevelItems("PLAYER_LEVEL");
        _TraverseRecursivelyThroughGroupForPopulateUnitLevelItems("UNIT_LEVEL");
        _TraverseRecursivelyThroughGroupForPopulateBossLevelItems("BOSS_LEVEL");
    }

    private void _TraverseRecursivelyThroughGroupForPopulatePlayerLevelItems(string parentGroup)
    {
        List<ItemData> itemsList = GetItemsByGroup(parentGroup);

        for (int i = 0; i < itemsList.Count; i++)
        {
            ItemData itemData = itemsList[i];

            PlayerLevelItemData data = new PlayerLevelItemData();
            data.SetData(itemData.data);

            _playerLevelItems.Add(data);
        }

        List<string> subGroups = _groupsDictionary[parentGroup];

        foreach (string group in subGroups)
        {
            _TraverseRecursivelyThroughGroupForPopulatePlayerLevelItems(group);
        }
    }

    /// <summary>
    /// Levels are 1-based and follow config order: level 1 reads index 0, and level 0 or a level
    /// above the count throws ArgumentOutOfRangeException.
    /// </summary>
    public PlayerLevelItemData GetPlayerLevelItem(int level)
    {
        return _playerLevelItems[level - 1];
    }

    /// <summary>
    /// Scans from the highest level down and returns the first whose requiredXP the xp reaches.
    /// Example: requiredXP [0, 100, 250] and xp 120: index 2 fails, index 1 passes, so the result
    /// is rank 2.
    /// </summary>
    public int GetPlayerRankFromXP(int xp)
    {
        for (var i = _playerLevelItems.Count - 1; i >= 0; i--)
        {
            PlayerLevelItemData data = _playerLevelItems[i];

            if (xp >= data.requiredXP)
            {
                //level starts at 1
                return i + 1;
            }
        }

        return _playerLevelItems.Count;
    }

    private void _TraverseRecursivelyThroughGroupForPopulateUnitLevelItems(string parentGroup)
    {
        List<ItemData> itemsList = GetItemsByGroup(parentGroup);

        for (int i = 0; i < itemsList.Count; i++)
        {
            ItemData itemData = itemsList[i];

            UnitLevelItemData data = new UnitLevelItemData();
            data.SetData(itemData.data);

            _unitLevelItems.Add(data);
        }

        List<string> subGroups = _groupsDictionary[parentGroup];

        foreach (string group in subGroups)
        {
            _TraverseRecursivelyThroughGroupForPopulateUnitLevelItems(group);
        }
    }

    /// <summary>
    /// Looks up by the entry's own item id rather than by level position.
    /// </summary>
    public UnitLevelItemData GetUnitLevelItemById(int itemId)
    {
        for (int i = 0; i < _unitLevelItems.Count; i++)
        {
            UnitLevelItemData item = _unitLevelItems[i];

            if (item.itemId == itemId)
            {
                return item;
            }
        }

        return null;
    }

    /// <summary>
    /// Same 1-based indexing as GetPlayerLevelItem; an out-of-range level throws.
    /// </summary>
    public UnitLevelItemData GetUnitLevelItem(int level)
    {
        return _unitLevelItems[level - 1];
    }

    /// <summary>
    /// Returns the live list, so changes made by a caller alter the catalogue.
    /// </summary>
    public List<UnitLevelItemData> GetUnitLevels()
    {
        return _unitLevelItems;
    }

    private void _TraverseRecursivelyThroughGroupForPopulateBossLevelItems(string parentGroup)
    {
        List<ItemData> itemsList = GetItemsByGroup(parentGroup);

        for (int i = 0; i < itemsList.Count; i++)
        {
            ItemData itemData = itemsList[i];

            UnitLevelItemData data = new UnitLevelItemData();
            data.SetData(itemData.data);

            _bossLevelItems.Add(data);
        }

        List<string> subGroups = _groupsDictionary[parentGroup];

        foreach (string group in subGroups)
        {
            _TraverseRecursivelyThroughGroupForPopulateBossLevelItems(group);
        }
    }

    public UnitLevelItemData GetBossLevelItemById(int itemId)
    {
        for (int i = 0; i < _bossLevelItems.Count; i++)
        {
            UnitLevelItemData item = _bossLevelItems[i];

            if (item.itemId == itemId)
            {
                return item;
            }
        }

        return null;
    }

    /// <summary>
    /// Levels are 1-based; any level above the list count yields null, and level 0
    /// throws ArgumentOutOfRangeException.
    /// </summary>
    public UnitLevelItemData GetBossLevelItem(int level)
    {
        if (level > _bossLevelItems.Count)
        {
            return null;
        }

        return _bossLevelItems[level - 1];
    }

    public List<UnitLevelItemData> GetBossLevels()
    {
        return _bossLevelItems;
    }

    public void PopulateAllMissionItems()
    {
        _TraverseRecursivelyThroughGroupForPopulateMissionItems("MISSIONS");
    }

    private void _TraverseRecursivelyThroughGroupForPopulateMissionItems(string parentGroup)
    {
        List<ItemData> itemsList = GetItemsByGroup(parentGroup);

        for (int i = 0; i < itemsList.Count; i++)
        {
            ItemData itemData = itemsList[i];

            MissionItemData data = new MissionItemData();
            // Copied because GetMissionItem finds missions by this name.
            data.name = itemData.name;
            data.SetData(itemData.data);

            _missionItems.Add(data);
        }

        List<string> subGroups = _groupsDictionary[parentGroup];

        foreach (string group in subGroups)
        {
            _TraverseRecursivelyThroughGroupForPopulateMissionItems(group);
        }
    }

    /// <summary>
    /// Builds the campaign key with a two-digit number for missions 1–9. Example: 7 gives
    /// "CAMPAIGN_07" and 12 gives "CAMPAIGN_12". Returns the first mission with that name, or null.
    /// </summary>
    public MissionItemData GetMissionItem(int mission)
    {
        string missionKey = "CAMPAIGN_" + mission;

        if (mission < 10)
        {
            missionKey = "CAMPAIGN_0" + mission;
        }

        foreach (MissionItemData missionItem in _missionItems)
        {
            if (missionItem.name == missionKey)
            {
                return missionItem;
            }
        }

        return null;
    }

    public MissionItemData GetMissionItemFromId(int itemId)
    {
        foreach (MissionItemData mission in _missionItems)
        {
            if (mission.itemId == itemId)
            {
                return mission;
            }
        }

        return null;
    }


    /// <summary>
    /// The boss id must exist: an unknown id gives a null boss item and the next line throws
    /// NullReferenceException.
    /// </summary>
    public MissionItemData GetLinkedMissionItemFromBossId(int bossId)
    {
        BossItemData bossItem = Items.instance.GetBossItem(bossId);
        return Items.instance.GetMissionItemFromId(bossItem.linkedMission);
    }

    public List<MissionItemData> GetMissionItems()
    {
        return _missionItems;
    }

    /// <summary>
    /// For CAMPAIGN, missionId is the campaign number; for BOSSES it is the boss id used to read
    /// the player's level for that boss. Any other type, or a missing entry, returns null.
    /// </summary>
    public Dictionary<int, int> GetRewardsFromMission(int missionId, MissionType missionType)
    {
        if (missionType == MissionType.CAMPAIGN)
        {
            MissionItemData missionData = GetMissionItem(missionId);
            if (missionData != null)
            {
                //if the players win the mission first time, it will provide the full-rewards otherwise partial rewards
                if (missionId > LocalStore.instance.campaignWins)
                {
                    return missionData.rewards;
                }
                return missionData.subRewards;
            }
        }
        else
        if (missionType == MissionType.BOSSES)
        {
            // The player's stored level for this boss chooses which boss-level entry supplies the
            // rewards.
            int curBossLevel = LocalStore.instance.GetBossLevel(missionId);
            Data.UnitLevelItemData data = GetBossLevelItem(curBossLevel);


            if (data != null)
            {
                return data.rewards;
            }
        }

        return null;
    }

    /// <summary>
    /// Same first-win test as the campaign rewards: with campaignWins 4, mission 5 returns gifts
    /// and mission 4 returns null.
    /// </summary>
    public Dictionary<int, int> GetGiftsFromMission(int mission)
    {
        MissionItemData missionData = GetMissionItem(mission);
        //if the players win the mission first time, it will provide the full-rewards(including the bonus gifts)
        if ((missionData != null) && (mission > LocalStore.instance.campaignWins))
        {
            return missionData.gifts;
        }
        return null;
    }

    public void PopulateAllBoosterPackItems()
    {
        _TraverseRecursivelyThroughGroupForPopulateBoosterPackItems("BOOSTER_PACKS");
    }

    private void _TraverseRecursivelyThroughGroupForPopulateBoosterPackItems(string parentGroup)
    {
        List<ItemData> itemsList = GetItemsByGroup(parentGroup);

        for (int i = 0; i < itemsList.Count; i++)
        {
            ItemData itemData = itemsList[i];

            BoosterPackItemData data = new BoosterPackItemData();
            data.SetData(itemData.data);

            _boosterPackItems.Add(data);
        }

        List<string> subGroups = _groupsDictionary[parentGroup];

        foreach (string group in subGroups)
        {
            _TraverseRecursivelyThroughGroupForPopulateBoosterPackItems(group);
        }
    }

    /// <summary>
    /// Returns the first pack with that id, or null.
    /// </summary>
    public BoosterPackItemData GetBoosterPackItem(int itemId)
    {
        foreach (BoosterPackItemData boosterPackItem in _boosterPackItems)
        {
            if (boosterPackItem.itemId == itemId)
            {
                return boosterPackItem;
            }
        }

        return null;
    }

    public List<BoosterPackItemData> GetAllBoosterPackItems()
    {
        return _boosterPackItems;
    }

    public void PopulateAllResourceItems()
    {
        _TraverseRecursivelyThroughGroupForPopulateResourceItems("RESOURCE_ITEMS");
    }

    private void _TraverseRecursivelyThroughGroupForPopulateResourceItems(string parentGroup)
    {
        List<ItemData> itemsList = GetItemsByGroup(parentGroup);

        for (int i = 0; i < itemsList.Count; i++)
        {
            ItemData itemData = itemsList[i];

            ResourceItemData data = new ResourceItemData();
            data.SetData(itemData.data);

            _resourceItems.Add(data);
        }

        List<string> subGroups = _groupsDictionary[parentGroup];

        foreach (string group in subGroups)
        {
            _TraverseRecursivelyThroughGroupForPopulateResourceItems(group);
        }
    }

    /// <summary>
    /// Returns the first resource with that id, or null.
    /// </summary>
    public ResourceItemData GetResourceItem(int itemId)
    {
        foreach (ResourceItemData resourceItem in _resourceItems)
        {
            if (resourceItem.itemId == itemId)
            {
                return resourceItem;
            }
        }

        return null;
    }

    public void PopulateAllTutorialItems()
    {
        _TraverseRecursivelyThroughGroupForPopulateTutorialItems("TUTORIALS");
    }

    private void _TraverseRecursivelyThroughGroupForPopulateTutorialItems(string parentGroup)
    {
        List<ItemData> itemsList = GetItemsByGroup(parentGroup);

        for (int i = 0; i < itemsList.Count; i++)
        {
            ItemData itemData = itemsList[i];

            TutorialItemData data = new TutorialItemData();
            data.SetData(itemData.data);

            _tutorialItems.Add(data);
        }

        List<string> subGroups = _groupsDictionary[parentGroup];

        foreach (string group in subGroups)
        {
            _TraverseRecursivelyThroughGroupForPopulateTutorialItems(group);
        }
    }

    /// <summary>
    /// Matches on the mission a tutorial targets, not on its item id; returns the first such
    /// tutorial or null.
    /// </summary>
    public TutorialItemData GetTutorialItem(int mission)
    {
        foreach (TutorialItemData tutorial in _tutorialItems)
        {
            if (tutorial.targetedMission == mission)
            {
                return tutorial;
            }
        }

        return null;
    }

    public List<TutorialItemData> GetAllTutorialItems()
    {
        return _tutorialItems;
    }

    public void PopulateAllMarketItems()
    {
        _TraverseRecursivelyThroughGroupForPopulateMarketItems("MARKET");
    }

    private void _TraverseRecursivelyThroughGroupForPopulateMarketItems(string parentGroup)
    {
        List<ItemData> itemsList = GetItemsByGroup(parentGroup);

        for (int i = 0; i < itemsList.Count; i++)
        {
            ItemData itemData = itemsList[i];

            MarketItemData data = new MarketItemData();
            data.SetData(itemData.data);

            _marketItems.Add(data);
        }

        List<string> subGroups = _groupsDictionary[parentGroup];

        foreach (string group in subGroups)
        {
            _TraverseRecursivelyThroughGroupForPopulateMarketItems(group);
        }
    }

    public MarketItemData GetMarketItem(int itemId)
    {
        foreach (MarketItemData market in _marketItems)
        {
            if (market.itemId == itemId)
            {
                return market;
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the keys of the NPC_LIST entry's items map, in the map's enumeration order. That
    /// entry must exist, or the lookup result is null and the next access throws.
    /// </summary>
    public int[] GetNPCList()
    {
        MarketItemData unitsData = GetMarketItem((int)MarketIDs.NPC_LIST);

        // Sized from the map's count so each key fills exactly one slot.
        int[] items = new int[unitsData.items.Count];
        int position = 0;

        foreach (KeyValuePair<int, int> unitsDataItem in unitsData.items)
        {
            items[position] = unitsDataItem.Key;
            position++;
        }

        return items;
    }

    /// <summary>
    /// Keeps the ids from the UNIT_LIST entry whose unit unlockRank is at or below the player's
    /// current rank. Every listed id must resolve to a scene item or the check throws
    /// NullReferenceException.
    /// </summary>
    public List<int> GetUnlockedUnits()
    {
        int[] unitIds = GetMarketItem((int)MarketIDs.UNIT_LIST).GetItems();
        var unlockedUnits = new List<int>();

        for (var i = 0; i < unitIds.Length; i++)
        {
            var unitId = unitIds[i];

            if (GetSceneItemById(unitId).unlockRank <= LocalStore.instance.currentRank)
            {
                unlockedUnits.Add(unitId);
            }
        }

        return unlockedUnits;
    }

    /// <summary>
    /// Gates on campaign wins rather than player rank: with campaignWins 3, a truck with unlockRank
    /// 3 is kept and one with unlockRank 4 is not.
    /// </summary>
    public List<int> GetUnlockedTrucks()
    {
        int[] truckIds = GetMarketItem((int)MarketIDs.TRUCK_LIST).GetItems();
        var unlockedTrucks = new List<int>();

        for (var i = 0; i < truckIds.Length; i++)
        {
            var truckId = truckIds[i];
            if (GetSceneItemById(truckId).unlockRank <= LocalStore.instance.campaignWins)
            {
                unlockedTrucks.Add(truckId);
            }
        }

        return unlockedTrucks;
    }

    public void PopulateAllShopItems()
    {
        _TraverseRecursivelyThroughGroupForPopulateShopItems("SHOP");
    }

    private void _TraverseRecursivelyThroughGroupForPopulateShopItems(string parentGroup)
    {
        List<ItemData> itemsList = GetItemsByGroup(parentGroup);

        for (int i = 0; i < itemsList.Count; i++)
        {
            ItemData itemData = itemsList[i];

            ShopItemData data = new ShopItemData();
            data.SetData(itemData.data);

            _shopItems.Add(data);
        }

        List<string> subGroups = _groupsDictionary[parentGroup];

        foreach (string group in subGroups)
        {
            _TraverseRecursivelyThroughGroupForPopulateShopItems(group);
        }
    }

    /// <summary>
    /// Returns the first shop entry with that id, or null; the list is only filled by the file load
    /// path.
    /// </summary>
    public ShopItemData GetShopItem(int itemId)
    {
        foreach (ShopItemData shop in _shopItems)
        {
            if (shop.itemId == itemId)
            {
                return shop;
            }
        }

        return null;
    }


    public void PopulateAllCrateItems()
    {
        _TraverseRecursivelyThroughGroupForPopulateCrateItems("CRATES");
    }

    private void _TraverseRecursivelyThroughGroupForPopulateCrateItems(string parentGroup)
    {
        List<ItemData> itemsList = GetItemsByGroup(parentGroup);

        for (int i = 0; i < itemsList.Count; i++)
        {
            ItemData itemData = itemsList[i];

            CrateItemData data = new CrateItemData();
            data.SetData(itemData.data);

            _crateItems.Add(data);
        }

        List<string> subGroups = _groupsDictionary[parentGroup];

        foreach (string group in subGroups)
        {
            _TraverseRecursivelyThroughGroupForPopulateCrateItems(group);
        }
    }

    /// <summary>
    /// Returns the first crate with that id, or null; the list is only filled by the file load
    /// path.
    /// </summary>
    public CrateItemData GetCrateItem(int itemId)
    {
        foreach (CrateItemData crate in _crateItems)
        {
            if (crate.itemId == itemId)
            {
                return crate;
            }
        }

        return null;
    }

    public void PopulateAllBossItems()
    {
        _TraverseRecursivelyThroughGroupForPopulateBossItems("BOSSES");
    }

    private void _TraverseRecursivelyThroughGroupForPopulateBossItems(string parentGroup)
    {
        List<ItemData> itemsList = GetItemsByGroup(parentGroup);

        for (int i = 0; i < itemsList.Count; i++)
        {
            ItemData itemData = itemsList[i];

            BossItemData data = new BossItemData();
            data.SetData(itemData.data);

            _bossItems.Add(data);
        }

        List<string> subGroups = _groupsDictionary[parentGroup];

        foreach (string group in subGroups)
        {
            _TraverseRecursivelyThroughGroupForPopulateBossItems(group);
        }
    }

    /// <summary>
    /// Returns the first boss with that id, or null.
    /// </summary>
    public BossItemData GetBossItem(int bossId)
    {
        foreach (BossItemData boss in _bossItems)
        {
            if (boss.itemId == bossId)
            {
                return boss;
            }
        }

        return null;
    }

    public void PopulateAllProjectileItems()
    {
        _TraverseRecursivelyThroughGroupForPopulateProjectileItems("PROJECTILES");
    }

    private void _TraverseRecursivelyThroughGroupForPopulateProjectileItems(string parentGroup)
    {
        List<ItemData> itemsList = GetItemsByGroup(parentGroup);

        for (int i = 0; i < itemsList.Count; i++)
        {
            ItemData itemData = itemsList[i];

            ProjectileItemData data = new ProjectileItemData();
            data.SetData(itemData.data);

            _projectileItems.Add(data);
        }

        List<string> subGroups = _groupsDictionary[parentGroup];

        foreach (string group in subGroups)
        {
            _TraverseRecursivelyThroughGroupForPopulateProjectileItems(group);
        }
    }

    /// <summary>
    /// Returns the first projectile with that id, or null; the list is only filled by the file load
    /// path.
    /// </summary>
    public ProjectileItemData GetProjectileItem(int projectileId)
    {
        foreach (ProjectileItemData projectile in _projectileItems)
        {
            if (projectile.itemId == projectileId)
            {
                return projectile;
            }
        }

        return null;
    }

    public void PopulateAllDialogues()
    {
        _TraverseRecursivelyThroughGroupForPopulateDialogues("DIALOGUES");
    }

    private void _TraverseRecursivelyThroughGroupForPopulateDialogues(string parentGroup)
    {
        List<ItemData> itemsList = GetItemsByGroup(parentGroup);

        for (int i = 0; i < itemsList.Count; i++)
        {
            ItemData itemData = itemsList[i];

            DialoguesData data = new DialoguesData();
            data.SetData(itemData.data);

            _dialoguesItems.Add(data);
        }

        List<string> subGroups = _groupsDictionary[parentGroup];

        foreach (string group in subGroups)
        {
            _TraverseRecursivelyThroughGroupForPopulateDialogues(group);
        }
    }

    /// <summary>
    /// Returns the first dialogue with that id, or null; the list is only filled by the file load
    /// path.
    /// </summary>
    public DialoguesData GetDialogueItem(int itemId)
    {
        foreach (DialoguesData dialoguesData in _dialoguesItems)
        {
            if (dialoguesData.itemId == itemId)
            {
                return dialoguesData;
            }
        }

        return null;
    }

    public void PopulateAllDailyRewards()
    {
        _TraverseRecursivelyThroughGroupForPopulateDailyRewardItems("DAILY_REWARDS");
    }

    private void _TraverseRecursivelyThroughGroupForPopulateDailyRewardItems(string parentGroup)
    {
        List<ItemData> itemsList = GetItemsByGroup(parentGroup);

        for (int i = 0; i < itemsList.Count; i++)
        {
            ItemData itemData = itemsList[i];

            DailyRewardItemData data = new DailyRewardItemData();
            data.SetData(itemData.data);

            _dailyRewardItems.Add(data);
        }

        List<string> subGroups = _groupsDictionary[parentGroup];

        foreach (string group in subGroups)
        {
            _TraverseRecursivelyThroughGroupForPopulateDailyRewardItems(group);
        }
    }

    /// <summary>
    /// Returns the first daily reward with that id, or null.
    /// </summary>
    public DailyRewardItemData GetDailyRewardItem(int itemId)
    {
        foreach (DailyRewardItemData rewardItem in _dailyRewardItems)
        {
            if (rewardItem.itemId == itemId)
            {
                return rewardItem;
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the live list, in config depth-first order.
    /// </summary>
    public List<DailyRewardItemData> GetAllDailyRewards()
    {
        return _dailyRewardItems;
    }

    /// <summary>
    /// For each unit in the UNIT_LIST entry that the player has unlocked, reads the unit's stored
    /// level and checks the shared unit-level table entry one level up. A unit is listed when the
    /// current rank reaches that entry's unlockRank and SceneController reports its cost as
    /// affordable.
    /// </summary>
    public List<int> GetUpgradeAvailableUnits()
    {
        int[] unitIds = GetMarketItem((int)MarketIDs.UNIT_LIST).GetItems();
        var unitsWithUpgradesAvailable = new List<int>();

        for (var i = 0; i < unitIds.Length; i++)
        {
            var unitId = unitIds[i];

            // The mask has no upgrades.
            if (unitId != (int)SceneItemIDs.MASK)
            {
                Data.SceneItemData unit = instance.GetSceneItemById(unitId);

                if (LocalStore.instance.currentRank >= unit.unlockRank)
                {
                    var currentUnitLevel = LocalStore.instance.GetItemLevel(unitId);
                    // A unit at the top level has no next level to upgrade to.
                    if (currentUnitLevel >= GetUnitLevels().Count) continue;

                    // Indexed by level number, not by unit: a unit at level 2 reads
                    // GetUnitLevelItem(3), which is list index 2.
                    UnitLevelItemData nextLevelUnitData = GetUnitLevelItem(currentUnitLevel + 1);

                    int unitUnlockLevel = nextLevelUnitData.unlockRank;

                    if ((LocalStore.instance.currentRank >= unitUnlockLevel) &&
                        (SceneController.instance.IsCostAvailable(nextLevelUnitData.cost.costType, nextLevelUnitData.cost.cost)))
                    {
                        unitsWithUpgradesAvailable.Add(unitId);
                    }
                }
            }
        }

        return unitsWithUpgradesAvailable;
    }

    /// <summary>
    /// Reads scalar settings from the path data → C → v of named GAME_CONFIGS items, defaulting to
    /// 0 when that path is absent. Missing items leave their field unchanged, but MAX_UNITS_COUNTS
    /// is not null-checked and must exist.
    /// </summary>
    public void InitGameConfigs()
    {
        ItemData itemConfig = instance.GetItemByName("GAME_CONFIGS", "MONEY_RESOURCE_BONUS_THRESHOLD_L");
        if (itemConfig != null)
        {
            moneyBonusThresholdLimit = Utils.GetInt(itemConfig.data, new List<string> { "data", "C", "v" }, 0);
        }

        itemConfig = instance.GetItemByName("GAME_CONFIGS", "MISSION_COST");
        if (itemConfig != null)
        {
            missionCost = Utils.GetInt(itemConfig.data, new List<string> { "data", "C", "v" }, 0);
        }

        maxCounts = new Dictionary<int, int>();
        itemConfig = instance.GetItemByName("GAME_CONFIGS", "MAX_UNITS_COUNTS");
        // The "uc" array holds one-key objects whose key is a numeric string and whose value is an
        // integer.
        List<JSONObject> itemsObjects = Utils.GetObject(itemConfig.data, new List<string> { "data", "C", "uc" }, null).list;
        int itemKey;
        int itemValue;

        foreach (JSONObject item in itemsObjects)
        {
            // Example: {"12": 3} stores maxCounts[12] = 3. A non-numeric key throws
            // FormatException and a repeated key makes Add throw ArgumentException.
            itemKey = Int32.Parse(item.keys[0]);
            itemValue = (int)item[item.keys[0]].i;

            maxCounts.Add(itemKey, itemValue);
        }

        itemConfig = instance.GetItemByName("GAME_CONFIGS", "MISSIONS_COUNT");
        if (itemConfig != null)
        {
            missionsCount = Utils.GetInt(itemConfig.data, new List<string> { "data", "C", "v" }, 0);
        }
    }
}
