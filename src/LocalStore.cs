/*
 * Keeps the player's progress in PlayerPrefs under string keys and mirrors some keys into typed
 * properties and JSON blocks for cloud saves. Property setters and Set* methods write the pref at
 * once, then call OnChangedUserData to request a cloud save, unless isLoadingUser is set.
 * LoadUserData fills the properties from PlayerPrefs, GetUserData packs the profile into one JSON
 * object, and SetUserData unpacks such an object back into prefs. Many id lists and defaults come
 * from Items.instance, so that catalog must be ready before these methods run.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System;
using static Data;
using UnityEngine.Events;

public class LocalStore
{
    /// <summary>
    /// Set by the constructor; IsTutorialTooltipPlayed reads through this static rather than
    /// through this.
    /// </summary>
    public static LocalStore instance;
    public string nickname { get { return _nickname; } set { _nickname = value;
            SetData("nickname", nickname);
            if (!isLoadingUser)
                OnChangedUserData();
        } }
    public int campaignWins { get { return _campaignWins; } set { _campaignWins = value;
            SetData("campaign_wins", value);
            if (!isLoadingUser)
                OnChangedUserData();
        } }
    /// <summary>
    /// While true, setters and Set* methods still write PlayerPrefs but skip OnChangedUserData, so
    /// a bulk load or reset does not request one cloud save per field.
    /// </summary>
    public bool isLoadingUser;
    public bool isSoundEffectsOn { get { return _isSoundEffectsOn; } set { _isSoundEffectsOn = value;
            SetData("is_sound_effects_on", value);
        } }
    public bool isMusicOn { get { return _isMusicOn; } set { _isMusicOn = value;
            SetData("is_music_on", value);
        } }
    public bool popAdsRemoved;
    /// <summary>
    /// Not stored in prefs; the xp setter derives it, and each set refreshes the main menu profile
    /// when that window exists.
    /// </summary>
    public int currentRank { get { return _currentRank; } set { _currentRank = value; 
            if (MainMenuWindowCtrl.instance != null)
                MainMenuWindowCtrl.instance.RefreshUserProfile();
        } }

    public UserData user;
    string defaultName = "Player";
    string _nickname;
    int _campaignWins;
    bool _isSoundEffectsOn;
    bool _isMusicOn;
    int _currentRank;

    public UnityAction OnChangeXPCountEvent; //callback for changing global resource - XP
    /// <summary>
    /// Negative values are clamped to 0 before storing, so xp is never below 0; each set also
    /// recomputes currentRank from Items and fires OnChangeXPCountEvent after the save request.
    /// </summary>
    public int xp
    {
        get { return _xp; }
        set
        {
            if (value < 0)
                value = 0;
            _xp = value;
            SetData("xp", value);
            if (!isLoadingUser)
                OnChangedUserData();

            currentRank = Items.instance.GetPlayerRankFromXP(_xp);
            if (OnChangeXPCountEvent != null)
                OnChangeXPCountEvent();
        }
    }
    int _xp;

    public UnityAction OnChangeCashCountEvent; //callback for changing global resource - Cash
    public int cashCount
    {
        get { return _cashCount; }
        set
        {
            // A negative value is clamped to 0 only if a cash_count is already stored; with no
            // stored value, -1 passes through as a sentinel. Example: on first launch LoadUserData
            // reads -1 from the empty pref, the setter keeps it, and LoadUserData then replaces it
            // with the catalog's initial count.
            if (value < 0 && GetDataInt("cash_count", -1) != -1)
                value = 0;
            _cashCount = value;
            SetData("cash_count", value);
            if (!isLoadingUser)
                OnChangedUserData();

            if (OnChangeCashCountEvent != null)
                OnChangeCashCountEvent();
        }
    }
    int _cashCount;

    public UnityAction OnChangeCoinCountEvent; //callback for changing global resource - Coins
    public int coinCount
    {
        get { return _coinCount; }
        set
        {
            // Same sentinel rule as cashCount: -1 survives only while no coin_count is stored.
            if (value < 0 && GetDataInt("coin_count", -1) != -1)
                value = 0;
            _coinCount = value;
            SetData("coin_count", value);
            if (!isLoadingUser)
                OnChangedUserData();

            if (OnChangeCoinCountEvent != null)
                OnChangeCoinCountEvent();
        }
    }
    int _coinCount;

    public UnityAction OnChangeFuelCountEvent; //callback for changing global resource - Fuel
    public int fuelCount
    {
        get { return _fuelCount; }
        set
        {
            // Same sentinel rule as cashCount: -1 survives only while no fuel_count is stored.
            if (value < 0 && GetDataInt("fuel_count", -1) != -1)
                value = 0;
            _fuelCount = value;
            SetData("fuel_count", value);
            if (!isLoadingUser)
                OnChangedUserData();

            if (OnChangeFuelCountEvent != null)
                OnChangeFuelCountEvent();
        }
    }
    int _fuelCount;

    /// <summary>
    /// Overwrites the static instance, so creating a second LocalStore redirects every caller to
    /// the newer one.
    /// </summary>
    public LocalStore()
    {
        instance = this;
    }

    /// <summary>
    /// Reads every value from PlayerPrefs; the data argument is only logged. Missing keys come back
    /// as -1 or null and are replaced by defaults once all fields are read. The callback runs
    /// before isLoadingUser is cleared, so changes it makes are stored but request no cloud save.
    /// </summary>
    public void LoadUserData(string data, Action callback)
    {
        isLoadingUser = true;

        nickname = GetDataString("nickname", null);
        xp = GetDataInt("xp", -1);
        currentRank = Items.instance.GetPlayerRankFromXP(xp);
        cashCount = GetDataInt("cash_count", -1);
        coinCount = GetDataInt("coin_count", -1);
        fuelCount = GetDataInt("fuel_count", -1);
        campaignWins = GetDataInt("campaign_wins", -1);
        int easyWins = GetDataInt("mission_wins_easy_1", -1); //put here all campaign wins on easy level
        // Moves wins counted under mission_wins_easy_1: if that counter is higher, it becomes
        // campaign_wins and is set back to -1 so later loads do not repeat the move. Example:
        // campaign_wins missing (-1) and easy wins 5 give campaignWins 5.
        if (easyWins > campaignWins)
        {
            SetData("campaign_wins", easyWins);
            SetData("mission_wins_easy_1", -1); //reset counter of easy mode
            campaignWins = easyWins;
        }
        Debug.Log("campaign_wins:" + campaignWins.ToString());
        isSoundEffectsOn = GetDataBool("is_sound_effects_on", true);
        isMusicOn = GetDataBool("is_music_on", true);
        popAdsRemoved = GetDataBool("popupads_removed", false);

        if (string.IsNullOrEmpty(nickname))
            nickname = defaultName;
        if (xp == -1)
            xp = 0;
        if (cashCount == -1)
        {
            // The catalog's initialCount for CASH seeds cash; COIN and FUEL below
            // seed coins and fuel the same way.
            ResourceItemData cashData = Items.instance.GetResourceItem((int)ResourceItemIDs.CASH);
            cashCount = cashData.initialCount;
        }
        if (coinCount == -1)
        {
            ResourceItemData coinsData = Items.instance.GetResourceItem((int)ResourceItemIDs.COIN);
            coinCount = coinsData.initialCount;
        }
        if (fuelCount == -1)
        {
            ResourceItemData fuelData = Items.instance.GetResourceItem((int)ResourceItemIDs.FUEL);
            fuelCount = fuelData.initialCount;
        }
        if (campaignWins == -1) campaignWins = 0;

        Debug.Log("UserData: " + data);

        // Runs after the defaults are applied, so the deck logic works on a complete profile.
        InitDeck();

        if (callback != null)
            callback();

        isLoadingUser = false;
    }

    public void SetData(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
    }
    public void SetData(string key, float value)
    {
        PlayerPrefs.SetFloat(key, value);
    }
    public void SetData(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
    }
    public void SetData(string key, bool value)
    {
        PlayerPrefs.SetInt(key, value ? 1 : 0);
    }

    public int GetDataInt(string key, int def)
    {
        return PlayerPrefs.GetInt(key, def);
    }
    public float GetDataFloat(string key, float def)
    {
        return PlayerPrefs.GetFloat(key, def);
    }
    public string GetDataString(string key, string def)
    {
        return PlayerPrefs.GetString(key, def);
    }
    /// <summary>
    /// Bools are stored as ints 1 or 0; an absent key returns def, and any stored value other than
    /// 1 reads as false.
    /// </summary>
    public bool GetDataBool(string key, bool def)
    {
        int check = PlayerPrefs.GetInt(key, -1);
        if (check == -1)
            return def;
        return (check == 1);
    }

    /// <summary>
    /// Tutorial flags live under tutorial_&lt;id&gt;; a missing key counts as not played.
    /// </summary>
    public bool IsTutorialPlayed(int tutorialId)
    {
        string key = "tutorial_" + tutorialId.ToString();
        return GetDataInt(key, 0) == 1;
    }
    public void MarkTutorialAsPlayed(int tutorialId)
    {
        string key = "tutorial_" + tutorialId.ToString();
        SetData(key, 1);
    }
    public void MarkTutorialAsNotPlayed(int tutorialId)
    {
        string key = "tutorial_" + tutorialId.ToString();
        SetData(key, 0);
    }

    #region Troops
    /// <summary>
    /// A missing level is written as 0 on first read, which can also request a cloud save. Troops
    /// and trucks share the item_level_ key prefix.
    /// </summary>
    public int GetItemLevel(int itemId)
    {
        string key = "item_level_" + itemId.ToString();
        int level = GetDataInt(key, -1);
        if (level == -1)
        {
            SetItemLevel(itemId, 0);
            return 0;
        }
        return level;
    }
    public void SetItemLevel(int itemId, int level)
    {
        string key = "item_level_" + itemId.ToString();
        SetData(key, level);

        if (!isLoadingUser)
            OnChangedUserData();
    }

    /// <summary>
    /// Unhires every troop in UNIT_LIST except the mask, then zeroes their levels, then clears the
    /// deck string; the clear is needed because HireTroop(false) does not take a troop out of the
    /// deck.
    /// </summary>
    public void ResetAllTroopsData()
    {
        int[] allTroops = Items.instance.GetMarketItem((int)MarketIDs.UNIT_LIST).GetItems();
        for (int n = 0; n < allTroops.Length; n++)
        {
            int itemId = allTroops[n];
            if (itemId == (int)SceneItemIDs.MASK)
                continue;
            
            HireTroop(itemId, false);
        }
        for (int n = 0; n < allTroops.Length; n++)
        {
            int itemId = allTroops[n];
            if (itemId == (int)SceneItemIDs.MASK)
                continue;
            
            SetItemLevel(itemId, 0);
        }

        SetData("troops", "");
    }
    /// <summary>
    /// Returns {"hired_data":{"&lt;id&gt;":0|1}, "levels":{"item_level_&lt;id&gt;":n},
    /// "deck":"&lt;csv&gt;"}, the shape SetAllTroopsData reads back. The mask is left out, as in
    /// every troop loop in this class.
    /// </summary>
    public JSONObject GetAllTroopsData()
    {
        JSONObject json = new JSONObject();

        //hired data
        int[] allTroops = Items.instance.GetMarketItem((int)MarketIDs.UNIT_LIST).GetItems();
        JSONObject hiredData = new JSONObject();
        for (int n = 0; n < allTroops.Length; n++)
        {
            int itemId = allTroops[n];
            
            if (itemId == (int)SceneItemIDs.MASK)
                continue;
            
            hiredData.AddField(itemId.ToString(), IsTroopHired(itemId) ? 1 : 0);
        }

        //levels
        JSONObject levels = new JSONObject();
        for (int n = 0; n < allTroops.Length; n++)
        {
            int itemId = allTroops[n];
            
            if (itemId == (int)SceneItemIDs.MASK)
                continue;
            
            //{"item_level_1": 1}
            string levelKey = "item_level_" + itemId.ToString();
            levels.AddField(levelKey, GetItemLevel(itemId));
        }

        json.AddField("hired_data", hiredData);
        json.AddField("levels", levels);

        string data = GetDataString("troops", "");
        json.AddField("deck", data);

        return json;
    }
    public void SetAllTroopsData(JSONObject data)
    {
        if (data == null)
            return;

        //hired data and levels
        int[] allTroops = Items.instance.GetMarketItem((int)MarketIDs.UNIT_LIST).GetItems();

        JSONObject hiredData = data["hired_data"];
        for (int n = 0; n < allTroops.Length; n++)
        {
            int itemId = allTroops[n];
            
            if (itemId == (int)SceneItemIDs.MASK)
                continue;
                
            // A troop counts as hired only if its id key is present and equals 1; ids absent from
            // the data end up unhired.
            bool hired = hiredData.keys.Contains(itemId.ToString()) && (int)hiredData[itemId.ToString()].i == 1;
            HireTroop(itemId, hired);
        }

        JSONObject levels = data["levels"];
        for (int n = 0; n < allTroops.Length; n++)
        {
            int itemId = allTroops[n];
            
            if (itemId == (int)SceneItemIDs.MASK)
                continue;
            
            string levelKey = "item_level_" + itemId.ToString();
            SetItemLevel(itemId, Utils.GetInt(levels, new List<string> { levelKey }, 0));
        }

        // Written after the hiring loop so the saved deck string replaces whatever HireTroop(true)
        // appended through AddToDeck.
        string stringData = data["deck"].str;
        SetData("troops", stringData);
    }
    #endregion

    #region Boss
    /// <summary>
    /// Bosses default to level 1, not 0; a missing key is written on first read.
    /// </summary>
    public int GetBossLevel(int itemId)
    {
        string key = "boss_level_" + itemId.ToString();
        int level = GetDataInt(key, -1);
        if (level == -1)
        {
            SetBossLevel(itemId, 1);
            return 1;
        }
        return level;
    }
    public void SetBossLevel(int itemId, int level)
    {
        string key = "boss_level_" + itemId.ToString();
        SetData(key, level);

        if (!isLoadingUser)
            OnChangedUserData();
    }

    public void ResetAllBossData()
    {
        MarketItemData market = Items.instance.GetMarketItem((int)MarketIDs.BOSS_LIST);
        foreach (KeyValuePair<int, int> boss in market.items)
        {
            int itemId = boss.Key;
            SetBossLevel(itemId, 1);
        }
    }
    public JSONObject GetAllBossData()
    {
        JSONObject json = new JSONObject();

        MarketItemData market = Items.instance.GetMarketItem((int)MarketIDs.BOSS_LIST);
        foreach (KeyValuePair<int, int> boss in market.items)
        {
            //{"boss_level_1": 1}
            int itemId = boss.Key;
            int level = GetBossLevel(itemId);
            string levelKey = "boss_level_" + itemId.ToString();
            json.AddField(levelKey, level);
        }

        return json;
    }
    /// <summary>
    /// Copies each key and integer value verbatim into PlayerPrefs, so keys must already be the
    /// boss_level_&lt;id&gt; names that GetAllBossData produces; bosses absent from the data keep
    /// their current level.
    /// </summary>
    public void SetAllBossData(JSONObject data)
    {
        if (data == null)
            return;
        foreach (string key in data.keys)
        {
            SetData(key, (int)data[key].i);
        }
    }
    #endregion

    #region Fuel
    /// <summary>
    /// Stores the start moment as now minus elapsedTime seconds, so progress already made carries
    /// over. Example: StartFuelProduction(30), then 60 seconds later GetFuelProductionTime returns
    /// 90.
    /// </summary>
    public void StartFuelProduction(int elapsedTime)
    {
        DateTime dt = DateTime.Now;
        dt = dt.Subtract(TimeSpan.FromSeconds(elapsedTime));

        // Saved as a local, culture-independent DateTime string and read back with
        // DateTime.TryParse.
        SetData("fuel_production_start_time", dt.ToString("s"));
        if (!isLoadingUser)
            OnChangedUserData();
    }
    public int GetFuelProductionTime()
    {
        DateTime dt;
        string key = "fuel_production_start_time";
        string dtString = GetDataString(key, "");
        int result = 0;
        // An absent or unparsable start time gives 0 seconds.
        if (DateTime.TryParse(dtString, out dt))
        {
            result = (int)DateTime.Now.Subtract(dt).TotalSeconds;
        }
        return result;
    }
    #endregion

    #region Daily Awards
    public void SetRewardCollected(int rewardId)
    {
        SetRewardCollected(rewardId, DateTime.Now);
    }
    /// <summary>
    /// Collection times are stored as DateTime strings under daily_reward_&lt;id&gt;.
    /// </summary>
    public void SetRewardCollected(int rewardId, DateTime dateTime)
    {
        string key = "daily_reward_" + rewardId.ToString();
        SetData(key, dateTime.ToString("s"));

        if (!isLoadingUser)
            OnChangedUserData();
    }
    public DateTime GetLastCollectedTimeOfReward(int rewardId)
    {
        string key = "daily_reward_" + rewardId.ToString();
        DateTime dt;
        // With no parsable time stored, one is built from now and the reward's time in seconds,
        // split into hours, minutes and seconds; for example 5400 splits into h 1, m 30, s 0.
        if (!DateTime.TryParse(GetDataString(key, ""), out dt))
        {
            dt = DateTime.Now;
            DailyRewardItemData rewardItem = Items.instance.GetDailyRewardItem(rewardId);
            int h = rewardItem.time / 3600;
            int m = (rewardItem.time % 3600) / 60;
            int s = (rewardItem.time % 3600) % 60;
            dt = dt.Add(new TimeSpan(-h, -m, -s + 10)); //10 sec is to load main menu and notification will appear in a second
        }
        return dt;
    }
    public JSONObject GetDailyRewardsData()
    {
        JSONObject json = new JSONObject();
        foreach (DailyRewardItemData data in Items.instance.GetAllDailyRewards())
        {
            string key = "daily_reward_" + data.itemId.ToString();
            json.AddField(key, GetDataString(key, ""));
        }
        return json;
    }
    /// <summary>
    /// DateTime.MinValue marks every reward as collected at the earliest possible time.
    /// </summary>
    public void ResetAllDailyRewardsData()
    {
        foreach (DailyRewardItemData data in Items.instance.GetAllDailyRewards())
        {
            SetRewardCollected(data.itemId, DateTime.MinValue);
        }
    }
    /// <summary>
    /// Null data resets all rewards as ResetAllDailyRewardsData does; otherwise each key's string
    /// is copied verbatim into PlayerPrefs.
    /// </summary>
    public void SetDailyRewardsFromData(JSONObject data)
    {
        if (data == null)
        {
            foreach (DailyRewardItemData reward in Items.instance.GetAllDailyRewards())
            {
                SetRewardCollected(reward.itemId, DateTime.MinValue);
            }
            return;
        }
        foreach (string key in data.keys)
        {
            SetData(key, data[key].str);
        }
    }
    #endregion

    #region Booster Gifts
    public void SetBoosterGift(int itemId, int count)
    {
        string key = "booster_" + itemId.ToString();
        SetData(key, count);

        if (!isLoadingUser)
            OnChangedUserData();
    }
    /// <summary>
    /// Adds count to the value stored under booster_&lt;id&gt;, starting from 0 when nothing is
    /// stored.
    /// </summary>
    public void AddBoosterGift(int itemId, int count)
    {
        string key = "booster_" + itemId.ToString();
        int giftCount = GetBoosterGiftCount(itemId) + count;
        SetData(key, giftCount);

        if (!isLoadingUser)
            OnChangedUserData();
    }
    /// <summary>
    /// Consumes one gift; the stored count never drops below 0.
    /// </summary>
    public void UseBoosterGift(int itemId)
    {
        string key = "booster_" + itemId.ToString();
        int giftCount = GetBoosterGiftCount(itemId);
        giftCount--;
        if (giftCount < 0) giftCount = 0;
        SetData(key, giftCount);

        if (!isLoadingUser)
            OnChangedUserData();
    }
    public void ResetAllBoosterGifts()
    {
        foreach (BoosterPackItemData data in Items.instance.GetAllBoosterPackItems())
        {
            SetBoosterGift(data.itemId, 0);
        }
    }
    public int GetBoosterGiftCount(int itemId)
    {
        string key = "booster_" + itemId.ToString();
        return GetDataInt(key, 0);
    }
    public JSONObject GetBoosterGiftsData()
    {
        JSONObject json = new JSONObject();
        foreach (BoosterPackItemData data in Items.instance.GetAllBoosterPackItems())
        {
            string key = "booster_" + data.itemId.ToString();
            json.AddField(key, GetDataInt(key, 0));
        }
        return json;
    }
    /// <summary>
    /// Null data zeroes every booster; otherwise keys and integer values are copied verbatim.
    /// </summary>
    public void SetBoosterFromData(JSONObject data)
    {
        if (data == null)
        {
            foreach (BoosterPackItemData boosterPack in Items.instance.GetAllBoosterPackItems())
            {
                SetBoosterGift(boosterPack.itemId, 0);
            }
            return;
        }
        foreach (string key in data.keys)
        {
            SetData(key, (int)data[key].i);
        }
    }
    #endregion

    #region Deck and hiring
    /// <summary>
    /// With no deck stored, fills the deck from unlocked units; AddToDeck lets in only hired or
    /// free ones up to the slot limit. For an existing deck without the
    /// checked_and_updated_for_old_users flag, it hires every unlocked unit once, which also adds
    /// them to the deck. Both branches set the flag, so the second branch runs at most once per
    /// stored profile.
    /// </summary>
    public void InitDeck()
    {
        //cheching and updating for old users  (future users will be ignored)
        string existingDeck = GetDataString("troops", null);
        if (string.IsNullOrEmpty(existingDeck))
        {
            //very first start
            foreach (int itemId in Items.instance.GetUnlockedUnits())
            {
                if (itemId != (int)SceneItemIDs.MASK)
                    AddToDeck(itemId);
            }
            SetData("checked_and_updated_for_old_users", true);
        }
        else if (!GetDataBool("checked_and_updated_for_old_users", false))
        {
            //starts only once on update
            foreach (int itemId in Items.instance.GetUnlockedUnits())
            {
                if (itemId != (int)SceneItemIDs.MASK)
                    HireTroop(itemId, true); //so all old users get their troops category unlocked
            }
            SetData("checked_and_updated_for_old_users", true);
            Debug.Log("checked_and_updated_for_old_users");
        }
    }
    /// <summary>
    /// Parses the comma-separated deck string; int.Parse throws on a malformed entry. The result
    /// follows UNIT_LIST's order, holds each id at most once and drops ids not in that market.
    /// Example: stored "7,3" with market order 3, 5, 7 returns [3, 7].
    /// </summary>
    public List<int> GetDeck()
    {
        List<int> deck = new List<int>();
        string stringData = GetDataString("troops", null);
        if (!string.IsNullOrEmpty(stringData))
        {
            string[] idsArray = stringData.Split(',');
            foreach (string strId in idsArray)
            {
                int itemId = int.Parse(strId);
                deck.Add(itemId);
            }
        }

        //sorting deck array before return (because the sequence of crew placing could have chaned by developer)
        List<int> sortedDeck = new List<int>();
        foreach (int itemId in Items.instance.GetMarketItem((int)MarketIDs.UNIT_LIST).GetItems())
        {
            if (deck.Contains(itemId))
                sortedDeck.Add(itemId);
        }
        return sortedDeck;
    }
    /// <summary>
    /// Adds only if the troop is unlocked, hired, not yet present and a slot is free. Example: with
    /// troopsSlots 4 and four ids already stored, the call returns without change.
    /// </summary>
    public void AddToDeck(int itemId)
    {
        //check if exists
        if (!IsTroopUnlocked(itemId))
            return;

        //check if hired
        if (!IsTroopHired(itemId))
            return;

        //check slots
        List<int> deck = GetDeck();
        if (deck.Count >= Items.instance.troopsSlots)
            return;

        //alter
        if (!deck.Contains(itemId))
        {
            deck.Add(itemId);
            string stringDeck = string.Join(",", deck.Select(i => i.ToString()).ToArray());
            SetData("troops", stringDeck);

            if (!isLoadingUser)
                OnChangedUserData();
        }
    }
    /// <summary>
    /// Removing an id not in the deck changes nothing and requests no save.
    /// </summary>
    public void RemoveFromDeck(int itemId)
    {
        List<int> deck = GetDeck();
        if (deck.Contains(itemId))
        {
            deck.Remove(itemId);
            string stringDeck = string.Join(",", deck.Select(i => i.ToString()).ToArray());
            SetData("troops", stringDeck);

            if (!isLoadingUser)
                OnChangedUserData();
        }
    }
    public bool IsTroopUnlocked(int itemId)
    {
        return Items.instance.GetUnlockedUnits().Contains(itemId);
    }
    public bool IsTruckUnlocked(int itemId)
    {
        return Items.instance.GetUnlockedTrucks().Contains(itemId);
    }

    /// <summary>
    /// A troop whose hireCost is null counts as hired for everyone; otherwise the
    /// troop_hired_&lt;id&gt; flag decides.
    /// </summary>
    public bool IsTroopHired(int itemId)
    {
        SceneItemData sceneItemData = Items.instance.GetSceneItemById(itemId);
        //if fee is not set - it means it is free for all
        if (sceneItemData.hireCost == null)
            return true;

        return GetDataBool("troop_hired_" + itemId, false);
    }
    /// <summary>
    /// Hiring also tries to add the troop to the deck; unhiring leaves the deck as it is.
    /// </summary>
    public void HireTroop(int itemId, bool isTrue)
    {
        SetData("troop_hired_" + itemId, isTrue);

        if (isTrue)
            AddToDeck(itemId); //add to deck

        if (!isLoadingUser)
            OnChangedUserData();
    }
    /// <summary>
    /// Runs only with the in-house server enabled and outside a load. Pushes the deck string to
    /// user, then stops any pending update coroutine before starting a new one, so at most one is
    /// queued on Main.instance.
    /// </summary>
    public void UpdateTroopsToServer()
    {
        if (!__Config.inHouseServerEnabled)
            return;

        if (isLoadingUser)
            return;

        string userTroops = GetDataString("troops", null);
        user.UpdateTroops(userTroops);

        if (updateTroopsCoroutine != null)
            Main.instance.StopCoroutine(updateTroopsCoroutine);
        updateTroopsCoroutine = _UpdateTroopsToServer();
        Main.instance.StartCoroutine(updateTroopsCoroutine);
    }
    IEnumerator updateTroopsCoroutine;
    private IEnumerator _UpdateTroopsToServer()
    {
        yield return new WaitForSeconds(0.1f);
    }
    #endregion

    /// <summary>
    /// Deletes every PlayerPrefs key, including sound settings and tutorial flags, not only the
    /// fields this class loads.
    /// </summary>
    public static void ResetDatabase()
    {
        PlayerPrefs.DeleteAll();
    }

    /// <summary>
    /// Restores a new-user profile with isLoadingUser set, so none of the writes requests a cloud
    /// save. Fuel is set to a literal 20, while cash and coins come from the catalog. InitDeck runs
    /// after ResetAllTroopsData has cleared the deck, so it takes the first-start branch and
    /// rebuilds the deck.
    /// </summary>
    public void ResetLocalStore()
    {
        isLoadingUser = true;

        nickname = defaultName;
        xp = 0;
        fuelCount = 20; //default fuel for new user

        ResourceItemData cashData = Items.instance.GetResourceItem((int)ResourceItemIDs.CASH);
        cashCount = cashData.initialCount; //default cash for new user
        ResourceItemData coinsData = Items.instance.GetResourceItem((int)ResourceItemIDs.COIN);
        coinCount = coinsData.initialCount; //default coins for new user

        ResetAllDailyRewardsData();
        campaignWins = 0;
        ResetAllBossData();
        ResetAllTruckData();
        ResetAllTroopsData();
        ResetAllBoosterGifts();

        InitDeck();

        isLoadingUser = false;
    }

    /// <summary>
    /// Packs the profile into one JSON object whose keys match those SetUserData reads;
    /// fuel_production_start_time is added only when stored.
    /// </summary>
    public JSONObject GetUserData()
    {
        JSONObject userData = new JSONObject();

        userData.AddField("tutorial_tooltips", GetAllTutorialTooltipData());

        userData.AddField("nickname", nickname);
        userData.AddField("xp", xp);
        userData.AddField("fuel_count", fuelCount);
        string keyFuel = "fuel_production_start_time";
        string fuelDT = GetDataString(keyFuel, null);
        if (!string.IsNullOrEmpty(fuelDT))
            userData.AddField(keyFuel, fuelDT);
        userData.AddField("cash_count", cashCount);
        userData.AddField("coin_count", coinCount);
        userData.AddField("daily_rewards", GetDailyRewardsData());
        userData.AddField("campaign_wins", campaignWins);
        userData.AddField("boss_wins", GetAllBossData());
        userData.AddField("truck", GetAllTruckData());
        userData.AddField("troops_data", GetAllTroopsData());
        userData.AddField("booster_gifts", GetBoosterGiftsData());
        userData.AddField("popupads_removed", popAdsRemoved ? 1 : 0);

        return userData;
    }

    /// <summary>
    /// Unpacks an object from GetUserData: missing numbers arrive as -1 and get defaults at the
    /// end, and a missing fuel_count becomes 20. isLoadingUser is not set here, so each setter or
    /// Set* call may request its own cloud save.
    /// </summary>
    public void SetUserData(JSONObject data)
    {
        JSONObject jsonAllTutorialsData = Utils.GetObject(data, new List<string> { "tutorial_tooltips" }, null);
        SetAllTutorialTooltipData(jsonAllTutorialsData);

        nickname = Utils.GetString(data, new List<string> { "nickname" }, null);
        xp = Utils.GetInt(data, new List<string> { "xp" }, -1);
        fuelCount = Utils.GetInt(data, new List<string> { "fuel_count" }, 20);
        string keyFuel = "fuel_production_start_time";
        string fuelDT = Utils.GetString(data, new List<string> { keyFuel }, null);
        if (!string.IsNullOrEmpty(fuelDT))
            SetData(keyFuel, fuelDT);
        cashCount = Utils.GetInt(data, new List<string> { "cash_count" }, -1);
        if (cashCount == -1)
        {
            ResourceItemData cashData = Items.instance.GetResourceItem((int)ResourceItemIDs.CASH);
            cashCount = cashData.initialCount;//default cash for new user
        }
        coinCount = Utils.GetInt(data, new List<string> { "coin_count" }, -1);
        if (coinCount == -1)
        {
            ResourceItemData coinsData = Items.instance.GetResourceItem((int)ResourceItemIDs.COIN);
            coinCount = coinsData.initialCount;//default coins for new user
        }

        JSONObject dailyRewards = Utils.GetObject(data, new List<string> { "daily_rewards" }, null);
        SetDailyRewardsFromData(dailyRewards);

        campaignWins = Utils.GetInt(data, new List<string> { "campaign_wins" }, -1);

        JSONObject bossData = Utils.GetObject(data, new List<string> { "boss_wins" }, null);
        SetAllBossData(bossData);

        JSONObject truckData = Utils.GetObject(data, new List<string> { "truck" }, null);
        SetAllTruckData(truckData);

        JSONObject troopsData = Utils.GetObject(data, new List<string> { "troops_data" }, null);
        SetAllTroopsData(troopsData);

        JSONObject boosters = Utils.GetObject(data, new List<string> { "booster_gifts" }, null);
        SetBoosterFromData(boosters);

        // Stored explicitly because popAdsRemoved is a plain field whose assignment writes no
        // pref.
        popAdsRemoved = Utils.GetBool(data, new List<string> { "popupads_removed" }, false);
        SetData("popupads_removed", popAdsRemoved);

        if (string.IsNullOrEmpty(nickname))
            nickname = defaultName;
        if (xp == -1)
            xp = 0;
        if (cashCount == -1)
        {
            ResourceItemData cashData = Items.instance.GetResourceItem((int)ResourceItemIDs.CASH);
            cashCount = cashData.initialCount;
        }
        if (coinCount == -1)
        {
            ResourceItemData coinsData = Items.instance.GetResourceItem((int)ResourceItemIDs.COIN);
            coinCount = coinsData.initialCount;
        }
        if (fuelCount == -1)
        {
            ResourceItemData fuelData = Items.instance.GetResourceItem((int)ResourceItemIDs.FUEL);
            fuelCount = fuelData.initialCount;
        }
        if (campaignWins == -1) campaignWins = 0;
    }

    /// <summary>
    /// The single point where changes reach cloud saving; does nothing while no
    /// PlayServicesController exists.
    /// </summary>
    public void OnChangedUserData()
    {
        if (PlayServicesController.instance != null) 
            PlayServicesController.instance.SaveGameProgress();
    }

    /// <summary>
    /// Posts the id as gpg_uid to the /user/link_gpg endpoint through APIController.
    /// </summary>
    public void LinkWithGooglePlayGames(string gpgUserId)
    {
        JSONObject json = new JSONObject();
        json.AddField("gpg_uid", gpgUserId);
        APIController.instance.Post("/user/link_gpg", json, response =>
        {
            if (response.success)
            {

            }
            else
            {

            }
        });
    }

    #region Trucks
    public void SelectTruck(int itemId)
    {
        SetData("truck_id", itemId);
        if (!isLoadingUser)
            OnChangedUserData();
    }
    /// <summary>
    /// Returns the jeep when no truck is selected, which includes after ResetAllTruckData stores -1.
    /// </summary>
    public int GetSelectedTruck()
    {
        int selected = GetDataInt("truck_id", -1);
        if (selected == -1)
        {
            selected = (int)SceneItemIDs.JEEP;
        }
        return selected;
    }

    /// <summary>
    /// Trucks in TRUCK_LIST reuse the item_level_ keys, so their levels reset to 0 through
    /// SetItemLevel.
    /// </summary>
    public void ResetAllTruckData()
    {
        SetData("truck_id", -1);
        MarketItemData market = Items.instance.GetMarketItem((int)MarketIDs.TRUCK_LIST);
        int[] allTrucks = market.GetItems();
        foreach (int itemId in allTrucks)
        {
            SetItemLevel(itemId, 0);
        }
    }
    public JSONObject GetAllTruckData()
    {
        JSONObject json = new JSONObject();
        json.AddField("selected", GetSelectedTruck());

        JSONObject levels = new JSONObject();
        MarketItemData market = Items.instance.GetMarketItem((int)MarketIDs.TRUCK_LIST);
        int[] allTrucks = market.GetItems();
        foreach (int itemId in allTrucks)
        {
            string levelKey = "item_level_" + itemId.ToString();
            levels.AddField(levelKey, GetItemLevel(itemId));
        }
        json.AddField("levels", levels);

        return json;
    }
    public void SetAllTruckData(JSONObject data)
    {
        if (data == null)
            return;

        SelectTruck(Utils.GetInt(data, new List<string> { "selected" }, -1));
        foreach (int itemId in Items.instance.GetMarketItem((int)MarketIDs.TRUCK_LIST).GetItems())
        {
            string levelKey = "item_level_" + itemId.ToString();
            SetItemLevel(itemId, Utils.GetInt(data["levels"], new List<string> { levelKey }, 0));
        }
    }
    #endregion

    #region Tutorial Tooltips
    /// <summary>
    /// Only these ids travel with the cloud save; tooltips under other ids stay local.
    /// </summary>
    string[] tutorialToolTipKeys = new string[] {
        "campaign_button",
        "mission_play_button",
        "rate_button",
        "share_button",
        "units_button",
        "truck_button",
        "daily_rewards_button",
        "units_upgrade_button"
    };

    public void SetTutorialTooltipPlayed(string id)
    {
        SetData("tutorial_tooltip_" + id, 1);
        if (!isLoadingUser)
            OnChangedUserData();
    }
    public bool IsTutorialTooltipPlayed(string id)
    {
        return (instance.GetDataInt("tutorial_tooltip_" + id, 0) == 1);
    }
    /// <summary>
    /// Lists only played tooltips, each with value 1, matching what SetAllTutorialTooltipData
    /// expects.
    /// </summary>
    public JSONObject GetAllTutorialTooltipData()
    {
        JSONObject userData = new JSONObject();

        foreach (string key in tutorialToolTipKeys)
        {
            if (IsTutorialTooltipPlayed(key))
                userData.AddField(key, 1);
        }

        return userData;
    }
    /// <summary>
    /// Every known tooltip missing from the data is reset to not played; null data changes nothing.
    /// </summary>
    public void SetAllTutorialTooltipData(JSONObject data)
    {
        if (data == null)
            return;

        foreach (string tooltipKey in tutorialToolTipKeys)
        {
            if (data.keys != null && data.keys.Contains(tooltipKey))
            {
                SetData("tutorial_tooltip_" + tooltipKey, 1);
            }
            else
            {
                SetData("tutorial_tooltip_" + tooltipKey, 0);
            }
        }
    }
    #endregion

    #region Previous GPG Ids
    public string GetPreviousGPGId()
    {
        return GetDataString("previous_gpg_id", null);
    }
    public void SetPreviousGPGId(string gpgId)
    {
        SetData("previous_gpg_id", gpgId);
    }
    #endregion

    #region Pop Up Ads
    /// <summary>
    /// Sets both the field and the stored flag, then requests a save.
    /// </summary>
    public void RemovePopupAds()
    {
        popAdsRemoved = true;
        SetData("popupads_removed", true);
        if (!isLoadingUser)
            OnChangedUserData();
    }
    #endregion
}
