/*
 * Decodes catalogue entries into typed records and holds the player profile. Most record classes
 * have a SetData method. It takes an entry with a numeric "id" and a "data" object, keeps the raw
 * object, and fills fields from sections under short keys such as "C", "A", "W", "SI", "NPC", "T"
 * and "R". Counted item lists arrive as arrays of one-key objects, where the key text is an item
 * id and its number is a count. Scene items resolve resource ids through Items.instance, so that
 * must be loaded first. UserData posts each profile change through APIController and updates its
 * own field only inside the response callback.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public class Data
{
    #region Data items

    /// <summary>
    /// A named group of catalogue items, with the names of its sub groups and the item records
    /// placed in it.
    /// </summary>
    public class GroupData
    {
        public string name;
        public List<string> subGroups;
        public List<ItemData> items;
    }

    /// <summary>
    /// A price read from a one-key object: the key text is the cost type id and its number is the
    /// amount. For example, {"148": 50} gives costType 148 and cost 50.
    /// </summary>
    public class CostData
    {
        public int costType;
        public int cost;

        public void SetData(JSONObject data)
        {
            // Both values start at -1, so a null object leaves them at -1. If the key is not
            // numeric, TryParse writes 0 into costType and cost stays -1, so callers can test cost
            // for -1 in either case.
            costType = -1;
            cost = -1;

            if (data == null)
                return;

            // Only the first key is read. Any further keys in the same object are ignored.
            if (int.TryParse(data.keys[0], out costType) == true)
                cost = (int)data[data.keys[0]].n;
        }
    }

    /// <summary>
    /// A generic catalogue entry that keeps its raw JSON and decodes only the entry's top-level
    /// name.
    /// </summary>
    public class ItemData
    {
        public int id;
        public string name;
        public string parentGroup;
        public JSONObject data;

        public void SetData(JSONObject data)
        {
            this.data = data;
            name = data["name"].str;
        }
    }

    /// <summary>
    /// Display settings read from an entry's "R" section. SceneItemData and BossItemData each build
    /// one of these.
    /// </summary>
    public class RenderData
    {
        public string armaturePrefabName;
        public string prefabSpriteName;
        public bool showShadow;
        public string thumbName;
        public bool randomizePosition;
        public bool invisibleOnOutOfScreen;

        public void SetData(JSONObject renderData)
        {
            // When the section is missing, every field keeps its C# default. So randomizePosition
            // and invisibleOnOutOfScreen end up false, although a present section without those
            // keys gets true for both.
            if (renderData == null)
                return;

            armaturePrefabName = Utils.GetString(renderData, new List<string>() { "apn" });
            prefabSpriteName = Utils.GetString(renderData, new List<string>() { "psn" });
            showShadow = Utils.GetBool(renderData, new List<string>() { "ss" }, false);
            thumbName = Utils.GetString(renderData, new List<string>() { "th" });
            randomizePosition = Utils.GetBool(renderData, new List<string>() { "rp" }, true);
            invisibleOnOutOfScreen = Utils.GetBool(renderData, new List<string>() { "invos" }, true);
        }
    }

    /// <summary>
    /// A battlefield item definition. One record carries the common, attack, walk, special item,
    /// NPC and render sections of an entry. Fields whose keys are absent keep the fallback passed
    /// in SetData or the C# default.
    /// </summary>
    public class SceneItemData
    {
        #region Data

        public int itemId;
        public JSONObject data;

        #endregion

        #region Common data

        public string name;
        public string description;
        public CostData cost;
        public CostData hireCost;
        /// <summary>
        /// Reward item id mapped to count. XP counts are already scaled by
        /// __Config.rewardsMultiplier when stored.
        /// </summary>
        public Dictionary<int, int> hireRewards;
        public bool dragAndDrop;
        public bool dragRangeFromFrontUnit;
        public float entryTime;
        public bool avoidTrench;
        public bool hasShield;
        /// <summary>
        /// gainResources and gainResourceCounts are parallel arrays: index i of one pairs with
        /// index i of the other. Both are built together in SetGainResources.
        /// </summary>
        public ResourceItemData[] gainResources;
        public int[] gainResourceCounts;

        #endregion Common data

        #region Attack runner data

        public bool isWalkable;
        public bool isAttackBuilding;
        public bool runAndHit;
        public bool inTrenchAttack;

        #endregion Attack runner data

        #region Bullet data

        public bool isAttackableByUnits;
        public bool isAttackableByGas;

        #endregion Bullet data

        #region Walk runner data

        public float speed;
        public bool crossBorder;

        #endregion Walk runner data

        #region Attack data

        public float attackRange;
        public float attackRangeMax;
        public float hitSpeed;
        public bool isTriggerItem;
        public int healthPoints;
        public int healthPointsMax;
        public float initialShieldTime;
        public int hitPoints;
        public int hitPointsMax;
        public bool isVehicle;
        public float hitTime;
        public float cooldownTime;
        public float guardDistance;
        public string attackSound;
        public float attackSoundVolume;
        public string[] attackFXs;
        public string dropSound;
        public string deadSound;
        public Dictionary<int, int> attackAffinity;
        /// <summary>
        /// Stays -1 unless the "atv" value supplies its third part.
        /// </summary>
        public int attackCycles = -1;
        public float prepareTime;
        public int unlockRank;
        public int parentLevel;
        public int nextLevel;
        public bool destroyAfterKill;
        public float splashAttackRadius;
        public float splashAttackRadiusSpeed;
        public float attackStartTimeMin;
        public float attackStartTimeMax;
        public bool isProjectile;
        public string projectileName;
        public int linkedProjectile;
        public bool attackTrenchOnly;

        #endregion Attack data

        #region Special item data

        public float specialItemDuration;
        public float radius;
        /// <summary>
        /// requiredItems and numberOfItemsRequired are parallel lists, filled in the same order
        /// from the "SI" "ri" entries.
        /// </summary>
        public List<int> requiredItems;
        public List<int> numberOfItemsRequired;
        public float specialItemTime;

        #endregion Special item data

        #region Attack npc data

        public float npcPrepareTime;
        public int npcItemLimit;
        /// <summary>
        /// Unit level id mapped to the campaign wins it needs, read from "NPC" "uu".
        /// </summary>
        public Dictionary<int, int> npcUnitUpgrades;
        public float probability;
        public int npcUnlockRank;

        #endregion Attack npc data

        public string analyticsEventName;
        public RenderData renderData;

        /// <summary>
        /// Reads "id" and the nested "data" object, then decodes the fields section by section.
        /// Each section is optional, and lists that are always created stay empty when their keys
        /// are missing. The one order constraint is that SetGainResources needs Items.instance to
        /// already hold resource items.
        /// </summary>
        public void SetData(JSONObject itemData)
        {
            itemId = (int)itemData["id"].n;
            data = itemData["data"];

            #region Attack runner data

            // "af" holds comma-separated effect names, so "smoke,flash" becomes two entries.
            // attackFXs stays null when the key is absent.
            string attackFX = Utils.GetString(data, new List<string>() { "A", "af" });
            if (attackFX != null)
                attackFXs = attackFX.Split(',');

            attackRange = Utils.GetFloat(data, new List<string>() { "A", "ar" });
            attackRangeMax = Utils.GetFloat(data, new List<string>() { "A", "armx" });
            attackSound = Utils.GetString(data, new List<string>() { "A", "as" });
            attackSoundVolume = Utils.GetFloat(data, new List<string>() { "A", "asv" }, 1);

            // "atv" has the form "min:max:cycles". For example, "0.5:2:3" gives a start window of
            // 0.5 to 2 and 3 attack cycles. All three parts must be present, or the indexing
            // throws.
            string time = Utils.GetString(data, new List<string>() { "A", "atv" });
            if (time != null)
            {
                attackStartTimeMin = float.Parse(time.Split(':')[0], CultureInfo.InvariantCulture);
                attackStartTimeMax = float.Parse(time.Split(':')[1], CultureInfo.InvariantCulture);
                attackCycles = int.Parse(time.Split(':')[2]);
            }

            // Always created, so it is empty rather than null without "aaf". In each entry, the
            // first key is a target id and the number is the affinity value. A repeated id makes
            // Add throw.
            attackAffinity = new Dictionary<int, int>();
            JSONObject attackAffinityData = Utils.GetObject(data, new List<string>() { "A", "aaf" });
            if (attackAffinityData != null)
            {
                foreach (JSONObject affinity in attackAffinityData.list)
                {
                    int affinityId = int.Parse(affinity.keys[0]);
                    int value = (int)affinity[affinity.keys[0]].n;

                    attackAffinity.Add(affinityId, value);
                }
            }

            isProjectile = Utils.GetBool(data, new List<string>() { "A", "ip" });
            projectileName = Utils.GetString(data, new List<string>() { "A", "prn" });

            JSONObject linkedProjectileData = Utils.GetObject(data, new List<string>() { "A", "lp" });
            // -1 survives only when the "lp" object is absent. For a present object, TryParse
            // writes the parsed key, or 0 when the key text is not a number.
            linkedProjectile = -1;
            if (linkedProjectileData != null)
            {
                int.TryParse(linkedProjectileData.keys[0], out linkedProjectile);
            }

            attackTrenchOnly = Utils.GetBool(data, new List<string>() { "A", "ato" });

            #endregion Attack runner data

            analyticsEventName = Utils.GetString(data, new List<string>() { "AN", "aen" });

            hitPoints = Utils.GetInt(data, new List<string>() { "A", "hp" });
            hitPointsMax = Utils.GetInt(data, new List<string>() { "A", "hpmx" });
            hitSpeed = Utils.GetFloat(data, new List<string>() { "A", "hs" });
            hitTime = Utils.GetFloat(data, new List<string>() { "A", "ht" });
            cooldownTime = Utils.GetFloat(data, new List<string>() { "A", "ct" });
            isTriggerItem = Utils.GetBool(data, new List<string>() { "A", "itr" });
            isAttackBuilding = Utils.GetBool(data, new List<string>() { "AB", "iab" });
            isAttackableByUnits = Utils.GetBool(data, new List<string>() { "AB", "iabu" }, true);
            inTrenchAttack = Utils.GetBool(data, new List<string>() { "A", "ita" });
            runAndHit = Utils.GetBool(data, new List<string>() { "A", "rh" }); // Run towards enemy and hit
            splashAttackRadius = Utils.GetFloat(data, new List<string>() { "A", "sar" });
            splashAttackRadiusSpeed = Utils.GetFloat(data, new List<string>() { "A", "sars" });

            #region Walk runner data

            isWalkable = Utils.GetBool(data, new List<string>() { "W", "iw" });
            // The catalogue speed is scaled by __Config.slowness. For example, 2 with a slowness
            // of 0.5 gives 1.
            speed = Utils.GetFloat(data, new List<string>() { "W", "s" }) * __Config.slowness;
            crossBorder = Utils.GetBool(data, new List<string>() { "W", "cb" }, true);
            avoidTrench = Utils.GetBool(data, new List<string>() { "W", "at" }, false);

            #endregion Walk runner data

            // Each "%" becomes a space, so catalogue text uses "%" where a space is wanted. A
            // missing name or description becomes an empty string, never null.
            name = Utils.GetString(data, new List<string>() { "C", "n" }, "").Replace("%", " ");
            description = Utils.GetString(data, new List<string>() { "C", "dsc" }, "").Replace("%", " ");

            JSONObject costData = Utils.GetObject(data, new List<string>() { "C", "c" });
            // cost is always created and holds -1 values when "c" is absent. hireCost below stays
            // null without "hc", so only hireCost needs a null check.
            cost = new CostData();
            cost.SetData(costData);

            JSONObject hireCostData = Utils.GetObject(data, new List<string>() { "C", "hc" });
            if (hireCostData != null)
            {
                hireCost = new CostData();
                hireCost.SetData(hireCostData);
            }

            hireRewards = new Dictionary<int, int>();
            JSONObject rewardsData = Utils.GetObject(data, new List<string>() { "C", "hr" });
            if (rewardsData != null)
            {
                foreach (JSONObject reward in rewardsData.list)
                {
                    int rewardItemId = int.Parse(reward.keys[0]);
                    int count = (int)reward[reward.keys[0]].n;

                    // XP is raised by the multiplier and rounded up. For example, 10 with
                    // rewardsMultiplier 0.25 gives ceil(12.5) = 13. Other reward ids are stored
                    // unchanged, and a repeated id makes Add throw.
                    if (rewardItemId == (int)ResourceItemIDs.XP)
                        count = Mathf.CeilToInt(count + count * __Config.rewardsMultiplier);

                    hireRewards.Add(rewardItemId, count);
                }
            }

            // Runs after the cost and reward parsing. It depends on Items.instance, which must be
            // set and already hold the resource items.
            SetGainResources(data);

            healthPoints = Utils.GetInt(data, new List<string>() { "C", "h" });
            healthPointsMax = Utils.GetInt(data, new List<string>() { "C", "hmx" });
            isVehicle = Utils.GetBool(data, new List<string>() { "C", "iv" });
            initialShieldTime = Utils.GetFloat(data, new List<string>() { "C", "ist" });
            guardDistance = Utils.GetFloat(data, new List<string>() { "C", "gd" });
            dropSound = Utils.GetString(data, new List<string>() { "C", "ds" });
            deadSound = Utils.GetString(data, new List<string>() { "C", "dds" });
            prepareTime = Utils.GetFloat(data, new List<string>() { "C", "pt" });
            // unlockRank falls back to 1 when "ur" is missing.
            unlockRank = Utils.GetInt(data, new List<string>() { "C", "ur" }, 1);
            destroyAfterKill = Utils.GetBool(data, new List<string>() { "C", "dak" }, true);
            isAttackableByGas = Utils.GetBool(data, new List<string>() { "C", "iag" }, true);

            // A missing "nl" leaves nextLevel at its default 0. A present object whose key is not
            // numeric sets -1. Otherwise nextLevel is the number in the key text. parentLevel
            // below follows the same three cases.
            JSONObject nextLevelData = Utils.GetObject(data, new List<string>() { "C", "nl" });
            if (nextLevelData != null && int.TryParse(nextLevelData.keys[0], out nextLevel) == false)
                nextLevel = -1;

            JSONObject parentLevelData = Utils.GetObject(data, new List<string>() { "C", "pl" });
            if (parentLevelData != null && int.TryParse(parentLevelData.keys[0], out parentLevel) == false)
                parentLevel = -1;

            dragAndDrop = Utils.GetBool(data, new List<string>() { "C", "dd" });
            dragRangeFromFrontUnit = Utils.GetBool(data, new List<string>() { "C", "drffu" });
            entryTime = Utils.GetFloat(data, new List<string>() { "C", "et" });
            hasShield = Utils.GetBool(data, new List<string>() { "C", "hsh" });

            #region Special item parsing

            specialItemDuration = Utils.GetFloat(data, new List<string>() { "SI", "d" });
            radius = Utils.GetFloat(data, new List<string>() { "SI", "r" });

            // Both lists are created fresh on every SetData call, so they are empty, never null,
            // when "ri" is missing.
            requiredItems = new List<int>();
            numberOfItemsRequired = new List<int>();
            specialItemTime = Utils.GetFloat(data, new List<string>() { "SI", "t" });
            JSONObject requiredItemsData = Utils.GetObject(data, new List<string>() { "SI", "ri" });
            if (requiredItemsData != null)
            {
                foreach (JSONObject item in requiredItemsData.list)
                {
                    int itemId = int.Parse(item.keys[0]);
                    int count = (int)item[item.keys[0]].n;

                    requiredItems.Add(itemId);
                    numberOfItemsRequired.Add(count);
                }
            }

            #endregion Special item parsing

            #region Render Data

            renderData = new RenderData();
            // Passes the raw "R" section. RenderData.SetData returns early on null, leaving render
            // defaults in place.
            renderData.SetData(data["R"]);

            #endregion Render Data

            #region NPC Parsing

            npcPrepareTime = Utils.GetFloat(data, new List<string>() { "NPC", "pt" });
            // npcItemLimit falls back to -1 and npcUnlockRank to 1 when their keys are missing.
            npcItemLimit = Utils.GetInt(data, new List<string>() { "NPC", "l" }, -1);
            probability = Utils.GetFloat(data, new List<string>() { "NPC", "prbl" });
            npcUnlockRank = Utils.GetInt(data, new List<string>() { "NPC", "ur" }, 1);

            npcUnitUpgrades = new Dictionary<int, int>();
            // Uses the same one-key-per-entry layout as the affinity list: the key is a unit level id
            // and the number is the campaign wins it needs.
            JSONObject unitUpgradeData = Utils.GetObject(data, new List<string>() { "NPC", "uu" });
            if (unitUpgradeData != null)
            {
                foreach (JSONObject unitUpgrade in unitUpgradeData.list)
                {
                    int upgradeId = int.Parse(unitUpgrade.keys[0]);
                    int requiredWins = (int)unitUpgrade[unitUpgrade.keys[0]].n;

                    npcUnitUpgrades.Add(upgradeId, requiredWins);
                }
            }

            #endregion NPC Parsing
        }

        /// <summary>
        /// Collects "C" "gr" entries as resource item to count. It drops ids that Items.instance
        /// cannot resolve, then copies the dictionary into the two parallel arrays in enumeration
        /// order.
        /// </summary>
        private void SetGainResources(JSONObject data)
        {
            Dictionary<ResourceItemData, int> gainDict = new Dictionary<ResourceItemData, int>();

            JSONObject gainData = Utils.GetObject(data, new List<string>() { "C", "gr" });
            if (gainData != null)
            {
                foreach (JSONObject reward in gainData.list)
                {
                    int rewardItemId = int.Parse(reward.keys[0]);
                    int count = (int)reward[reward.keys[0]].n;

                    // An id for which GetResourceItem returns null is left out, so its count is
                    // lost. Two entries resolving to the same resource item make Add throw.
                    ResourceItemData resourceItem = Items.instance.GetResourceItem(rewardItemId);
                    if (resourceItem != null)
                        gainDict.Add(resourceItem, count);
                }
            }

            // The arrays are sized to the kept entries, so an item with no gains gets two empty
            // arrays rather than null.
            gainResources = new ResourceItemData[gainDict.Count];
            gainResourceCounts = new int[gainDict.Count];
            int i = 0;
            foreach (KeyValuePair<ResourceItemData, int> gainResource in gainDict)
            {
                gainResources[i] = gainResource.Key;
                gainResourceCounts[i] = gainResource.Value;
                i++;
            }
        }
    }

    /// <summary>
    /// A player rank entry, holding the XP needed to reach it.
    /// </summary>
    public class PlayerLevelItemData
    {
        public int itemId;
        public JSONObject data;

        #region Player Level item data

        public int requiredXP;

        #endregion Player Level item data

        public void SetData(JSONObject itemData)
        {
            itemId = (int)itemData["id"].n;
            data = itemData["data"];

            // Falls back to 999999 when "rxp" is missing.
            requiredXP = Utils.GetInt(data, new List<string>() { "C", "rxp" }, 999999);
        }
    }

    /// <summary>
    /// One upgrade level of a unit, with its cost, the rewards granted and the player rank needed.
    /// </summary>
    public class UnitLevelItemData
    {
        public int itemId;
        public JSONObject data;

        #region Unit Level item data

        public int level;
        public CostData cost;
        public Dictionary<int, int> rewards;
        public int unlockRank;

        #endregion Unit Level item data

        public void SetData(JSONObject itemData)
        {
            itemId = (int)itemData["id"].n;
            data = itemData["data"];

            string info = itemData["name"].str;
            // The level number is the part of the entry name after the first underscore, so
            // "rifle_3" gives 3. A name without an underscore throws here.
            level = int.Parse(info.Split('_')[1]);

            JSONObject costData = Utils.GetObject(data, new List<string>() { "C", "c" });
            cost = new CostData();
            cost.SetData(costData);

            rewards = new Dictionary<int, int>();
            JSONObject rewardsData = Utils.GetObject(data, new List<string>() { "C", "r" });
            if (rewardsData != null)
            {
                foreach (JSONObject item in rewardsData.list)
                {
                    int itemID = int.Parse(item.keys[0]);
                    int count = (int)item[item.keys[0]].n;

                    // Only XP is scaled: ceil(count + count × rewardsMultiplier). Other ids are
                    // stored as given.
                    if (itemID == (int)ResourceItemIDs.XP)
                        count = Mathf.CeilToInt(count + count * __Config.rewardsMultiplier);

                    rewards.Add(itemID, count);
                }
            }

            unlockRank = Utils.GetInt(data, new List<string>() { "C", "ur" }, 1);
            // The unlock rank is multiplied by __Config.unitLevelUpgradeMultiplier and rounded up.
            // For example, 3 × 1.5 = 4.5 becomes 5.
            unlockRank = Mathf.CeilToInt(unlockRank * __Config.unitLevelUpgradeMultiplier);
        }
    }

    /// <summary>
    /// A mission definition: difficulty, wave timing, attacking units, trench setup and rewards.
    /// </summary>
    public class MissionItemData
    {
        public int itemId;
        public JSONObject data;
        public string name;
        public DIFFICULTY difficulty;
        public float waveRepetitionTimeMin;
        public float waveRepetitionTimeMax;
        public float waitTimeMin;
        public float waitTimeMax;
        public int maximumWavesCount;
        public int unitsCountPerWave;
        public List<int> attackUnits;
        public List<int> attackUnitsLimits;

        public float wearMaskLogicMin;
        public float wearMaskLogicMax;

        public string prefabName;
        public string bgPrefabName;

        #region Timeout parameters

        public float timeout;

        #endregion Timeout parameters

        #region Trench parameters

        public List<TrenchUnitsData> trenchUnitsDataList;
        /// <summary>
        /// Five slots, indexed by 1-based trench number minus one. Each slot holds the number
        /// parsed after the colon in "hot". The array is null when "hot" is absent.
        /// </summary>
        public int[] holdingTrenches;

        #endregion Trench parameters

        #region Rewards

        public Dictionary<int, int> rewards;
        public Dictionary<int, int> subRewards;
        public Dictionary<int, int> gifts;

        #endregion Rewards

        public void SetData(JSONObject itemData)
        {
            itemId = (int)itemData["id"].n;
            data = itemData["data"];

            #region Common data

            // Text that matches no case leaves difficulty at default(DIFFICULTY). That default is
            // MEDIUM, because EASY is -1. So a missing value and an unknown value both yield
            // MEDIUM.
            string difficultyName = Utils.GetString(data, new List<string>() { "C", "dff" }, DIFFICULTY.MEDIUM.ToString());
            switch (difficultyName)
            {
                case "EASY":
                    difficulty = DIFFICULTY.EASY;
                    break;

                case "MEDIUM":
                    difficulty = DIFFICULTY.MEDIUM;
                    break;

                case "HARD":
                    difficulty = DIFFICULTY.HARD;
                    break;

                case "NIGHTMARE":
                    difficulty = DIFFICULTY.NIGHTMARE;
                    break;
            }

            // Has the form "min:max", for example "20:40". An empty or missing value leaves both
            // fields at 0. "wt" and "wml" below use the same format.
            string waveRepetitionTime = Utils.GetString(data, new List<string>() { "C", "wrt" }, "");
            if (string.IsNullOrEmpty(waveRepetitionTime) == false)
            {
                waveRepetitionTimeMin = float.Parse(waveRepetitionTime.Split(':')[0], CultureInfo.InvariantCulture);
                waveRepetitionTimeMax = float.Parse(waveRepetitionTime.Split(':')[1], CultureInfo.InvariantCulture);
            }

            string waitTime = Utils.GetString(data, new List<string>() { "C", "wt" }, "");
            if (string.IsNullOrEmpty(waitTime) == false)
            {
                waitTimeMin = float.Parse(waitTime.Split(':')[0], CultureInfo.InvariantCulture);
                waitTimeMax = float.Parse(waitTime.Split(':')[1], CultureInfo.InvariantCulture);
            }

            string wearMaskLogic = Utils.GetString(data, new List<string>() { "C", "wml" }, "");
            if (string.IsNullOrEmpty(wearMaskLogic) == false)
            {
                wearMaskLogicMin = float.Parse(wearMaskLogic.Split(':')[0], CultureInfo.InvariantCulture);
                wearMaskLogicMax = float.Parse(wearMaskLogic.Split(':')[1], CultureInfo.InvariantCulture);
            }

            prefabName = Utils.GetString(data, new List<string>() { "C", "pn" }, "");
            bgPrefabName = Utils.GetString(data, new List<string>() { "C", "bgpn" }, "");
            maximumWavesCount = Utils.GetInt(data, new List<string>() { "C", "mwc" });
            unitsCountPerWave = Utils.GetInt(data, new List<string>() { "C", "ucpw" });

            // Falls back to -1 when "tout" is absent.
            timeout = Utils.GetFloat(data, new List<string>() { "C", "tout" }, -1);

            attackUnits = new List<int>();
            attackUnitsLimits = new List<int>();
            // attackUnits and attackUnitsLimits are parallel lists. Each entry's key is a unit id
            // and its number is that unit's limit.
            JSONObject units = Utils.GetObject(data, new List<string>() { "C", "au" });
            if (units != null)
            {
                foreach (JSONObject unit in units.list)
                {
                    int unitId = int.Parse(unit.keys[0]);
                    int limit = (int)unit[unit.keys[0]].n;

                    attackUnits.Add(unitId);
                    attackUnitsLimits.Add(limit);
                }
            }

            #endregion Common data

            #region Trench data

            trenchUnitsDataList = new List<TrenchUnitsData>();

            // Reads exactly five trench slots, from keys t0u through t4u and t0sc through t4sc.
            // The list always ends with five entries, so index i is trench i. An entry is null
            // when that trench has neither a unit object nor a positive stationary count.
            for (int i = 0; i < 5; i++)
            {
                JSONObject trenchData = Utils.GetObject(data, new List<string>() { "T", "t" + i + "u" });
                int stationaryCount = Utils.GetInt(data, new List<string>() { "T", "t" + i + "sc" });

                TrenchUnitsData trenchUnit = null;
                if (trenchData != null || stationaryCount > 0)
                {
                    trenchUnit = new TrenchUnitsData();
                    trenchUnit.SetData(stationaryCount, trenchData);
                }

                trenchUnitsDataList.Add(trenchUnit);
            }

            // A comma-separated list of "trench:holdTime" pairs. For example, "1:2,5:1" sets
            // holdingTrenches[0] = 2 and holdingTrenches[4] = 1. Trench numbers are 1-based and
            // must be 1 to 5. Unlisted trenches stay 0.
            string holdingTrenchesData = Utils.GetString(data, new List<string>() { "T", "hot" });

            if (holdingTrenchesData != null)
            {
                holdingTrenches = new int[5];
                string[] trenchDatas = holdingTrenchesData.Split(',');
                foreach (string trenchData in trenchDatas)
                {
                    int trenchId = int.Parse(trenchData.Split(':')[0]);
                    int holdTime = int.Parse(trenchData.Split(':')[1]);

                    holdingTrenches[trenchId - 1] = holdTime;
                }
            }
            #endregion Trench data

            #region Rewards

            rewards = new Dictionary<int, int>();
            JSONObject rewardsData = Utils.GetObject(data, new List<string>() { "C", "r" });
            if (rewardsData != null)
            {
                foreach (JSONObject item in rewardsData.list)
                {
                    int itemID = int.Parse(item.keys[0]);
                    int count = (int)item[item.keys[0]].n;

                    // Coins and XP are each raised by the multiplier and rounded up. For example,
                    // 30 coins with a multiplier of 0.1 give ceil(33) = 33. Sub rewards below are
                    // treated the same way, while gifts are stored unscaled.
                    if (itemID == (int)ResourceItemIDs.COIN)
                        count = Mathf.CeilToInt(count + count * __Config.rewardsMultiplier);

                    if (itemID == (int)ResourceItemIDs.XP)
                        count = Mathf.CeilToInt(count + count * __Config.rewardsMultiplier);

                    rewards.Add(itemID, count);
                }
            }

            subRewards = new Dictionary<int, int>();
            JSONObject subRewardsData = Utils.GetObject(data, new List<string>() { "C", "sr" });
            if (subRewardsData != null)
            {
                foreach (JSONObject item in subRewardsData.list)
                {
                    int itemID = int.Parse(item.keys[0]);
                    int count = (int)item[item.keys[0]].n;

                    if (itemID == (int)ResourceItemIDs.COIN)
                        count = Mathf.CeilToInt(count + count * __Config.rewardsMultiplier);

                    if (itemID == (int)ResourceItemIDs.XP)
                        count = Mathf.CeilToInt(count + count * __Config.rewardsMultiplier);

                    subRewards.Add(itemID, count);
                }
            }

            // Gift item id mapped to count, taken exactly as listed.
            gifts = new Dictionary<int, int>();
            JSONObject giftsData = Utils.GetObject(data, new List<string>() { "C", "g" });
            if (giftsData != null)
            {
                foreach (JSONObject gift in giftsData.list)
                {
                    int giftId = int.Parse(gift.keys[0]);
                    int count = (int)gift[gift.keys[0]].n;

                    gifts.Add(giftId, count);
                }
            }
            #endregion Rewards
        }

        /// <summary>
        /// The contents of one trench: a stationary count plus parallel lists of unit ids and their
        /// counts.
        /// </summary>
        public class TrenchUnitsData
        {
            public int stationaryCount;
            public List<int> units;
            public List<int> counts;

            public void SetData(int stationaryCount, JSONObject data)
            {
                this.stationaryCount = stationaryCount;

                // With no unit object, only stationaryCount is set, and units and counts remain
                // null.
                if (data == null)
                    return;

                this.units = new List<int>();
                this.counts = new List<int>();

                foreach (JSONObject unit in data.list)
                {
                    int unitId = int.Parse(unit.keys[0]);
                    int count = (int)unit[unit.keys[0]].n;

                    this.units.Add(unitId);
                    this.counts.Add(count);
                }
            }
        }
    }

    /// <summary>
    /// A booster pack definition with its cost, duration, display text and mission unlock.
    /// </summary>
    public class BoosterPackItemData
    {
        public int itemId;
        public JSONObject data;

        public string name;
        public string description;
        public CostData cost;
        public float duration;
        public int unlockMission;
        public string spriteName;
        public string analyticsEventName;

        public void SetData(JSONObject itemData)
        {
            itemId = (int)itemData["id"].n;
            data = itemData["data"];

            name = Utils.GetString(data, new List<string>() { "C", "n" }, "").Replace("%", " ");
            description = Utils.GetString(data, new List<string>() { "C", "dsc" }, "").Replace("%", " ");

            JSONObject costData = Utils.GetObject(data, new List<string>() { "C", "c" });
            cost = new CostData();
            cost.SetData(costData);

            duration = Utils.GetFloat(data, new List<string>() { "C", "d" });
            // Falls back to 99999 when "ul" is missing.
            unlockMission = Utils.GetInt(data, new List<string>() { "C", "ul" }, 99999);
            analyticsEventName = Utils.GetString(data, new List<string>() { "AN", "aen" });
            spriteName = Utils.GetString(data, new List<string>() { "C", "spn" }, "").Replace("%", " ");
        }
    }

    /// <summary>
    /// A resource definition: display name, sprite, starting amount, cap and production settings.
    /// </summary>
    public class ResourceItemData
    {
        public int itemId;
        public JSONObject data;

        public string name;
        public string spriteName;
        public int initialCount;
        public int max;
        public int productionRate;
        public float productionTime;

        public void SetData(JSONObject itemData)
        {
            itemId = (int)itemData["id"].n;
            data = itemData["data"];

            name = Utils.GetString(data, new List<string>() { "C", "n" }, "").Replace("%", " ");
            spriteName = Utils.GetString(data, new List<string>() { "C", "spn" }, "").Replace("%", " ");
            initialCount = Utils.GetInt(data, new List<string>() { "C", "inc" });
            max = Utils.GetInt(data, new List<string>() { "C", "mx" });
            productionRate = Utils.GetInt(data, new List<string>() { "C", "pr" });
            productionTime = Utils.GetFloat(data, new List<string>() { "C", "pdt" });
        }
    }

    /// <summary>
    /// A tutorial entry: the mission it targets and an event name.
    /// </summary>
    public class TutorialItemData
    {
        public int itemId;
        public JSONObject data;

        public int targetedMission;
        public string eventName;

        public void SetData(JSONObject itemData)
        {
            itemId = (int)itemData["id"].n;
            data = itemData["data"];

            targetedMission = Utils.GetInt(data, new List<string>() { "C", "tm" });
            eventName = Utils.GetString(data, new List<string>() { "C", "evtn" }, "");
        }
    }

    /// <summary>
    /// A market listing that maps item ids to their display positions.
    /// </summary>
    public class MarketItemData
    {
        public int itemId;
        public JSONObject data;

        public Dictionary<int, int> items;
        public string name;

        public void SetData(JSONObject itemData)
        {
            itemId = (int)itemData["id"].n;
            data = itemData["data"];

            items = new Dictionary<int, int>();
            // Each entry's key is an item id, and its number is stored as the dictionary value
            // that GetItems treats as a position.
            JSONObject itemList = Utils.GetObject(data, new List<string>() { "C", "il" });
            if (itemList != null)
            {
                foreach (JSONObject item in itemList.list)
                {
                    int itemId = int.Parse(item.keys[0]);
                    int position = (int)item[item.keys[0]].n;

                    items.Add(itemId, position);
                }
            }

            name = Utils.GetString(data, new List<string>() { "C", "n" }, "").Replace("%", " ");
        }

        /// <summary>
        /// Uses each entry's value as the array slot for its id. For example, {"59": 1, "56": 0}
        /// gives [56, 59]. The values must run from 0 to Count-1 with each used once. A larger
        /// value throws, and an unused slot stays 0.
        /// </summary>
        public int[] GetItems()
        {
            int[] itemIDs = new int[items.Count];
            foreach (KeyValuePair<int, int> item in items)
            {
                int id = item.Key;
                int index = item.Value;

                itemIDs[index] = id;
            }
            return itemIDs;
        }
    }

    /// <summary>
    /// Frame layout of an animated sprite inside an atlas texture.
    /// </summary>
    public class SpriteItemData
    {
        public int id;
        public string name;
        public string atlasName;
        public int parentGroup;

        public Rect rect;
        public int textureWidth;
        public int textureHeight;

        public int numberOfRows;
        public int numberOfColumns;
        public int framesCount;
        public float fps;

        public int gridSize;
        public float offsetX;
        public float offsetY;
        public float scale;

        public void SetData(JSONObject data)
        {
            id = (int)data["id"].f;
            name = data["name"].str;
            parentGroup = (int)data["group"].n;
            atlasName = data["atlas"].str;
            // "rect" has the form "x,y,width,height", for example "0,64,32,32". Exactly four parts
            // are read.
            string[] rectInfo = data["rect"].str.Split(',');
            rect = new Rect();
            rect.x = float.Parse(rectInfo[0], CultureInfo.InvariantCulture);
            rect.y = float.Parse(rectInfo[1], CultureInfo.InvariantCulture);
            rect.width = float.Parse(rectInfo[2], CultureInfo.InvariantCulture);
            rect.height = float.Parse(rectInfo[3], CultureInfo.InvariantCulture);
            textureWidth = (int)data["texture_width"].n;
            textureHeight = (int)data["texture_height"].n;

            numberOfRows = (int)data["rows"].n;
            framesCount = (int)data["frames"].n;
            fps = data["fps"].n;

            gridSize = (int)data["grid_size"].n;
            offsetX = data["offset_x"].n;
            offsetY = data["offset_y"].n;
            scale = data["scale"].n;

            // The column count is derived rather than read. For example, 10 frames over 3 rows
            // gives ceil(3.33) = 4 columns.
            numberOfColumns = Mathf.CeilToInt((float)framesCount / numberOfRows);
        }
    }

    /// <summary>
    /// A boss definition, linked to a unit and a mission, with level unlocks per rank and its
    /// render settings.
    /// </summary>
    public class BossItemData
    {
        public int itemId;
        public JSONObject data;

        public string name;
        public int linkedUnit;
        public int linkedMission;
        public Dictionary<int, int> levelUnlocks;
        public RenderData renderData;

        public void SetData(JSONObject itemData)
        {
            itemId = (int)itemData["id"].n;
            data = itemData["data"];

            name = Utils.GetString(data, new List<string>() { "C", "n" }, "").Replace("%", " ");
            JSONObject linkedUnitData = Utils.GetObject(data, new List<string>() { "C", "lu" });
            // -1 survives only when "lu" is absent. A present object with a non-numeric key gets 0
            // from TryParse. linkedMission below follows the same rule.
            linkedUnit = -1;
            if (linkedUnitData != null)
            {
                int.TryParse(linkedUnitData.keys[0], out linkedUnit);
            }

            JSONObject linkedMissionData = Utils.GetObject(data, new List<string>() { "C", "lm" });
            linkedMission = -1;
            if (linkedMissionData != null)
            {
                int.TryParse(linkedMissionData.keys[0], out linkedMission);
            }

            // Boss level item id mapped to the player rank it needs. A repeated id makes
            // Add throw.
            levelUnlocks = new Dictionary<int, int>();
            JSONObject unlocks = Utils.GetObject(data, new List<string>() { "C", "lvlu" });
            if (unlocks != null)
            {
                foreach (JSONObject item in unlocks.list)
                {
                    int levelItemId = int.Parse(item.keys[0]);
                    int requiredRank = (int)item[item.keys[0]].n;

                    levelUnlocks.Add(levelItemId, requiredRank);
                }
            }

            renderData = new RenderData();
            renderData.SetData(data["R"]);
        }
    }

    /// <summary>
    /// A projectile definition: prefab, flight height, speed and entry time.
    /// </summary>
    public class ProjectileItemData
    {
        public int itemId;
        public JSONObject data;

        public string prefabName;
        public float height;

        public float speed;
        public float entryTime;

        public RenderData renderData;

        public void SetData(JSONObject itemData)
        {
            itemId = (int)itemData["id"].n;
            data = itemData["data"];

            prefabName = Utils.GetString(data, new List<string>() { "C", "pn" }, "");
            height = Utils.GetFloat(data, new List<string>() { "C", "hgt" });
            speed = Utils.GetFloat(data, new List<string>() { "C", "s" });
            entryTime = Utils.GetFloat(data, new List<string>() { "C", "et" });
        }
    }

    /// <summary>
    /// A daily reward definition: prefab, unlock rank, a time value and the reward items with their
    /// counts.
    /// </summary>
    public class DailyRewardItemData
    {
        public int itemId;
        public JSONObject data;

        public string name;
        public string prefabName;
        public int unlockRank;
        public Dictionary<int, int> rewards;
        public int time;

        public void SetData(JSONObject itemData)
        {
            itemId = (int)itemData["id"].n;
            data = itemData["data"];

            name = Utils.GetString(data, new List<string>() { "C", "n" }, "").Replace("%", " ");
            prefabName = Utils.GetString(data, new List<string>() { "C", "pn" }, "");
            time = Utils.GetInt(data, new List<string>() { "C", "t" });
            unlockRank = Utils.GetInt(data, new List<string>() { "C", "ur" });

            rewards = new Dictionary<int, int>();
            JSONObject rewardsList = Utils.GetObject(data, new List<string>() { "C", "r" });
            if (rewardsList != null)
            {
                foreach (JSONObject reward in rewardsList.list)
                {
                    int itemId = int.Parse(reward.keys[0]);
                    int count = (int)reward[reward.keys[0]].n;

                    rewards.Add(itemId, count);
                }
            }
        }
    }

    /// <summary>
    /// A list of dialogue lines decoded from one description string.
    /// </summary>
    public class DialoguesData
    {
        public int itemId;
        public JSONObject data;
        public string[] dialogues;

        public void SetData(JSONObject itemData)
        {
            itemId = (int)itemData["id"].n;
            data = itemData["data"];
            // "%" becomes a space and each literal backslash-n pair becomes a real line break,
            // then the text is split on commas. So "Hold%on,Move\nout" gives two lines. A comma
            // can never appear inside a line.
            string dataString = Utils.GetString(data, new List<string>() { "C", "dsc" }, "").Replace("%", " ").Replace("\\n", Environment.NewLine);
            dialogues = dataString.Split(',');
        }
    }

    /// <summary>
    /// A shop offer with its cost, rewards and linked reward items.
    /// </summary>
    public class ShopItemData
    {
        public int itemId;
        public JSONObject data;

        public string name;
        public string description;
        public string spriteName;
        public CostData cost;
        public Dictionary<int, int> rewards;
        public Dictionary<int, int> linkedRewardItems;
        public string id;

        public void SetData(JSONObject itemData)
        {
            itemId = (int)itemData["id"].n;
            data = itemData["data"];

            name = Utils.GetString(data, new List<string>() { "C", "n" }, "").Replace("%", " ");
            description = Utils.GetString(data, new List<string>() { "C", "dsc" }, "").Replace("%", " ");
            spriteName = Utils.GetString(data, new List<string>() { "C", "spn" }, "");
            // A string id kept separately from the numeric itemId. It becomes empty when "id" is
            // missing.
            id = Utils.GetString(data, new List<string>() { "C", "id" }, "");

            rewards = new Dictionary<int, int>();
            JSONObject rewardData = Utils.GetObject(data, new List<string>() { "C", "r" });
            if(rewardData != null)
            {
                foreach (JSONObject reward in rewardData.list)
                {
                    int rewardId = int.Parse(reward.keys[0]);
                    int count = (int)reward[reward.keys[0]].n;

                    rewards.Add(rewardId, count);
                }
            }

            linkedRewardItems = new Dictionary<int, int>();
            JSONObject linkedRewardData = Utils.GetObject(data, new List<string>() { "C", "lri" });
            if (linkedRewardData != null)
            {
                foreach (JSONObject linkedReward in linkedRewardData.list)
                {
                    int linkedItemId = int.Parse(linkedReward.keys[0]);
                    int count = (int)linkedReward[linkedReward.keys[0]].n;

                    linkedRewardItems.Add(linkedItemId, count);
                }
            }

            JSONObject costData = Utils.GetObject(data, new List<string>() { "C", "c" });
            cost = new CostData();
            cost.SetData(costData);
        }
    }

    /// <summary>
    /// A crate definition: items it always gives, plus a pool of random items with maximum counts.
    /// </summary>
    public class CrateItemData
    {
        public int itemId;
        public JSONObject data;

        public Dictionary<int, int> guaranteed;
        public Dictionary<int, int> randomItems;
        public string spriteName;

        public void SetData(JSONObject itemData)
        {
            itemId = (int)itemData["id"].n;
            data = itemData["data"];

            guaranteed = new Dictionary<int, int>();
            JSONObject guaranteedData = Utils.GetObject(data, new List<string>() { "C", "grnt"});
            if (guaranteedData != null)
            {
                foreach (JSONObject item in guaranteedData.list)
                {
                    int rewardItemId = int.Parse(item.keys[0]);
                    int count = (int)item[item.keys[0]].n;

                    guaranteed.Add(rewardItemId, count);
                }
            }

            randomItems = new Dictionary<int, int>();
            JSONObject randomData = Utils.GetObject(data, new List<string>() { "C", "rnd" });
            if (randomData != null)
            {
                foreach (JSONObject item in randomData.list)
                {
                    int rewardItemId = int.Parse(item.keys[0]);
                    int count = (int)item[item.keys[0]].n;

                    randomItems.Add(rewardItemId, count);
                }
            }

            spriteName = Utils.GetString(data, new List<string>() { "C", "spn" }, "").Replace("%", " ");
        }

        /// <summary>
        /// Builds a fresh reward map on every call. It copies the guaranteed items, expanding any
        /// ATTACK_2X entry into distinct booster packs, then adds up to two different items drawn
        /// from the random pool.
        /// </summary>
        public Dictionary<int, int> GenerateRewards()
        {
            Dictionary<int, int> items = new Dictionary<int, int>();

            foreach (KeyValuePair<int, int> item in guaranteed)
            {
                int itemId = item.Key;
                int count = item.Value;

                // An ATTACK_2X entry becomes count different booster ids, each with count 1, taken
                // in enum value order. So a count of 2 gives PRODUCTION_2X and SHIELD. Once all
                // three ids are used, further iterations add nothing.
                if (itemId == (int)BoosterPackItemIDs.ATTACK_2X)
                {
                    List<int> excludeGiven = new List<int>();
                    for (int i = 0; i < count; i++)
                    {
                        int givenBoosterPack = GetBoosterPack(excludeGiven);
                        if (givenBoosterPack != -1)
                        {
                            excludeGiven.Add(givenBoosterPack);
                            items.Add(givenBoosterPack, 1);
                        }
                    }
                }
                else
                {
                    items.Add(itemId, count);
                }
            }

            List<int> itemIdList = new List<int>();
            foreach (KeyValuePair<int, int> item in randomItems)
            {
                int itemId = item.Key;
                itemIdList.Add(itemId);
            }

            List<int> givenRandomItems = new List<int>();
            // Picks up to two distinct ids by retrying random draws until an unused one comes up.
            // The loop ends because dictionary keys are distinct and i stays below Count. A pool
            // with one id is picked once, and an empty pool is skipped.
            for (int i = 0; i < 2 && i < itemIdList.Count; i++)
            {
                bool gotOther = false;
                while (!gotOther)
                {
                    int rand = itemIdList[UnityEngine.Random.Range(0, itemIdList.Count)];
                    if (!givenRandomItems.Contains(rand))
                    {
                        givenRandomItems.Add(rand);
                        gotOther = true;
                    }
                }
            }

            foreach (int itemId in givenRandomItems)
            {
                int maxCount = randomItems[itemId];
                // The count comes from UnityEngine.Random.Range called with maxCount and half of
                // it. If the same id is also among the guaranteed items, the counts add up.
                int count = UnityEngine.Random.Range(maxCount, maxCount / 2);

                items[itemId] = items.ContainsKey(itemId) ? items[itemId] + count : count;
            }

            return items;
        }

        /// <summary>
        /// Returns the first BoosterPackItemIDs value not in excluded, or -1 once all are excluded.
        /// </summary>
        private int GetBoosterPack(List<int> excluded)
        {
            int[] allValues = Enum.GetValues(typeof(BoosterPackItemIDs)) as int[];

            foreach (int boosterPackId in allValues)
            {
                if (!excluded.Contains(boosterPackId))
                    return boosterPackId;
            }

            return -1;
        }
    }

    /// <summary>
    /// The player profile. Each Update method sends one field to the server and changes the local
    /// copy only in the response callback.
    /// </summary>
    public class UserData
    {
        public string id;
        public string gpgUid;
        public string nickname;
        public int xp;
        public int missionWins;
        public int coinCount;
        public string troops;
        public JSONObject itemLevels;
        public JSONObject dailyRewards;
        public JSONObject boosterPacks;
        public bool isSoundEffectsOn;
        public bool isMusicOn;

        public string xAuth;

        public UserData() { }

        public UserData(string id, string name)
        {
            this.id = id;
            this.nickname = name;
        }

        /// <summary>
        /// Until the callback runs, the local nickname keeps its old value. Calling UpdateNickname
        /// twice quickly sets whichever value's response arrives last.
        /// </summary>
        public void UpdateNickname(string nickname)
        {
            JSONObject data = new JSONObject();
            data.AddField("nickname", nickname);
            APIController.instance.Post("/user/profile/nickname", data, (Data.IOResponse response) => {
                this.nickname = nickname;
            });
        }

        public void UpdateXP(int xp)
        {
            JSONObject data = new JSONObject();
            data.AddField("xp", xp);
            // After storing the new XP, the callback also calls PostLeaderboard, so the
            // leaderboard post follows the XP update's response.
            APIController.instance.Post("/user/profile/xp", data, (Data.IOResponse response) => {
                this.xp = xp;

                APIController.instance.PostLeaderboard();
            });
        }

        public void UpdateMissionWins(int missionWins)
        {
            JSONObject data = new JSONObject();
            data.AddField("campaign_wins", missionWins);
            APIController.instance.Post("/user/profile/campaign_wins", data, (Data.IOResponse response) => {
                this.missionWins = missionWins;
            });
        }

        public void UpdateCoinCount(int coinCount)
        {
            JSONObject data = new JSONObject();
            data.AddField("coin_count", coinCount);
            APIController.instance.Post("/user/profile/coin_count", data, (Data.IOResponse response) => {
                this.coinCount = coinCount;
            });
        }

        public void UpdateTroops(string troops)
        {
            JSONObject data = new JSONObject();
            data.AddField("troops", troops);
            APIController.instance.Post("/user/profile/troops", data, (Data.IOResponse response) => {
                this.troops = troops;
            });
        }

        /// <summary>
        /// The same object passed in is posted and then kept as itemLevels, so changing it later
        /// also changes the stored profile value. The daily reward and booster methods below do the
        /// same.
        /// </summary>
        public void UpdateItemLevels(JSONObject itemLevels)
        {
            JSONObject data = new JSONObject();
            data.AddField("item_levels", itemLevels);
            APIController.instance.Post("/user/profile/item_levels", data, (Data.IOResponse response) => {
                this.itemLevels = itemLevels;
            });
        }

        public void UpdateDailyRewards(JSONObject dailyRewards)
        {
            JSONObject data = new JSONObject();
            data.AddField("daily_rewards", dailyRewards);
            APIController.instance.Post("/user/profile/daily_rewards", data, (Data.IOResponse response) => {
                this.dailyRewards = dailyRewards;
            });
        }

        public void UpdateBoosterPacks(JSONObject boosterPacks)
        {
            JSONObject data = new JSONObject();
            // Booster packs are sent under the "booster_gifts" field and route, while the local
            // field is named boosterPacks.
            data.AddField("booster_gifts", boosterPacks);
            APIController.instance.Post("/user/profile/booster_gifts", data, (Data.IOResponse response) => {
                this.boosterPacks = boosterPacks;
            });
        }
    }

    #endregion

    #region Enumerations

    /// <summary>
    /// EASY is -1, so MEDIUM is 0 and is the value an unassigned DIFFICULTY field holds.
    /// </summary>
    public enum DIFFICULTY
    {
        EASY = -1,
        MEDIUM,
        HARD,
        NIGHTMARE,
    }

    public enum ENVIRONMENT
    {
        PRODUCTION = 0,
        DEVELOPMENT = 1,
    }
    #endregion

    #region Structures

    /// <summary>
    /// The result of a request: a success flag, error details, and possible text, JSON, texture,
    /// audio and header payloads. The profile callbacks above do not read it.
    /// </summary>
    public struct IOResponse
    {
        public bool success;
        public string message;
        public int errorCode;
        public Texture2D texture;
        public AudioClip audio;
        public string str;
        public JSONObject data;
        public Dictionary<string, List<string>> headers;
    }

    public enum MissionType
    {
        CAMPAIGN,
        BOSSES,
        CHALLENGES
    }

    public enum Direction
    {
        RIGHT = 0,
        LEFT = 1
    }

    public enum MultiplayerMode
    {
        NONE,
        LOCAL_WIFI,
        LOCAL_BLUETOOTH,
        ONLINE,
        NPC,
    }

    #endregion

    #region Item ids

    /// <summary>
    /// Names for scene item catalogue ids. Each value must equal the numeric "id" of the matching
    /// catalogue entry.
    /// </summary>
    public enum SceneItemIDs
    {
        SOLDIER = 56,
        OFFICER = 57,
        FLAMETHROWER = 60,
        SNIPER = 58,
        MACHINEGUNGUY = 59,
        ARTILLERY_CONTROLLER = 74,
        BUNKER = 75,
        SNIPER_TOWER = 90,
        PARATROOPER = 250,
        MINE = 251,
        STROMTROOPER = 255,
        BAZOOKA = 252,
        GRANADE = 195,
        GAS = 66,
        MASK = 68,
        USER_ARTILLERY = 76,
        ARTILLERY = 73,
        MG_TOWER = 115,
        AIRCRAFT = 141,
        GENERATOR = 211,
        MONEY_BONUS_ITEM = 153,
        JEEP = 259,
        M4_SHERMAN = 263,
    }

    /// <summary>
    /// COIN and XP are compared with parsed reward ids to decide which counts get scaled by
    /// rewardsMultiplier.
    /// </summary>
    public enum ResourceItemIDs
    {
        COIN = 148,
        FUEL = 257,
        COURAGE_POINTS = 151,
        RAGE_POINTS = 152,
        XP = 155,

        REAL_CASH = 274,
        CASH = 272,
    }

    public enum MarketIDs
    {
        UNIT_LIST = 159,
        TRUCK_LIST = 260,
        BOSS_LIST = 223,
        NPC_LIST = 265,
    }

    /// <summary>
    /// GetBoosterPack walks these values in ascending order, so adding or renumbering a member
    /// changes which packs a crate gives.
    /// </summary>
    public enum BoosterPackItemIDs
    {
        PRODUCTION_2X = 106,
        SHIELD = 107,
        ATTACK_2X = 108,
    }

    public enum TutorialIDs
    {
        TUTORIAL_INTRO = 112,
        DRAG_N_DROP = 117,
        TUTORIAL_SWIPE = 118,
    }

    public enum CampaignId
    {
        CAMPAIGN1 = 1,
        CAMPAIGN2 = 2,
        CAMPAIGN3 = 3,
    }

    public enum DailyRewardItemIDs
    {
        FOUR_HOUR_REWARD = 197,
    }

    public enum MiscIDs
    {
        DIALOGUES_PLAYER = 269,
        DIALOGUES_ENEMY = 271,
    }

    /// <summary>
    /// Catalogue ids of the shop listings.
    /// </summary>
    public enum ShopIDs
    {
        CASH_LIST = 285,
        GOLD_LIST = 286,
        CRATE_LIST = 287,
    }

    public enum CrateIDs
    {
        MILITARY_CRATE = 291,
        LEGENDARY_CRATE = 292,
    }

    #endregion Item ids

    #region Common enums

    /// <summary>
    /// Lifecycle states of a scene item.
    /// </summary>
    public enum State
    {
        ENTRY,
        IDLE,
        WALK,
        ATTACK,
        SHAKE,
        DESTROYED,
        SPECIAL
    }

    public enum SkinColor
    {
        YELLOW = 0,
        RED = 1,
        BLUE = 2,
    }

    #endregion
}
