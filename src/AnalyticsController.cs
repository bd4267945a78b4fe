/*
 * Sends named custom events to Unity Analytics, except in development builds where tracking is
 * skipped.
 */
using UnityEngine;
using UnityEngine.Analytics;
using static Data;

public class AnalyticsController : MonoBehaviour {

	public static AnalyticsController instance;

	void Awake () {
		instance = this;
	}
	
	public void Track (string eventName) 
    {
        if(__Config.env == ENVIRONMENT.DEVELOPMENT) return;

        Analytics.CustomEvent(eventName);
    }
}
