/*
 * Static helpers shared across the game: JSON path lookups with defaults, Unity object and
 * coroutine utilities, stat scaling by level, time and text encoding conversions, and a network
 * check. Each Get* reader walks the same key path. Each falls back to its default when the start
 * object is null, has Count -1, or lacks any key on the path. Level values and boss lookups read
 * the Items singleton, which must be loaded first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using static Data;

public class Utils
{
	public static GameObject CreateInstance(GameObject original, GameObject parent, bool isActive)
	{
		// The copy is parented without keeping world position, so it takes the parent's local
		// space; a null parent throws.
		GameObject instance = GameObject.Instantiate(original, parent.transform, false);
		instance.SetActive(isActive);
		return instance;
	}

	// Without isActive, the copy keeps the original's active state.
	public static GameObject CreateInstance(GameObject original, GameObject parent)
	{
		return CreateInstance(original, parent, original.activeSelf);
	}

	public static JSONObject GetObject(JSONObject data, List<string> path, JSONObject def = null)
	{
		if (data == null) return def;
		// A Count of -1 marks an object with no child list, and lookups on it return the default.
		if (data.Count == -1) return def;

		// Each path element descends one level, and an empty path returns the start object itself;
		// for example, ["unit","hp"] reads data.unit.hp.
		foreach (string element in path)
		{
			if (data.keys.Contains(element))
			{
				data = data.GetField(element);
			}
			else
			{
				return def;
			}
		}

		return data;
	}

	public static bool GetBool(JSONObject data, List<string> path, bool def = false)
	{
		if (data == null) return def;
		if (data.Count == -1) return def;

		foreach (string element in path)
		{
			if (data.keys.Contains(element))
			{
				data = data.GetField(element);
			}
			else
			{
				return def;
			}
		}

		// Only a number whose integer part is 1 reads as true: 1.9 truncates to 1 and gives true,
		// while 2 gives false.
		return (int)data.n == 1;
	}

	public static int GetInt(JSONObject data, List<string> path, int def = 0)
	{
		if (data == null) return def;
		if (data.Count == -1) return def;

		foreach (string element in path)
		{
			if (data.keys.Contains(element))
			{
				data = data.GetField(element);
			}
			else
			{
				return def;
			}
		}

		// The cast truncates toward zero, so 2.7 gives 2 and -2.7 gives -2.
		return (int)data.n;
	}

	public static float GetFloat(JSONObject data, List<string> path, float def = 0f)
	{
		if (data == null) return def;
		if (data.Count == -1) return def;

		foreach (string element in path)
		{
			if (data.keys.Contains(element))
			{
				data = data.GetField(element);
			}
			else
			{
				return def;
			}
		}

		return data.n;
	}

	public static string GetString(JSONObject data, List<string> path, string def = null)
	{
		if (data == null) return def;
		if (data.Count == -1) return def;

		foreach (string element in path)
		{
			if (data.keys.Contains(element))
			{
				data = data.GetField(element);
			}
			else
			{
				return def;
			}
		}

		return data.str;
	}

	public static IEnumerator WaitForRealTime(float delay)
	{
		float pauseEndTime = Time.realtimeSinceStartup + delay;
		// Uses real time, so the wait still ends when Time.timeScale is 0.
		while (Time.realtimeSinceStartup < pauseEndTime)
		{
			yield return 0;
		}
	}

	public static void ClearAllChildren(Transform parent)
	{
		// Destroy takes effect after the frame, so the loop sees every child, and they are still
		// present right after this returns.
		foreach (Transform child in parent)
		{
			GameObject.Destroy(child.gameObject);
		}
	}

	public static float GetLevelItemValue(SceneItemData sceneItemData, int level, bool isBossItem, ConfigurationItemComponentCtrl.Type type)
	{
		float minValue = 0;
		float maxValue = 0;

		// Any other type leaves both bounds at 0, giving 0; for SPEED both bounds are equal, so
		// the value is the same at every level.
		if(type == ConfigurationItemComponentCtrl.Type.DAMAGE)
		{
			minValue = sceneItemData.hitPoints;
			maxValue = sceneItemData.hitPointsMax;
		}
		else if (type == ConfigurationItemComponentCtrl.Type.RANGE)
		{
			minValue = sceneItemData.attackRange;
			maxValue = sceneItemData.attackRangeMax;
		}
		else if (type == ConfigurationItemComponentCtrl.Type.HEALTH)
		{
			minValue = sceneItemData.healthPoints;
			maxValue = sceneItemData.healthPointsMax;
		}
		else if (type == ConfigurationItemComponentCtrl.Type.SPEED)
		{
			minValue = sceneItemData.speed;
			maxValue = sceneItemData.speed;
		}

		// Boss levels count from 1 and unit levels from 0. Example: health from 100 to 200 with 5
		// unit levels at level 2 gives 100 + 2 * (100 / 5) = 140.
		int levelIndex = isBossItem ? level - 1 : level;
		int levelsCount = isBossItem ? Items.instance.GetBossLevels().Count : Items.instance.GetUnitLevels().Count;

		return minValue + (levelIndex * ((maxValue - minValue) / levelsCount));
	}

	/// <summary>
	/// Compares down to the second, ignoring milliseconds and DateTimeKind.
	/// </summary>
	public static bool IsDateTimeEquals(DateTime dt1, DateTime dt2)
	{
		return dt1.Year == dt2.Year &&
					 dt1.Month == dt2.Month &&
					 dt1.Day == dt2.Day &&
					 dt1.Hour == dt2.Hour &&
					 dt1.Minute == dt2.Minute &&
					 dt1.Second == dt2.Second;
	}

	/// <summary>
	/// ASCII turns characters above 127 into '?', so non-ASCII text does not survive a round trip.
	/// </summary>
	public static byte[] GetBytesFromString(string data)
	{
		return Encoding.ASCII.GetBytes(data);
	}

	public static string GetStringFromBytes(byte[] data)
	{
		return Encoding.ASCII.GetString(data);
	}

	public static int GetEpochTime()
	{
		System.DateTime epochStart = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
		// Whole seconds since the Unix epoch in UTC, truncated and cast to int.
		return (int)(System.DateTime.UtcNow - epochStart).TotalSeconds;
	}

	public static string GetDeviceUniqueID()
	{
		return SystemInfo.deviceUniqueIdentifier;
	}

	public static int GetBossItemFromUnit(int unitId)
	{
		// Scans the items of BOSS_LIST and returns the first boss whose linkedUnit
		// matches, or -1 if none matches.
		MarketItemData bossesMarketItem = Items.instance.GetMarketItem((int)MarketIDs.BOSS_LIST);
		int[] bossesItems = bossesMarketItem.GetItems();

		foreach(int bossItemId in bossesItems)
		{
			BossItemData bossItem = Items.instance.GetBossItem(bossItemId);
			if(bossItem.linkedUnit == unitId)
			{
				return bossItemId;
			}
		}

		return -1;
	}

	public static bool IsNetworkConnected()
	{
		return Application.internetReachability != NetworkReachability.NotReachable;
	}
}
