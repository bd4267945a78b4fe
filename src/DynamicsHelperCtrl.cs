/*
 * Adds optional scenery effects when a mission loads: recurring bird flocks, rain, or wind, and
 * distant smoke. Each effect is instantiated under the stage's art root and tracked so
 * UnloadMission can destroy it. Birds reschedule themselves through SceneController's time jobs.
 */
using System.Collections.Generic;
using UnityEngine;

public class DynamicsHelperCtrl : MonoBehaviour {

    public bool enableBirds;
    public bool enableRain;
    public bool enableWind;
    public bool enableDistantSmoke;

    public Transform[] smokePoints;

    private List<GameObject> instances;

    /// <summary>
    /// Needs SceneController and its stage, because every effect is parented to stage.Art.
    /// </summary>
    public void OnMissionLoaded()
    {
        if (SceneController.instance == null)
        {
            return;
        }
        if (SceneController.instance.stage == null)
        {
            return;
        }
        instances = new List<GameObject>();

        if (enableBirds)
        {
            StartBirdsFlying(true);
        }
        if (enableRain)
        {
            // Rain starts with a 30% chance. The roll overwrites enableRain, so wind runs only
            // when rain did not start, and a later load only rolls again while the field is still
            // true.
            enableRain = Random.Range(0f, 1f) > 0.7f;
            if(enableRain)
            {
                StartRain();
            }
        }
        if (enableWind && ! enableRain)
        {
            StartWind();
        }
        if (enableDistantSmoke)
        {
            StartDistantSmoke();
        }
    }

    public void UnloadMission()
    {
        if (instances == null) return;
        foreach (GameObject obj in instances)
        {
            Destroy(obj);
        }
    }

    void OnDestroy() {}

    void Update () {		
	}

    public void StartBirdsFlying(bool firstTime)
    {
        // The first flock comes after 3–14 seconds and later flocks after 30–39, because the
        // integer Random.Range excludes its maximum. Each flock schedules the next, with the job
        // tied to the mission.
        SceneController.instance.timeJobs.AddJob(new TimeJobs.JobData()
        {
            time = firstTime ? Random.Range(3, 15) : Random.Range(30, 40),
            attachedWithMission = true,
            callback = () =>
            {
                // One direction is chosen for the whole flock.
                bool isFromRight = Random.value > 0.5f;
                int birdsCount = Random.Range(1, 4);
                for (int i = 0; i < birdsCount; i++)
                {
                    GameObject birdItem = CreateDynamicItem("BirdItem");
                    birdItem.GetComponent<BirdItemCtrl>().SetData(isFromRight);
                }
                StartBirdsFlying(false);
            }
        });
    }

    public void StartRain()
    {
        RainItemCtrl rain = CreateDynamicItem("RainItem").GetComponent<RainItemCtrl>();
        rain.transform.localPosition = Vector3.zero;
        rain.Init();
    }

    public void StartWind()
    {
        // Wind reuses the rain controller with the leaf prefab.
        RainItemCtrl rain = CreateDynamicItem("LeafItem").GetComponent<RainItemCtrl>();
        rain.transform.localPosition = Vector3.zero;
        rain.Init();
    }

    public void StartDistantSmoke()
    {
        Vector3 pos = smokePoints[Random.Range(0, smokePoints.Length)].position;
        CreateDynamicItem("SmokeItem").transform.localPosition = pos;
    }

    /// <summary>
    /// Every created object is recorded for UnloadMission to destroy.
    /// </summary>
    GameObject CreateDynamicItem(string itemName)
    {
        GameObject go = Utils.CreateInstance(SceneController.instance.GetDynamicsItemPrefabByName(itemName), SceneController.instance.stage.Art, true);
        instances.Add(go);
        return go;
    }
}
