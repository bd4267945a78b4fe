/*
 * Moves a unit one waypoint at a time toward the opponent's side and decides whether to stop at
 * each trench it reaches. StartWalk picks the next waypoint (index +1 for player units, -1 for
 * enemies) or ends the war at the last point. Update then moves the unit at constant speed. On
 * arrival, stage, mission and multiplayer rules decide whether to fire OnReachedTrench or to
 * restart the walk toward the following point. OnReachedGuardPosition fires every frame the unit
 * is at or past guardPositionX.
 */
using UnityEngine;

public class SceneItemWalkHelperCtrl : MonoBehaviour {

    public System.Action<int> OnReachedTrench;
    public System.Action OnReachedGuardPosition;

    /// <summary>
    /// Not read or written by this class.
    /// </summary>
    public bool isWalking = false; 

    /// <summary>
    /// Starts at ±999999, behind the unit, so the first guard position that SetData assigns lies
    /// ahead of it and is accepted.
    /// </summary>
    public float guardPositionX;
    public bool walkStarted;

    private SceneItemBaseCtrl _parent;
    private float _speed = 1;
    private Vector3 _targetPosition;
    private int _currentWaypointIndex;

    public void SetParent(SceneItemBaseCtrl parent)
    {
        _parent = parent;
        Init();
        // Speed is the item's base speed plus a per-unit offset. For example, speed 1 with
        // randomParameter 2 gives 1.2 units per second.
        _speed = _parent.itemData.speed + 0.1f * _parent.randomParameter;
    }

    public void Init()
    {
        Unload();

        walkStarted = false;

        guardPositionX = _parent.isEnemy ? 999999 : -999999;
    }

    public void Unload()
    {
    }

    /// <summary>
    /// Does nothing while a walk is in progress, before the entry finishes, during a reload, or for
    /// the aircraft.
    /// </summary>
    public void StartWalk()
    {
        if (walkStarted) {
            return;
        }

        if (!_parent.finishedEntry) {
            return;
        }

        if (_parent.AttackHelper.onReload) {
            return;
        }
        if(_parent.itemData.itemId == (int)Data.SceneItemIDs.AIRCRAFT)
        {
            return;
        }

        bool walk = true;

        // Assign Movement Target.

        int currentPointIndex = SceneController.instance.stage.WaypointsHelper.PositionToPointIndex(transform.position, _parent.isEnemy);
        int nextPointIndex = !_parent.isEnemy ? currentPointIndex + 1 : currentPointIndex - 1;

        // Wanna reach end?
        if (!_parent.isEnemy && nextPointIndex >= SceneController.instance.stage.WaypointsHelper.Points.Length || _parent.isEnemy && nextPointIndex < 0) {
            walk = false;
            // Only while the war is running: a crossBorder player unit wins the mission, and any
            // enemy reaching its end loses it.
            if (SceneController.instance.warStarted && !SceneController.instance.warEnded){
                if (!_parent.isEnemy) {
                    if (_parent.itemData.crossBorder) SceneController.instance.Victory();
                }
                else
                    SceneController.instance.Defeated();
            }
            return;
        }
        else
            _targetPosition = SceneController.instance.stage.WaypointsHelper.Points[nextPointIndex].position;
        
        // Drag-and-drop units stop half a unit short of the end point on x.
        if (_parent.itemData.dragAndDrop && SceneController.instance.stage.WaypointsHelper.Points[nextPointIndex] == SceneController.instance.stage.WaypointsHelper.EndPoint)
            _targetPosition -= new Vector3(0.5f, 0, 0);

		// For the tank heading into a trench point, the target y becomes 0.05 below the
		// previous waypoint's y.
		if(_parent.itemData.itemId == (int)Data.SceneItemIDs.M4_SHERMAN && SceneController.instance.stage.WaypointsHelper.IsPointIsTrench(nextPointIndex)){
			_targetPosition.y = SceneController.instance.stage.WaypointsHelper.Points[nextPointIndex-1].position.y - 0.05f;
		}

        // Start walking.
        if (walk)
        {
            walkStarted = true;
            _parent.RenderHelper.SetState(Data.State.WALK);
        }
        else
            StopWalk();
    }

