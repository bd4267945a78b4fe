/*
 * Runs the per-frame attack behaviour of one scene item, whose stats and state live on the
 * SceneItemBaseCtrl passed to SetParent. Update checks parent and scene state, then sends control
 * to one routine, chosen by item id or trigger flag: an expanding gas cloud, a proximity
 * detonation, a delayed blast, an artillery barrage, a strafing run, or default unit targeting.
 * Unit attacks pass through _CheckAttackConditions, which advances the reload, attack-window and
 * cooldown timers before UpdateAttackForUnit picks targets and Attack deals damage or drops a
 * projectile. Timed routines keep their coroutine in a field, and no new one starts while that
 * field is set. _radius, _lastHitTime and _attackCycle are shared by several routines and are
 * reset in Init.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class SceneItemAttackHelperCtrl : MonoBehaviour
{
    public System.Action OnFinishAttack;

    /// <summary>
    /// Owner of this helper and source of all item data; Update does nothing while it is null.
    /// </summary>
    private SceneItemBaseCtrl _parent;

    /// <summary>
    /// True from the first gas frame until hitTime has elapsed and the parent has been killed.
    /// </summary>
    private bool _gasAttackStarted;
    private float _gasAttackStartTime;
    /// <summary>
    /// Set by Attack and cleared when a targeting pass finds nobody; nothing in this class reads it
    /// to make decisions.
    /// </summary>
    public bool isAttacking;
    /// <summary>
    /// Recomputed at the start of every unit update by _CheckAttackConditions; false while
    /// reloading or cooling down.
    /// </summary>
    public bool canAttack = true;

    /// <summary>
    /// Copied from the parent in Init and used by trigger detection and single-target selection,
    /// while splash selection reads _parent.attackRange directly.
    /// </summary>
    private float _attackRange = 1f;
    /// <summary>
    /// Reload gate: after each shot, the next shot is blocked until reloadTimer reaches
    /// itemData.hitSpeed.
    /// </summary>
    public bool onReload;
    private float reloadTimer;
    /// <summary>
    /// Cooldown gate: starts when the attack window ends (if cooldownTime &gt; 0) and blocks
    /// attacks until cooldownTimer reaches cooldownTime.
    /// </summary>
    public bool onCooldown;
    private float cooldownTimer;
    /// <summary>
    /// Attack window: begins at the first shot and lasts itemData.hitTime seconds; shots made
    /// inside the window do not restart it.
    /// </summary>
    private bool onAttack;
    private float attackTimer;

    private bool _isAttackStartedForBuilding;
    /// <summary>
    /// Number of attack cycles already done, compared with itemData.attackCycles, where -1 means no
    /// limit.
    /// </summary>
    private int _attackCycle = 0;
    private IEnumerator _doAttackForAttackBuildingCoroutine;
    /// <summary>
    /// Time.time of the last damage tick for gas, artillery and aircraft; starting at 0 lets the
    /// first tick fire as soon as Time.time reaches hitSpeed.
    /// </summary>
    private float _lastHitTime = 0;
    /// <summary>
    /// Current splash radius; it grows over time when splashAttackRadiusSpeed &gt; 0 and otherwise
    /// starts at the full splashAttackRadius.
    /// </summary>
    private float _radius = 0;

    private IEnumerator _doAttackForGranadeCoroutine;

    private bool _isAttackStartedForUserArtillery;
    private IEnumerator _doAttackForUserArtilleryCoroutine;

    /// <summary>
    /// Total horizontal length of a strafing run; it is split into attackCycles equal steps.
    /// </summary>
    private float _aircraftAttackRange = 4f;
    private bool _isAttackStartedForAircraft;
    private IEnumerator _doAttackForAircraftCoroutine;

    /// <summary>
    /// Distance the strafing point moves after each shot, equal to _aircraftAttackRange /
    /// attackCycles.
    /// </summary>
    private float _aircraftAttackStepDistance = 0;
    private Vector3 _aircraftAttackCurrentPos;
    private float _aircraftAttackInitialPosY;

    #region PUBLIC

    /// <summary>
    /// Must be called before Update can act, because Init reads _parent.attackRange.
    /// </summary>
    public void SetParent(SceneItemBaseCtrl parent)
    {
        _parent = parent;
        Init();
    }

    /// <summary>
    /// Initialises the unit's attack state.
    /// </summary>
    public void Init()
    {
        // Clears the grenade coroutine reference and the gas flag so those routines can start
        // again after re-use from the pool.
        Unload();
        _attackCycle = 0;
        _lastHitTime = 0;
        _radius = 0;
        _attackRange = _parent.attackRange;
        onReload = false;
        onCooldown = false;
        onAttack = false;
        canAttack = true;
        isAttacking = false;
        _attackCycle = 0;
        _isAttackStartedForBuilding = false;
        _doAttackForAttackBuildingCoroutine = null;

        _isAttackStartedForUserArtillery = false;
        _doAttackForUserArtilleryCoroutine = null;

        _isAttackStartedForAircraft = false;
        _doAttackForAircraftCoroutine = null;

    }

    /// <summary>
    /// Clears the grenade and gas state left from an earlier use of the item.
    /// </summary>
    public void Unload()
    {
        _doAttackForGranadeCoroutine = null;
        _gasAttackStarted = false;
    }

    /// <summary>
    /// Runs once per frame.
    /// </summary>
    public void Update()
    {
        // Each guard below returns before any timer advances, so reload and cooldown progress
        // stops while paused, before the war starts, during entry, or once the parent is dead or
        // destroyed.
        if (_parent == null)
            return;
        if (!_parent.finishedEntry)
            return;
        if (SceneController.instance.isPaused)
            return;
        if (!SceneController.instance.warStarted)
            return;
        if (_parent.isDestroyed)
            return;
        if (_parent.hitPoints <= 0)
            return;
        // This check is separate from the id chain below, so a trigger item whose id matches none
        // of the listed ids also runs UpdateAttackForUnit in the same frame.
        if (_parent.itemData.isTriggerItem)
        {
            UpdateAttackForTriggerItems();
        }
        // The item id alone picks the routine; any id not listed here gets the default unit
        // targeting.
        if (_parent.itemData.itemId == (int)Data.SceneItemIDs.GRANADE)
        {
            UpdateAttackForGranade();
        }
        else if (_parent.itemData.itemId == (int)Data.SceneItemIDs.GAS)
        {
            UpdateAttackForGas();
        }
        else if (_parent.itemData.itemId == (int)Data.SceneItemIDs.USER_ARTILLERY)
        {
            UpdateAttackForUserArtillery();
        }
        else if (_parent.itemData.itemId == (int)Data.SceneItemIDs.AIRCRAFT)
        {
            UpdateAttackForAircraft();
        }
        else
        {
            UpdateAttackForUnit();
        }
    }


    public void UpdateAttackForGas()
    {
        // The first call starts the cloud: it records the start time, resets the radius, shows the
        // attack state and announces the gas to the scene.
        if (!_gasAttackStarted)
        {
            _gasAttackStarted = true;
            _gasAttackStartTime = Time.time;
            _radius = 0;
            _parent.RenderHelper.SetState(Data.State.ATTACK);
            if (_parent.itemData.itemId == (int)Data.SceneItemIDs.GAS)
                SceneController.instance.OnGasAttackStarted(_parent.isEnemy);
        }
        
        if(_gasAttackStarted) {
            // Once hitTime seconds have passed, the cloud kills its own parent and announces the
            // end; before that, every frame grows the cloud.
            if (Time.time - _gasAttackStartTime >= _parent.itemData.hitTime)
            {
                _parent.Kill();
                _gasAttackStarted = false;
                _parent.RenderHelper.SetState(Data.State.DESTROYED);
                if (_parent.itemData.itemId == (int)Data.SceneItemIDs.GAS)
                    SceneController.instance.OnGasAttackEnded(_parent.isEnemy);
            }
            else
            {
                // The radius grows at splashAttackRadiusSpeed units per second; for example, a
                // speed of 2 gives a radius of 1 after 0.5 s.
                _radius += Time.deltaTime * _parent.itemData.splashAttackRadiusSpeed;
                // Damage is dealt only once every hitSpeed seconds, not every frame.
                if (Time.time - _lastHitTime >= _parent.itemData.hitSpeed)
                {
                    _lastHitTime = Time.time;
                    
                    // The effective radius is capped at half the parent's attackRange; with
                    // attackRange 3, growth past 1.5 has no further effect.
                    float clampedRadius = Mathf.Clamp(_radius, 0, _parent.attackRange / 2);
                    // includeAllUnits defaults to true, so units of both sides inside the cloud
                    // are hit.
                    List<SceneItemBaseCtrl> unitsInCloud = _GetOpponentsOnRadius(_parent.transform.position, clampedRadius);
                    foreach(SceneItemBaseCtrl unit in unitsInCloud) {
                        // Units still under their initial shield, or not attackable by units, are
                        // skipped.
                        if (unit.itemData.isAttackableByUnits && unit.initialShieldEnded)
                        {
                            unit.OnReceiveHit(_parent);
                        }
                    }
                }
            }
        }
        
    }

    public void UpdateAttackForTriggerItems()
    {
        float currentPosX = _parent.currentPositionX;
        // Only units of the opposing side are scanned, so the item reacts only to opponents.
        SceneItemBaseCtrl[] units = _parent.isEnemy ? SceneController.instance.userUnitsPooler.pooledItems : SceneController.instance.enemyUnitsPooler.pooledItems;
        bool unitFound = false;
        // The loop does not stop at the first match; any qualifying opponent within _attackRange
        // in either direction sets unitFound.
        for (int i = units.Length - 1; i >= 0; i--)
        {
            if (units[i].gameObject.activeInHierarchy && !units[i].waitingToUnload && units[i].initialShieldEnded)
            {
                SceneItemBaseCtrl currentUnit = units[i];
                if (currentUnit.itemData.healthPoints != 0 && currentUnit.itemData.isAttackableByUnits)
                {
                    // Absolute horizontal distance, so the trigger fires for opponents on either
                    // side of the item.
                    float diff = currentUnit.currentPositionX - currentPosX;
                    if(diff < 0)
                    {
                        diff = -diff;
                    }
                    if (diff <= _attackRange)
                    {
                        unitFound = true;
                    }

                }
            }
        }
        // Detonation plays effects, deals splash damage around the item's own position and unloads
        // it, so the item fires at most once.
        if (unitFound)
        {
            _parent.PlayAttackEffects();
            DoSplashAttackOnPoint(_parent.transform.position, _parent.itemData.splashAttackRadius);
            _parent.Unload();
            if(_parent.itemData.itemId == (int)Data.SceneItemIDs.MINE)
            {
                CameraController.instance.ShakeCamera();
            }
        }
    }

    /// <summary>
    /// Advances the unit's attack.
    /// </summary>
    public void UpdateAttackForUnit()
    {
        // The timers must advance before canAttack is read, or the reload and cooldown states
        // would never change.
        _CheckAttackConditions();
        if (canAttack)
        {

            // Walkable units without runAndHit hold fire until they reach their guard position.
            if (_parent.itemData.isWalkable && !_parent.itemData.runAndHit && !_parent.guardPositionReached)
            {
                return;
            }

            List<SceneItemBaseCtrl> attackableOpponents = new List<SceneItemBaseCtrl>();
            float currentPosX = _parent.currentPositionX;
            SceneItemBaseCtrl[] units = _parent.isEnemy ? SceneController.instance.userUnitsPooler.pooledItems : SceneController.instance.enemyUnitsPooler.pooledItems;
            // A positive splash radius means every qualifying opponent in range is hit at once;
            // otherwise exactly one target is chosen.
            if (_parent.itemData.splashAttackRadius > 0)
            {
                for (int i = units.Length-1; i >= 0; i--)
                {
                    // Splash targeting also requires the opponent to have finished its entry,
                    // which single-target selection does not check.
                    if (units[i].gameObject.activeInHierarchy && !units[i].waitingToUnload && units[i].initialShieldEnded && units[i].finishedEntry)
                    {
                        SceneItemBaseCtrl currentUnit = units[i];
                        if (currentUnit.itemData.healthPoints != 0 && currentUnit.itemData.isAttackableByUnits)
                        {
                            // Attack buildings never pick vehicles, and the sniper does the same in
                            // splash mode.
                            if (!_parent.itemData.isAttackBuilding || !currentUnit.itemData.isVehicle)
                            {
                                if (_parent.itemData.itemId != (int)Data.SceneItemIDs.SNIPER || !currentUnit.itemData.isVehicle)
                                {
                                    if (!_parent.itemData.attackTrenchOnly || currentUnit.isInTrench)
                                    {
                                        float diff = currentUnit.currentPositionX - currentPosX;
                                        // Only opponents ahead count: user units look toward +x
                                        // and enemy units toward -x. For example, a user unit at
                                        // x=2 with attackRange 3 adds a target at x=4.5 (diff 2.5)
                                        // but ignores one at x=1 (diff -1).
                                        if ((!_parent.isEnemy && diff >= 0) || (_parent.isEnemy && diff <= 0))
                                        {
                                            diff = Mathf.Abs(diff);
                                            if (diff <= _parent.attackRange)
                                            {
                                                attackableOpponents.Add(currentUnit);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                if (attackableOpponents.Count > 0)
                {
                    // Items with inTrenchAttack set only fire while they are in a trench.
                    if(((_parent.itemData.inTrenchAttack && _parent.isInTrench) || !_parent.itemData.inTrenchAttack))
                        Attack(attackableOpponents, true);
                }
                else
                {
                    // When no opponents are found, walking resumes unless the unit is in a trench.
                    isAttacking = false;
                    if(!_parent.isInTrench)
                        _parent.WalkHelper.StartWalk();
                }
            }
            else
            {
                // Single-target selection, in order of priority: the lowest value in
                // attackAffinity; otherwise the first opponent nobody has aimed at for over a
                // second; otherwise the one with the longest time since it was last aimed at.
                SceneItemBaseCtrl leastRecentlyAimedTarget = null;
                SceneItemBaseCtrl affinityTarget = null;
                SceneItemBaseCtrl unaimedTarget = null;
                float longestTimeSinceAimed = 0;
                // The best affinity starts at 100, so only affinity values below 100 can win.
                // Between values 2 and 5, the opponent with 2 is chosen.
                int bestAffinity = 100;
                for (int i = units.Length-1; i >= 0; i--)
                {
                    if (units[i].gameObject.activeInHierarchy && !units[i].waitingToUnload && units[i].initialShieldEnded)
                    {
                        SceneItemBaseCtrl currentUnit = units[i];
                        if (currentUnit.itemData.healthPoints != 0 && currentUnit.itemData.isAttackableByUnits)
                        {
                            if (!_parent.itemData.isAttackBuilding || !currentUnit.itemData.isVehicle)
                            {
                                if (!_parent.itemData.attackTrenchOnly || currentUnit.isInTrench)
                                {
                                    float diff = currentUnit.currentPositionX - currentPosX;
                                    if ((!_parent.isEnemy && diff >= 0) || (_parent.isEnemy && diff <= 0))
                                    {
                                        if (diff < 0)
                                            diff = -diff;
                                        bool attack = true;
                                        // For snipers and bazookas, vehicles are targeted only within 4
                                        // units, even when _attackRange is larger.
                                        if (_parent.itemData.itemId == (int)Data.SceneItemIDs.SNIPER || _parent.itemData.itemId == (int)Data.SceneItemIDs.BAZOOKA)
                                        {
                                            if (currentUnit.itemData.isVehicle)
                                            {
                                                if (diff > 4f)
                                                {
                                                    attack = false;
                                                }
                                            }
                                        }
                                        if(attack) {
                                            if (diff <= _attackRange)
                                            {
                                                if (_parent.itemData.attackAffinity.ContainsKey(currentUnit.itemData.itemId))
                                                {
                                                    int affinity = _parent.itemData.attackAffinity[currentUnit.itemData.itemId];
                                                    if (affinity < bestAffinity)
                                                    {
                                                        affinityTarget = currentUnit;
                                                        bestAffinity = affinity;
                                                    }
                                                }
                                                else
                                                {
                                                    // lastAimedTime belongs to the target and is shared
                                                    // by all attackers, so marking it here steers other
                                                    // attackers toward different opponents during the
                                                    // next second.
                                                    float timeSinceAimed = Time.time - currentUnit.lastAimedTime;
                                                    if (timeSinceAimed > 1f && unaimedTarget == null)
                                                    {
                                                        unaimedTarget = currentUnit;
                                                        currentUnit.lastAimedTime = Time.time;
                                                    }
                                                    if (timeSinceAimed > longestTimeSinceAimed)
                                                    {
                                                        leastRecentlyAimedTarget = currentUnit;
                                                        longestTimeSinceAimed = timeSinceAimed;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Attack is called with exactly one target, chosen by the priority above, and only
                // if the trench rule allows it.
                if (affinityTarget != null || unaimedTarget != null || leastRecentlyAimedTarget != null)
                {
                    if (((_parent.itemData.inTrenchAttack && _parent.isInTrench) || !_parent.itemData.inTrenchAttack))
                    {
                        if (affinityTarget != null)
                        {
                            attackableOpponents.Add(affinityTarget);
                        }
                        else
                        {
                            if (unaimedTarget != null)
                            {
                                attackableOpponents.Add(unaimedTarget);
                            }
                            else
                            {
                                if(leastRecentlyAimedTarget != null)
                                    attackableOpponents.Add(leastRecentlyAimedTarget);
                            }
                        }
                        Attack(attackableOpponents, false);
                    }
                }
                else
                {
                    if (isAttacking)
                    {
                        isAttacking = false;
                    }
                    // With no target, only walkable runAndHit units outside a trench resume
                    // walking; others stay where they are.
                    if (!_parent.isInTrench)
                    {
                        if (_parent.itemData.runAndHit && _parent.itemData.isWalkable)
                        {
                            _parent.WalkHelper.StartWalk();
                        }
                    }
                }
            }
        }
        else
        {
            // While reloading or cooling down, walkable units keep walking; stationary ones show
            // the idle state only during cooldown.
            if (_parent.itemData.isWalkable)
            {
                _parent.WalkHelper.StartWalk();
            }
            else
            {
                if (onCooldown)
                {
                    _parent.RenderHelper.SetState(Data.State.IDLE);
                }
            }
        }
    }


    public void Attack(List<SceneItemBaseCtrl> attackableUnits, bool isSplashAttack)
    {
        isAttacking = true;

        // Walking stops and the attack state is shown before any damage, so units halt while
        // firing.
        _parent.WalkHelper.StopWalk();
        _parent.RenderHelper.SetState(Data.State.ATTACK);
        if (_parent.itemData.isProjectile)
        {
            // Trench-only projectiles aim at the first listed target that is in a trench, and
            // otherwise at the first trench waypoint.
            if (_parent.itemData.attackTrenchOnly)
            {
                Vector3 trenchTarget = SceneController.instance.stage.WaypointsHelper.Trenches[0].position;
                foreach (SceneItemBaseCtrl unit in attackableUnits)
                {
                    if (unit.isInTrench)
                    {
                        trenchTarget = unit.transform.position;

                        break;
                    }
                }
                SceneController.instance.DropProjectile(_parent.itemData.linkedProjectile, _parent, trenchTarget);
            }
            else
            {
                // Other projectiles are dropped at the first target's position; the damage is left
                // to the projectile.
                SceneController.instance.DropProjectile(_parent.itemData.linkedProjectile, _parent, attackableUnits[0].transform.position);
            }
        }
        else
        {
            foreach(SceneItemBaseCtrl attackableUnit in attackableUnits) {
                if (isSplashAttack)
                {
                    float diff = Mathf.Abs(attackableUnit.currentPositionX - _parent.currentPositionX);
                    // Damage falls off linearly with horizontal distance and is scaled by the
                    // attacker's current hitPoints. With splash radius 2, distance 0.5 and 40 hit
                    // points: (1 - 0.25) × 40 = 30.
                    float damage = (1f - (diff / _parent.itemData.splashAttackRadius));
                    damage = Mathf.Clamp(damage, 0f, 1f) * _parent.hitPoints;
                    attackableUnit.OnReceiveHit(damage);
                }
                else
                {
                    // Single-target hits pass the attacker itself, so OnReceiveHit works out the
                    // damage from the attacker.
                    attackableUnit.OnReceiveHit(_parent);
                }
            }
            // An attack building aims its gun at its single target.
            if(_parent.itemData.isAttackBuilding && attackableUnits.Count == 1)
            {
                // If neither render instance exists, the aim is measured from this fixed point
                // instead of a gun point.
                Vector3 gunPoint = new Vector3(999, 999, 999);
                if (_parent.RenderHelper.spriteInstance != null)
                {
                    gunPoint = _parent.RenderHelper.spriteInstance.GunPoint.transform.position;
                }
                else if (_parent.RenderHelper.prefabInstance != null)
                {
                    gunPoint = _parent.RenderHelper.prefabInstance.GunPoint.transform.position;
                }
                Vector3 aimTarget = attackableUnits[0].RenderHelper.RenderContainer.transform.position - gunPoint;
                // Gives the aim direction as a counterclockwise angle from +x in the screen plane;
                // a target straight above the gun gives 90 degrees and one straight to the right
                // gives 0.
                float signedAngle = Vector3.SignedAngle(aimTarget, Vector3.right, -Vector3.forward);
                if (_parent.RenderHelper.prefabInstance != null)
                {
                    _parent.RenderHelper.prefabInstance.SetGunTarget(attackableUnits[0].gameObject);
                }
                _parent.PlayAttackEffects(signedAngle);
            }
            else
            {
                // Other attackers play effects at 0 degrees for user units and 180 for enemies, to
                // match the side they face.
                float angle = 0;
                if (_parent.isEnemy)
                {
                    angle = 180;
                }
                _parent.PlayAttackEffects(angle);
            }
        }
        // Each shot restarts the reload, but the attack window starts only if it is not already
        // running, so repeated shots do not extend it.
        onReload = true;
        reloadTimer = 0;
        if (!onAttack)
        {
            onAttack = true;
            attackTimer = 0;
        }
    }

    private void _CheckAttackConditions()
    {
        // Starts from true and is cleared by each active gate, so a reload and a cooldown can both
        // block the same frame.
        canAttack = true;
        if (onReload)
        {
            reloadTimer += Time.deltaTime;
            if (reloadTimer >= _parent.itemData.hitSpeed)
            {
                canAttack = true;
                onReload = false;
            }
            else
            {
                canAttack = false;
            }
        }

        if (onCooldown)
        {
            cooldownTimer += Time.deltaTime;
            if (cooldownTimer >= _parent.itemData.cooldownTime)
            {
                onCooldown = false;
            }
            // Cooldown blocks attacking even on the frame it expires, so attacking resumes one
            // frame later.
            canAttack = false;
        }

        // Checked after the cooldown, so a cooldown started here only blocks from the next frame.
        // For example, with hitSpeed 0.5, hitTime 2 and cooldownTime 3, a unit fires about every
        // 0.5 s for 2 s and then pauses for 3 s.
        if (onAttack)
        {
            attackTimer += Time.deltaTime;
            if (attackTimer >= _parent.itemData.hitTime)
            {
                if (_parent.itemData.cooldownTime > 0)
                {
                    onCooldown = true;
                    cooldownTimer = 0;
                }
                onAttack = false;
            }
        }
    }

    /// <summary>
    /// Starts one building attack cycle whenever none is running and cycles remain; -1 attackCycles
    /// allows unlimited cycles.
    /// </summary>
    public void UpdateAttackForEnemyArtillery()
    {
        if (_parent.itemData.attackCycles == -1 || _attackCycle < _parent.itemData.attackCycles)
        {
            if (_doAttackForAttackBuildingCoroutine == null)
            {
                _doAttackForAttackBuildingCoroutine = _DoAttackForAttackBuilding();
                StartCoroutine(_doAttackForAttackBuildingCoroutine);
            }
        }
    }

    private IEnumerator _DoAttackForAttackBuilding()
    {
        // Each cycle waits a random delay between attackStartTimeMin and attackStartTimeMax before
        // it begins.
        float timeToStartAttack = Random.Range(_parent.itemData.attackStartTimeMin, _parent.itemData.attackStartTimeMax);
        yield return new WaitForSeconds(timeToStartAttack);
        // A parent destroyed during the delay gets no attack state, and the coroutine reference is
        // left set.
        if (!_parent.isDestroyed)
        {
            _isAttackStartedForBuilding = true;
            if (_parent.itemData.splashAttackRadiusSpeed > 0)
            {
                _radius = 0;
            }
            else
            {
                _radius = _parent.itemData.splashAttackRadius;
            }
            _parent.RenderHelper.SetState(Data.State.ATTACK);
            if (_parent.itemData.itemId == (int)Data.SceneItemIDs.GAS)
                SceneController.instance.OnGasAttackStarted(_parent.isEnemy);
            if (_parent.itemData.hitTime > 0)
            {
                // The attack state lasts hitTime seconds; ResetAttackForBuilding then counts the
                // cycle and clears the reference so the next call can start another cycle.
                yield return new WaitForSeconds(_parent.itemData.hitTime);
                ResetAttackForBuilding();
                if (_parent.itemData.itemId == (int)Data.SceneItemIDs.GAS)
                    SceneController.instance.OnGasAttackEnded(_parent.isEnemy);
            }
        }
    }

    public void ResetAttackForBuilding()
    {
        _parent.RenderHelper.SetState(Data.State.IDLE);
        _attackCycle++;
        _isAttackStartedForBuilding = false;
        _doAttackForAttackBuildingCoroutine = null;
    }

    /// <summary>
    /// Deals distance-scaled damage to every opponent near point, using the same linear falloff as
    /// splash unit attacks, measured from point.x. With radius 2 and an opponent 1.5 away, it deals
    /// 0.25 × the parent's hitPoints.
    /// </summary>
    public void DoSplashAttackOnPoint(Vector3 point, float radius, bool includeAllUnits = true)
    {
        List<SceneItemBaseCtrl> opponents = _GetOpponentsOnRadius(point, radius, includeAllUnits);
        foreach(SceneItemBaseCtrl opponent in opponents) {
            // Shield checking happens here because _GetOpponentsOnRadius does not filter shielded
            // units.
            if (opponent.initialShieldEnded)
            {
                float diff = Mathf.Abs(point.x - opponent.currentPositionX);
                float damage = (1f - (diff / radius));
                damage = Mathf.Clamp(damage, 0f, 1f) * _parent.hitPoints;
                opponent.OnReceiveHit(damage);
            }
        }
    }

    /// <summary>
    /// Collects active, not unloading units within radius horizontally from point, measured by
    /// transform.position.x. When includeAllUnits is true, both user and enemy pools are searched;
    /// when false, only the pool opposing the parent's side.
    /// </summary>
    private List<SceneItemBaseCtrl> _GetOpponentsOnRadius(Vector3 point, float radius, bool includeAllUnits = true)
    {
        List<SceneItemBaseCtrl> opponents = new List<SceneItemBaseCtrl>();
        if (includeAllUnits || _parent.isEnemy)
        {
            // User units are read up to amountToPool, while enemy units are read over the whole
            // array length.
            for (int i = 0; i < SceneController.instance.userUnitsPooler.amountToPool; i++)
            {
                SceneItemBaseCtrl item = SceneController.instance.userUnitsPooler.pooledItems[i];
                if (item.gameObject.activeInHierarchy && !item.waitingToUnload && item.itemData.healthPoints != 0)
                {
                    float diff = Mathf.Abs(item.transform.position.x - point.x);
                    if (diff <= radius)
                    {
                        opponents.Add(item);
                    }
                }
            }
        }

        if (includeAllUnits || !_parent.isEnemy)
        {
            SceneItemBaseCtrl[] enemyUnits = SceneController.instance.enemyUnitsPooler.pooledItems;
            for (int i = enemyUnits.Length - 1; i >= 0; i--)
            {
                if (enemyUnits[i].gameObject.activeInHierarchy && !enemyUnits[i].waitingToUnload && enemyUnits[i].itemData.healthPoints != 0)
                {
                    float diff = Mathf.Abs(enemyUnits[i].transform.position.x - point.x);
                    if (diff <= radius)
                    {
                        opponents.Add(enemyUnits[i]);
                    }
                }
            }
        }
        return opponents;
    }

    /// <summary>
    /// Starts the delayed blast once; the reference is only cleared by Unload, so it does not start
    /// again until the item is re-initialised.
    /// </summary>
    public void UpdateAttackForGranade()
    {
        if (_doAttackForGranadeCoroutine == null)
        {
            _doAttackForGranadeCoroutine = _DoAttackForGranade();
            StartCoroutine(_doAttackForGranadeCoroutine);
        }
    }

    public void AttackForGranade(Vector3 point)
    {
        // Sets the shared _radius to the full splash radius before the blast.
        _radius = _parent.itemData.splashAttackRadius;
        _parent.PlayAttackEffects();
        DoSplashAttackOnPoint(point, _radius);
    }

    private IEnumerator _DoAttackForGranade()
    {
        // After a fixed 0.3 s delay, the blast goes off at the item's own position; the camera
        // shakes and the item unloads itself.
        yield return new WaitForSeconds(0.3f);
        AttackForGranade(_parent.transform.position);
        CameraController.instance.ShakeCamera();
        _parent.Unload();
    }


    /// <summary>
    /// Plays effects at the impact point and deals full splash damage around it, hitting both
    /// sides.
    /// </summary>
    public void OnArrivedProjectile(Vector3 point)
    {
        _parent.PlayAttackEffects(0, point);
        DoSplashAttackOnPoint(point, _parent.itemData.splashAttackRadius);
        CameraController.instance.ShakeCamera();
    }

    public void UpdateAttackForUserArtillery()
    {
        // Once the barrage is active, every frame may fire a shell; before that, the start
        // coroutine is launched if cycles remain.
        if (_isAttackStartedForUserArtillery)
        {
            AttackForUserArtillery(_parent.transform.position);
        }
        else
        {
            if (_parent.itemData.attackCycles == -1 || _attackCycle < _parent.itemData.attackCycles)
            {
                if (_doAttackForUserArtilleryCoroutine == null)
                {
                    _doAttackForUserArtilleryCoroutine = _DoAttackForUserArtillery();
                    StartCoroutine(_doAttackForUserArtilleryCoroutine);
                }
            }
        }
    }

    public void AttackForUserArtillery(Vector3 point)
    {
        if (_parent.itemData.splashAttackRadiusSpeed > 0)
        {
            // A growing barrage widens its radius each frame, and that radius is passed to
            // DoSplashAttackOnPoint capped at splashAttackRadius.
            _radius += Time.deltaTime * _parent.itemData.splashAttackRadiusSpeed;
        }
        // A shell lands only once every hitSpeed seconds.
        if (Time.time - _lastHitTime >= _parent.itemData.hitSpeed)
        {
            // Impacts scatter randomly from 0 to half of attackRange toward +x for both sides;
            // with attackRange 6, shells land 0 to 3 units right of the given point.
            point.x += UnityEngine.Random.Range(0f, _parent.attackRange/2);
            transform.position = point;
            _parent.PlayAttackEffects();
            _lastHitTime = Time.time;
            float clampedRadius = Mathf.Clamp(_radius, 0, _parent.itemData.splashAttackRadius);
            DoSplashAttackOnPoint(point, clampedRadius, true);
            // Each shell counts as one cycle, so attackCycles limits how many times
            // UpdateAttackForUserArtillery may start a new barrage.
            _attackCycle += 1;
        }
    }

    

    private IEnumerator _DoAttackForUserArtillery()
    {
        // Waits a random start delay, then keeps the barrage active for hitSpeed × attackCycles
        // seconds (for example, 0.5 × 6 = 3 s) before clearing its flag and reference.
        float timeToStartAttack = Random.Range(_parent.itemData.attackStartTimeMin, _parent.itemData.attackStartTimeMax);
        yield return new WaitForSeconds(timeToStartAttack);
        if (!_parent.isDestroyed)
        {
            _isAttackStartedForUserArtillery = true;
            if (_parent.itemData.splashAttackRadiusSpeed > 0)
            {
                _radius = 0;
            }
            else
            {
                _radius = _parent.itemData.splashAttackRadius;
            }

            yield return new WaitForSeconds(_parent.itemData.hitSpeed * _parent.itemData.attackCycles);
            _doAttackForUserArtilleryCoroutine = null;
            _isAttackStartedForUserArtillery = false;
        }
    }

    public void UpdateAttackForAircraft()
    {
        // Once the run is active, each frame may fire at the current strafing point, which moves
        // forward after every shot.
        if (_isAttackStartedForAircraft)
        {
            AttackForAircraft(_aircraftAttackCurrentPos);
        }
        else
        {
            if (_parent.itemData.attackCycles == -1 || _attackCycle < _parent.itemData.attackCycles)
            {
                // While waiting to start, the sweep is recomputed every frame, so the start point
                // follows the parent until the coroutine begins. With attackCycles 8 the step is
                // 0.5; a user aircraft at x=10 starts at x=8 and moves +0.5 per shot.
                _aircraftAttackStepDistance = _aircraftAttackRange / _parent.itemData.attackCycles;
                _aircraftAttackCurrentPos = _parent.transform.position;
                // User aircraft start half the sweep behind them in -x and move toward +x; enemies
                // start ahead in +x and move toward -x.
                _aircraftAttackCurrentPos.x += (_parent.isEnemy ? 1 : -1) * _aircraftAttackRange / 2;
                _aircraftAttackInitialPosY = _aircraftAttackCurrentPos.y;

                if (_doAttackForAircraftCoroutine == null)
                {
                    _doAttackForAircraftCoroutine = _DoAttackForAircraft();
                    StartCoroutine(_doAttackForAircraftCoroutine);
                }
            }
        }
    }

    public void AttackForAircraft(Vector3 point)
    {
        // Each shot jitters vertically by up to 0.1 around the Y recorded when the run was set up.
        point.y = _aircraftAttackInitialPosY + Random.Range(-0.1f, 0.1f);
        if (Time.time - _lastHitTime >= _parent.itemData.hitSpeed)
        {
            for (int i = 0; i < _parent.itemData.attackFXs.Length; i++)
            {
                SceneController.instance.ShowParticle(_parent.itemData.attackFXs[i], point, 0, 10);
            }
            
            // The gun point comes from prefabInstance, which must exist for the trail rotation and
            // origin.
            Vector3 aimTarget = point - _parent.RenderHelper.prefabInstance.GunPoint.transform.position;
            // The trail is rotated by the counterclockwise angle from +x toward the impact point,
            // the same way the cannon angle is measured in Attack.
            float bulletRotation = Vector3.SignedAngle(aimTarget, Vector3.right, -Vector3.forward);


            SceneController.instance.ShowParticle("Trail01", _parent.RenderHelper.prefabInstance.GunPoint.transform.position, bulletRotation, 1);
            if (_parent.itemData.attackSound != null)
            {
                SoundController.instance.PlaySoundEffect(_parent.itemData.attackSound, false, _parent.itemData.attackSoundVolume);
            }
            _lastHitTime = Time.time;
            // Uses the shared _radius set when the run started, so a growing radius is not
            // increased here.
            DoSplashAttackOnPoint(point, _radius, true);
            _attackCycle += 1;
            if (_parent.isEnemy)
            {
                _aircraftAttackCurrentPos.x -= _aircraftAttackStepDistance;
            }
            else
            {
                _aircraftAttackCurrentPos.x += _aircraftAttackStepDistance;
            }
        }
    }

    private IEnumerator _DoAttackForAircraft()
    {
        float timeToStartAttack = Random.Range(_parent.itemData.attackStartTimeMin, _parent.itemData.attackStartTimeMax);
        yield return new WaitForSeconds(timeToStartAttack);

        // The engine sound plays after the start delay, before the destroyed check.
        SoundController.instance.PlaySoundEffect("aircraft", false, 1f);

        if (!_parent.isDestroyed)
        {
            _isAttackStartedForAircraft = true;
            if (_parent.itemData.splashAttackRadiusSpeed > 0)
            {
                _radius = 0;
            }
            else
            {
                _radius = _parent.itemData.splashAttackRadius;
            }

            _parent.RenderHelper.SetState(Data.State.ATTACK);

            // Keeps the run active for hitSpeed × attackCycles seconds, then stops firing and
            // kills the parent 2 seconds later.
            yield return new WaitForSeconds(_parent.itemData.hitSpeed * _parent.itemData.attackCycles);
            _doAttackForAircraftCoroutine = null;
            _isAttackStartedForAircraft = false;
            yield return new WaitForSeconds(2);
            _parent.Kill();

        }
    }
    #endregion
}
