/*
 * Builds and queries the stage's row of waypoints, some of which double as trenches.
 * CreateWaypointsAndTrenches places empty child objects left to right from the left camera clamp.
 * It fills Points, Trenches, StartPoint and EndPoint, then moves the right camera clamp past the
 * last one. The index and position lookups assume that left-to-right order and match trenches to
 * points either by the same Transform or by equal x. Gap sizes depend on the current mission
 * number and type, and on the isWideGapNext flag, which flips each time a gap is computed.
 */
using System.Collections.Generic;
using UnityEngine;

public class WaypointsHelperCtrl : MonoBehaviour
{
    public Transform StartPoint;
    public Transform EndPoint;

    public Transform[] Points;
    public Transform[] Trenches;

    /// <summary>
    /// Set from mission parity in CreateWaypointsAndTrenches and flipped by each
    /// GetInBetweenTrenchDistance call, so successive gaps alternate between the two base widths.
    /// </summary>
    bool isWideGapNext;

    // Use this for initialization
    void Start()
    {
     
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Returns -1 when the point is not one of the trench Transforms.
    /// </summary>
    public int PointToTrenchIndex(int pointIndex)
    {
        int result = -1;
        Transform point = Points[pointIndex];

        for (int i = 0; i < Trenches.Length; ++i)
        {
            if (point == Trenches[i])
            {
                result = i;
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// Returns 0, the start point, when the trench Transform is not found in Points.
    /// </summary>
    public int TrenchToPointIndex(int trenchIndex)
    {
        int result = 0;
        Transform trench = Trenches[trenchIndex];

        for (int i = 0; i < Points.Length; ++i)
        {
            if (trench == Points[i])
            {
                result = i;
                break;
            }
        }

        return result;
    }

    /// <summary>
    /// For enemies, returns the first point at or to the right of the position; otherwise the last
    /// point at or to the left of it. Returns -1 when no point qualifies, for example a position
    /// left of every point when forEnemy is false.
    /// </summary>
    public int PositionToPointIndex(Vector3 position, bool forEnemy)
    {
        int result = -1;
        for (int i = 0; i < Points.Length; i++)
        {
            if (forEnemy)
            {
                if (Points[i].position.x >= position.x)
                {
                    result = i;
                    break;
                }
            }
            else
            {
                if(Points[i].position.x <= position.x)
                {
                    result = i;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Matches on exact x equality and keeps the last match, so only a position taken from a
    /// trench's own x finds it.
    /// </summary>
    public int PositionToTrenchIndex(Vector3 position)
    {
        int result = -1;
        for (int i = 0; i < Trenches.Length; i++)
        {
            if(Trenches[i].position.x == position.x)
            {
                result = i;
            }
        }
        return result;
    }

    public bool IsPointIsTrench(int pointIndex)
    {
        for(int i = 0; i < Trenches.Length; i++)
        {
            if(Trenches[i].position.x == Points[pointIndex].position.x)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Each trench gets three points: the trench itself plus one on each side, and two more points
    /// close the row, giving 3*trenchCount+2 points. With trenchCount 2 the x steps are +0.2
    /// (start), +4, +0.2 (trench 0), +0.2, gap, +0.2 (trench 1), +0.2, +4 (end). Trenches fall on i
    /// = 2 and 5, where (i+1)%3 == 0.
    /// </summary>
    public void CreateWaypointsAndTrenches()
    {
        int trenchCount = GetTrenchCount();

        var pointPos = GetComponentInParent<StageItemBaseCtrl>().CameraClampLeft.transform.position;

        var points = new List<Transform>();
        var trenches = new List<Transform>();

        // Odd missions start with isWideGapNext true, so the first gap gets the wider base width
        // when there are more than three trenches.
        isWideGapNext = (SceneController.instance.currentMission % 2) == 1;
        var distanceIndex = 0;

        for (int i = 0; i < (3 * trenchCount + 2); i++)
        {

            var isTrench = (i + 1) % 3 == 0;

            if (i == 0) // first one is start position
            {
                pointPos.x += 0.2f;
            }
            else if (i == 1 || i == 3 * trenchCount + 1) // position in front of enemy camera
            {
                // The first step after the start and the last step to the end are fixed at 4
                // units; only the i%3==1 steps in between use the computed gap.
                pointPos.x += 4;
            }
            else if (i % 3 == 1)
            {
                pointPos.x += GetInBetweenTrenchDistance(distanceIndex);
            }
            else // position closer to trench
            {
                pointPos.x += 0.2f;
            }


            if (isTrench)
            {
                // Trench points sit 0.3 lower, and y is restored right after so the following
                // points keep the base height.
                pointPos.y -= 0.3f;
            }

            var go = CreateWP(pointPos);

            if (isTrench)
            {
                pointPos.y += 0.3f;
                trenches.Add(go.transform);
            }

            points.Add(go.transform);

            if (i == 0) // first waypoint
            {
                StartPoint = go.transform;
            }
            else if (i == (3 * trenchCount + 1)) // last waypoint
            {
                EndPoint = go.transform;
            }


            if (isTrench)
            {
                // Counted after the trench is placed, so the gap that follows trench k is computed
                // with index k+1, starting at 1.
                distanceIndex++;
            }

        }

        Points = points.ToArray();
        Trenches = trenches.ToArray();

        // The right camera clamp goes 0.2 beyond the end waypoint.
        pointPos.x += 0.2f;
        GetComponentInParent<StageItemBaseCtrl>().CameraClampRight.transform.position = pointPos;

    }

    float GetInBetweenTrenchDistance(int trenchIndex)
    {

        int trenchCount = GetTrenchCount();

        int level = 0;
        float trenchGap = 4.5f;

        // With more than three trenches, the base gap alternates between 4.5 and 8 as the
        // isWideGapNext flag flips.
        if (isWideGapNext && trenchCount > 3)
        {
            trenchGap = 8f;
        }

        if (SceneController.instance.currentMissionType == Data.MissionType.CAMPAIGN)
        {
            var data = Items.instance.GetMissionItem(SceneController.instance.currentMission);
            level = SceneController.instance.currentMission;

            // Campaign overrides: on easy or hard missions with more than three trenches the gap
            // with index 1 narrows to 3.5. On hard missions the gap with the last index,
            // trenchCount-1, narrows to 3.5 too.
            if (data.difficulty == Data.DIFFICULTY.EASY || data.difficulty == Data.DIFFICULTY.HARD)
            {
                if (trenchIndex == 1 && trenchCount > 3)
                {
                    trenchGap = 3.5f;
                }
            }

            if (data.difficulty == Data.DIFFICULTY.HARD && trenchIndex == trenchCount - 1)
            {
                trenchGap = 3.5f;
            }

        }
        else if (SceneController.instance.currentMissionType == Data.MissionType.BOSSES)
        {
            level = LocalStore.instance.GetBossLevel(SceneController.instance.currentMission);
            trenchGap = 3f + level / 35f;
        }

        isWideGapNext = !isWideGapNext;

        return trenchGap;
    }

    GameObject CreateWP(Vector3 pos)
    {
        var go = new GameObject();
        go.transform.SetParent(transform);
        go.name = "WP";
        go.transform.position = pos;

        return go;
    }

    /// <summary>
    /// Missions 0 to 2 have two trenches; after that the count is ceil(2 + mission/20). For
    /// example, mission 3 gives 3 and mission 25 gives ceil(3.25) = 4.
    /// </summary>
    int GetTrenchCount()
    {
        if (SceneController.instance.currentMission < 3)
        {
            return 2;
        }
        else
        {
            return Mathf.CeilToInt(2f + SceneController.instance.currentMission / 20f);
        }
    }
}
