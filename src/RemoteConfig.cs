/*
 * Holds tuning defaults: the pause before popup ads after a reward ad, the level value and the
 * online multiplayer flag. The constructor publishes itself as instance, keeps the callback and
 * runs Init, which builds a defaults table from these fields, logs and starts FetchDataAsync.
 * FetchComplete only logs how a fetch task ended.
 */
using System.Collections.Generic;
using UnityEngine;

public class RemoteConfig
{
    public static RemoteConfig instance;

    public float nonRewardAdTimePeriod = 140; //2 min 20 sec is to not execute popup ad when reward ad was watched
    public float levelValue = 100; //100 - normal distribution of levels, decrease it to make unit costs higher
    public bool onlineMultiplayerEnabled;

    System.Action callback;

    public RemoteConfig(System.Action callback)
    {
        instance = this;
        this.callback = callback;
        Init();
    }

    public void Init()
    {
        Dictionary<string, object> defaults = new Dictionary<string, object>
        {
            { "non_reward_ad_time_period", nonRewardAdTimePeriod },
            { "online_multiplayer_enabled", onlineMultiplayerEnabled },
            { "level_value", levelValue }
        };

        Debug.Log("RemoteConfig configured and ready!");

        FetchDataAsync();
    }

    public System.Threading.Tasks.Task FetchDataAsync()
    {
        Debug.Log("RemoteConfig fetching data...");
        return null;
    }

    /// <summary>
    /// Checks cancel and fault first because a canceled or faulted Task also reports IsCompleted as
    /// true.
    /// </summary>
    void FetchComplete(System.Threading.Tasks.Task fetchTask)
    {
        if (fetchTask.IsCanceled)
        {
            Debug.Log("Fetch canceled.");
        }
        else if (fetchTask.IsFaulted)
        {
            Debug.Log("Fetch encountered an error.");
        }
        else if (fetchTask.IsCompleted)
        {
            Debug.Log("Fetch completed successfully!");
        }
    }

    public void RefreshConfigs()
    {
    }
}