    public void StopWalk()
    {
        walkStarted = false;
        _parent.RenderHelper.SetState(Data.State.IDLE);
    }

    public void Update()
    {
        if (!walkStarted)
            return;

        if (!_parent.itemData.isWalkable)
            return;

        // The step fraction is speed × deltaTime divided by the remaining distance, so movement is
        // constant speed. For example, 2 units away at speed 1 and dt 0.02, t = 0.01 moves 0.02.
        // When t reaches 1, Lerp lands exactly on the target.
        float stepFraction = Time.deltaTime * _speed / (_targetPosition - transform.position).magnitude;
        _parent.SetPosition(Vector3.Lerp(transform.position, _targetPosition, stepFraction));
        
        // Vector3 == compares approximately, so the arrival snapped to by Lerp passes this test.
        if (transform.position == _targetPosition)
        {
            int reachedTrenchIndex = SceneController.instance.stage.WaypointsHelper.PositionToTrenchIndex(transform.position);

            // The starting value comes from the stage's trench check for this side. The rules
            // below can only turn it to true.
            bool passesTrench = !_parent.isEnemy ? SceneController.instance.stage.IsTrenchOpen(reachedTrenchIndex) : SceneController.instance.stage.IsTrenchOpenEnemy(reachedTrenchIndex);
			// Units without runAndHit also pass trenches by position. Player units
			// pass trenches below occuppiedTrench. Enemies in NPC multiplayer pass
			// trenches beyond occuppiedTrenchEnemy.
			if (!passesTrench && !_parent.itemData.runAndHit) {
				if (!_parent.isEnemy) {
					if (reachedTrenchIndex < SceneController.instance.stage.occuppiedTrench)
						passesTrench = true;
				} else if (_parent.isEnemy && SceneController.instance.isOnMultiplayerMode && MultiplayerController.instance.mode == Data.MultiplayerMode.NPC && reachedTrenchIndex > SceneController.instance.stage.occuppiedTrenchEnemy) {
                    passesTrench = true;
                }
            }

			// In boss missions, player units can stop only at trench indices divisible by 3, and
			// enemies only where index % 3 is 2. For example, a player unit passes trench 5 but
			// an enemy stops there.
			if (!passesTrench && SceneController.instance.currentMissionType == Data.MissionType.BOSSES) {
				if (!_parent.isEnemy)
					passesTrench = reachedTrenchIndex % 3 != 0;
				else
					passesTrench = reachedTrenchIndex % 3 - 2 != 0;
			}

            if (reachedTrenchIndex != -1 && !passesTrench && !_parent.itemData.avoidTrench)
            {
                // Reached trench.
                if (OnReachedTrench != null)
                    OnReachedTrench(reachedTrenchIndex);
            }           
            else
            {
                // When the unit passes a trench, it records that trench and, for player units in
                // multiplayer, sends an "openTrenchUnit" event.
                if(reachedTrenchIndex != -1 && _parent.currentTrenchIndex != reachedTrenchIndex)
                {
                    _parent.currentTrenchIndex = reachedTrenchIndex;
                    if(SceneController.instance.isOnMultiplayerMode && !_parent.isEnemy)
                    {
                        JSONObject data = new JSONObject();
                        data.AddField("trenchIndex", reachedTrenchIndex);
                        SceneController.instance.stage.MultiplayerHelper.EmitRoomActionForUnitEvents(_parent.instanceId, "openTrenchUnit", data);
                    }
                    
                }
                // StopWalk clears walkStarted so that StartWalk is allowed to choose the following
                // waypoint.
                StopWalk();
                StartWalk();
            }
        }

        // Runs every frame while walking, after the move. Player units check x >= guard and
        // enemies check x <= guard.
        if (_parent.itemData.isWalkable && !_parent.itemData.runAndHit) {
            // Check Guard Position
            if (!_parent.isEnemy && _parent.transform.position.x >= guardPositionX && OnReachedGuardPosition != null) {
                OnReachedGuardPosition();
            }
            else if (_parent.isEnemy && _parent.transform.position.x <= guardPositionX && OnReachedGuardPosition != null) {
                OnReachedGuardPosition();
            }
        }
    }
}
