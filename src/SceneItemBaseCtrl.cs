/*
 * Drives one battlefield unit or building through its life. SetData loads its stats for the
 * current level and wires the render, UI, walk, attack and special helpers to it. Walking
 * callbacks then move it between trenches and guard positions. OnReceiveHit scales damage for gas,
 * shields and boosters before subtracting health, and at zero health Kill stops the helpers,
 * reports the death to SceneController and starts the timer that Update uses to unload the item.
 * Attack effects are killed through OnItemKilledEvent when the item dies, and SetData must run
 * first because most methods read itemData and the helpers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class SceneItemBaseCtrl : MonoBehaviour
{
    // Events
    public UnityAction OnItemKilledEvent = null;
    public UnityAction OnItemMovedEvent = null;

    // Helpers
    public SceneItemRenderHelperCtrl RenderHelper = null;
    public SceneItemUIHelperCtrl UIHelper = null;
    public SceneItemWalkHelperCtrl WalkHelper = null;
    public SceneItemAttackHelperCtrl AttackHelper = null;
    public SceneItemSpecialHelperCtrl SpecialHelper = null;
    public Transform DeadStateParticleInstantiatePosition = null;

    // Data
    public Data.SceneItemData itemData = null;
    /// <summary>
    /// Used as the key in the multiplayer kill lists and in room events.
    /// </summary>
    public string instanceId = null;
    public bool isEnemy = false;
    public bool isBoss = false;
    public int itemLevel = 0;
    /// <summary>
    /// Starts at 999 for enemies and -1 for user units, and is replaced when a trench is reached.
    /// </summary>
    public int currentTrenchIndex = 0;
    public bool isInTrench = false;
    public bool isDestroyed = false;
    public bool isMaskActivated = false;
    public float randomParameter = 0.0f;
    public bool finishedEntry = false;
    public float lastAimedTime = 0.0f;
    public bool leftVisibleOnScreen = false;
    public bool rightVisibleOnScreen = false;
    public bool isVisibleOnScreen = false;
    public int healthPoints = 0;
    public int hitPoints = 0;
    public float attackRange = 0.0f;
    /// <summary>
    /// Raised by 4 each time a hit from this item reaches OnReceiveHit, and reset to 0 by SetData
    /// and Kill.
    /// </summary>
    public int cruelness = 0;
    public bool waitingToUnload = false;
    /// <summary>
    /// Time.time at Kill, compared against the unload delay in Update.
    /// </summary>
    private float killedTime = 0.0f;
    private bool isTrenchOpenForMultiplayer = false;
    public float initialShieldDeactivationTime = 0.0f;
    public bool initialShieldEnded = false;
    /// <summary>
    /// Trench whose guard position was last assigned; -1 means none, so the next assignment is not
    /// rejected as a repeat.
    /// </summary>
    private int _targetGuardTrench = -1;
    public bool guardPositionReached = false;
    /// <summary>
    /// Particles from the latest PlayAttackEffects call; each call replaces the list.
    /// </summary>
    private List<ParticleItemCtrl> _attackFxs = null;
    private Vector3 _currentPosition;
    public float currentPositionX = 0.0f;

    /* ==============================
     * MONOBEHAVIOUR
     * ============================== */

    void Update()
    {
        // Set by Kill, so the item stays visible in its destroyed state for the delay; vehicles
        // unload at once.
        if(waitingToUnload)
        {
            float unloadDelay = 3.5f;

            if(itemData.itemId == (int)Data.SceneItemIDs.GAS)
            {
                unloadDelay = 3.5f;
            }
            else if(itemData.isVehicle)
            {
                unloadDelay = 0.0f;
            }

            // If destroyAfterKill is false this never passes, so waitingToUnload stays set and the
            // item is not unloaded here.
            if(Time.time - killedTime > unloadDelay && itemData.destroyAfterKill)
            {
                Unload();

                // Vehicles and the listed item ids unload without the dead-state particle; its
                // position is supplied by SceneItemPrefabCtrl.SetState.
                if(!itemData.isVehicle && itemData.itemId != (int)Data.SceneItemIDs.GAS && itemData.itemId != (int)Data.SceneItemIDs.AIRCRAFT && itemData.itemId != (int)Data.SceneItemIDs.GENERATOR && itemData.itemId != (int)Data.SceneItemIDs.MONEY_BONUS_ITEM && itemData.itemId != (int)Data.SceneItemIDs.ARTILLERY)
                {
                    SceneController.instance.ShowParticle("DeadStateParticleSystem", DeadStateParticleInstantiatePosition.position, 0.0f, 1.5f);
                }

                waitingToUnload = false;
            }
        }

        // Flips once, after the initialShieldDeactivationTime set in SetData.
        if(!initialShieldEnded && Time.time >= initialShieldDeactivationTime)
        {
            initialShieldEnded = true;
        }
    }

    /* ==============================
     * INIT
     * ============================== */

    public void SetData(int itemId, string instanceId, bool isEnemy, Vector3 position)
    {
        // A null instanceId asks SceneController for an unused one; the lines below reset the
        // per-life fields so values from an earlier SetData call do not carry over.
        if(instanceId == null)
        {
            this.instanceId = SceneController.instance.GetUnusedInstanceId();
        }
        else
        {
            this.instanceId = instanceId;
        }

        isDestroyed = false;
        randomParameter = Random.Range(-1.0f, 1.0f);
        itemData = Items.instance.GetSceneItemById(itemId);
        this.isEnemy = isEnemy;
        isBoss = Utils.GetBossItemFromUnit(itemId) != -1;
        // _GetItemLevel reads isBoss and isEnemy, so both are set first; the level then selects
        // health, damage and range.
        itemLevel = _GetItemLevel();
        healthPoints = (int)Utils.GetLevelItemValue(itemData, itemLevel, isBoss, ConfigurationItemComponentCtrl.Type.HEALTH);
        hitPoints = (int)Utils.GetLevelItemValue(itemData, itemLevel, isBoss, ConfigurationItemComponentCtrl.Type.DAMAGE);
        attackRange = Utils.GetLevelItemValue(itemData, itemLevel, isBoss, ConfigurationItemComponentCtrl.Type.RANGE);
        cruelness = 0;
        isInTrench = false;
        // Set before any trench is reached, then replaced in OnUserUnitReachedTrench or
        // OnEnemyUnitReachedTrench.
        currentTrenchIndex = isEnemy ? 999 : -1;
        OnItemMovedEvent = null;
        SetPosition(position);
        lastAimedTime = 0.0f;
        waitingToUnload = false;

        // RenderHelper.SetParent builds the visuals from itemData and isEnemy, so it must follow
        // the lines above.
        RenderHelper.SetParent(this);
        UIHelper.SetParent(this);

        _targetGuardTrench = -1;

        WalkHelper.SetParent(this);
        // Clearing the delegate first drops the handler an earlier SetData added, leaving one
        // trench handler that matches the side.
        WalkHelper.OnReachedTrench = null;
        WalkHelper.OnReachedGuardPosition = null;

        if(isEnemy)
        {
            WalkHelper.OnReachedTrench += OnEnemyUnitReachedTrench;
        }
        else
        {
            WalkHelper.OnReachedTrench += OnUserUnitReachedTrench;
        }

        // Only walkable units that do not run and hit get a guard position: user units at lower x
        // than their occupied trench, enemies at higher x.
        if(!itemData.runAndHit && itemData.isWalkable)
        {
            if(!isEnemy)
            {
                AssignNewGuardDistance();
            }
            else
            {
                AssignNewGuardDistanceEnemy();
            }

            WalkHelper.OnReachedGuardPosition += OnUnitReachedGuardPosition;
        }

        AttackHelper.SetParent(this);

        isMaskActivated = false;
        OnItemKilledEvent = null;
        _attackFxs = null;
        isTrenchOpenForMultiplayer = false;

        if(itemData.specialItemTime > 0.0f)
        {
            SpecialHelper.SetParent(this);
        }

        // Stops any entry or trench-wait coroutine still pending from earlier use of this object
        // before a new entry starts.
        StopAllCoroutines();

        // Items with no entryTime can act at once; otherwise _InitEntry plays the entry state and
        // sets finishedEntry after entryTime seconds.
        finishedEntry = itemData.entryTime <= 0.0f;

        if(!finishedEntry)
        {
            InitEntry();
        }

        // Only user units get an initial shield window; enemies start with it already ended.
        if(!isEnemy)
        {
            initialShieldDeactivationTime = Time.time + itemData.initialShieldTime;
            initialShieldEnded = false;
            return;
        }

        initialShieldEnded = true;
    }

    private void InitEntry()
    {
        StartCoroutine(_InitEntry());
    }

    private IEnumerator _InitEntry()
    {
        RenderHelper.SetState(Data.State.ENTRY);

        yield return new WaitForSeconds(itemData.entryTime);

        finishedEntry = true;
    }

    private int _GetItemLevel()
    {
        // Bosses use the stored boss level, falling back to 0 if no boss id matches.
        if(isBoss)
        {
            int bossId = Utils.GetBossItemFromUnit(itemData.itemId);

            if(bossId == -1)
            {
                return 0;
            }

            return LocalStore.instance.GetBossLevel(bossId);
        }

        // Enemies take the level of the upgrade with the highest required wins that campaignWins
        // reaches, and upgrade ids with no level item are skipped. Example: upgrades needing 0, 5
        // and 10 wins, with 7 campaign wins, give the level of the 5-win upgrade.
        if(isEnemy)
        {
            int level = 0;
            int campaignWins = LocalStore.instance.campaignWins;
            int bestRequiredWins = -1;

            foreach(KeyValuePair<int, int> curUpgrade in itemData.npcUnitUpgrades)
            {
                int upgradeId = curUpgrade.Key;
                int requiredWins = curUpgrade.Value;
                Data.UnitLevelItemData levelItem = Items.instance.GetUnitLevelItemById(upgradeId);

                if(levelItem != null && campaignWins >= requiredWins && requiredWins > bestRequiredWins)
                {
                    level = levelItem.level;
                    bestRequiredWins = requiredWins;
                }
            }

            return level;
        }

        // User units use the player's stored level for this item.
        return LocalStore.instance.GetItemLevel(itemData.itemId);
    }

    /* ==============================
     * GUARD POSITIONS
     * ============================== */

    public bool AssignNewGuardDistance()
    {
        // No occupied trench (-1) falls back to the first trench.
        int trenchIndex = SceneController.instance.stage.occuppiedTrench;

        if(trenchIndex == -1)
        {
            trenchIndex = 0;
        }

        // Example: a trench at x 4 and a guardDistance of 1.5 give 2.5. This is accepted only for
        // a new trench and only if it lies beyond the current guard x, say 2.0, so user guard
        // positions only move toward higher x. The method returns true so the caller can restart
        // the walk.
        float guardPositionX = SceneController.instance.stage.WaypointsHelper.Trenches[trenchIndex].position.x - itemData.guardDistance;

        if(_targetGuardTrench != trenchIndex && guardPositionX > WalkHelper.guardPositionX)
        {
            WalkHelper.guardPositionX = guardPositionX;
            _targetGuardTrench = trenchIndex;
            guardPositionReached = false;
            return true;
        }

        return false;
    }

    public bool AssignNewGuardDistanceEnemy()
    {
        int trenchIndex = SceneController.instance.stage.occuppiedTrenchEnemy;

        // Clamps an index past the last trench down to the last trench.
        if(trenchIndex > SceneController.instance.stage.WaypointsHelper.Trenches.Length - 1)
        {
            trenchIndex = SceneController.instance.stage.WaypointsHelper.Trenches.Length - 1;
        }

        // Mirror of the user rule: the spot lies guardDistance beyond the trench in x and is taken
        // only if it is smaller than the current guard x.
        float guardPositionX = SceneController.instance.stage.WaypointsHelper.Trenches[trenchIndex].position.x + itemData.guardDistance;

        if(_targetGuardTrench != trenchIndex && guardPositionX < WalkHelper.guardPositionX)
        {
            WalkHelper.guardPositionX = guardPositionX;
            _targetGuardTrench = trenchIndex;
            guardPositionReached = false;
            return true;
        }

        return false;
    }

    /* ==============================
     * CALLBACKS
     * ============================== */

    public void OnUserUnitReachedTrench(int trenchIndex)
    {
        isInTrench = true;
        currentTrenchIndex = trenchIndex;

        // Run-and-hit units stop in the trench they reach; other units keep walking toward their
        // guard position.
        if(itemData.runAndHit)
        {
            WalkHelper.StopWalk();
        }
        else
        {
            WalkHelper.StartWalk();
        }

        SceneController.instance.stage.OnUserUnitReachedTrench(this);
    }

    public void OnEnemyUnitReachedTrench(int trenchIndex)
    {
        isInTrench = true;
        currentTrenchIndex = trenchIndex;
        WalkHelper.StopWalk();

        // The stage is told before the tutorial check, so trench occupancy updates even in the
        // tutorial, where the unit then stays put and no defeat follows.
        SceneController.instance.stage.OnEnemyUnitReachedTrench(this);

        if(TutorialController.instance.isTutorialPlaying)
        {
            return;
        }

        // Outside the tutorial, the unit leaves again after the random wait in
        // _OnEnemyUnitReachedTrench.
        StartCoroutine(_OnEnemyUnitReachedTrench());

        // A boss reaching a trench ends the mission in defeat.
        if(isBoss)
        {
            SceneController.instance.Defeated();
        }
    }

    public void OnUnitReachedGuardPosition()
    {
        WalkHelper.StopWalk();
        guardPositionReached = true;

        // Units that attack from a trench count as in a trench once they reach their guard
        // position.
        if(itemData.inTrenchAttack)
        {
            isInTrench = true;
        }
    }

    private IEnumerator _OnEnemyUnitReachedTrench()
    {
        // The wait is drawn between the mission's min and max. If the unit has died, or it attacks
        // from the trench, it stays.
        float waitTime = Random.Range(SceneController.instance.stage.missionData.waitTimeMin, SceneController.instance.stage.missionData.waitTimeMax);

        yield return new WaitForSeconds(waitTime);

        if(!isDestroyed && !itemData.inTrenchAttack)
        {
            OpenCurrentTrenchAndTriggerWalk();
        }
    }

    public void OpenTrench()
    {
        isInTrench = false;
        WalkHelper.StartWalk();
    }

    /* ==============================
     * DAMAGE
     * ============================== */

    public void OnReceiveHit(SceneItemBaseCtrl attacker)
    {
        // Gas attack
        if(attacker.itemData.itemId == (int)Data.SceneItemIDs.GAS)
        {
            // Gas hits do nothing to masked targets or to items not attackable by gas.
            if(isMaskActivated)
            {
                return;
            }

            if(!itemData.isAttackableByGas)
            {
                return;
            }
        }

        float damage = attacker.hitPoints;

        // Enemy hits are 1.5 times stronger in multiplayer against the NPC.
        if(attacker.isEnemy && SceneController.instance.isOnMultiplayerMode && MultiplayerController.instance.mode == Data.MultiplayerMode.NPC)
        {
            damage *= 1.5f;
        }

        // Shields cut non-splash damage to a fifth, but never below 1. For example, 12 becomes 2.4
        // and is later truncated to 2, while 3 becomes 0.6 and is raised to 1.
        if(itemData.hasShield && attacker.itemData.splashAttackRadius == 0.0f)
        {
            damage = 0.2f * damage;

            if(damage <= 1.0f)
            {
                damage = 1.0f;
            }
        }

        // The attacker's cruelness rises even if the target then ignores the hit below.
        attacker.cruelness += 4;

        OnReceiveHit(damage);
    }

    public void OnReceiveHit(float damage)
    {
        if(isDestroyed)
        {
            return;
        }

        // In multiplayer modes other than NPC, hits on user units are ignored here.
        if(SceneController.instance.isOnMultiplayerMode && MultiplayerController.instance.mode != Data.MultiplayerMode.NPC && !isEnemy)
        {
            return;
        }

        // The shield booster makes user units immune, and the 2X attack booster doubles damage to
        // enemies.
        if(!isEnemy && SceneController.instance.isShieldBoosterPackActive)
        {
            return;
        }

        if(isEnemy && SceneController.instance.isAttack2XBoosterPackActive)
        {
            damage *= 2.0f;
        }

        // Damage is truncated to an int, so 2.9 costs 2 health.
        healthPoints -= (int)damage;

        if(healthPoints <= 0)
        {
            // Kill handles the death; only surviving items show the damage number and refresh
            // their health bars.
            Kill();
        }
        else
        {
            UIHelper.ShowRaisingText(((int)damage).ToString(), Color.red, null, 2.0f, false);
            UIHelper.RefreshHealthBar();

            if(isBoss)
            {
                GameOverlayWindowCtrl.instance.BossHealthComponent.Refresh();
            }
        }

        if(hitPoints > 0)
        {
            // Runs on the killing hit too, when this item's hitPoints is above zero; the splatter
            // is turned 180 degrees for enemies.
            Vector3 splatterPosition = RenderHelper.transform.position + new Vector3(Random.Range(-0.05f, 0.05f), Random.Range(-0.05f, 0.05f), 0.0f);
            SceneController.instance.ShowParticle("BloodSplatterFX", splatterPosition, isEnemy ? 180 : 0, 2.0f);

            Vector3 splashPosition = RenderHelper.RenderContainer.transform.position + new Vector3(Random.Range(-0.1f, 0.1f), Random.Range(-0.1f, -0.5f), 0.0f);
            SceneController.instance.ShowParticle("BloodSplashFX", splashPosition, 0.0f, 10.0f);
        }
    }

    public void Kill()
    {
        // isDestroyed is set before OnUnitKilled, so further hits are ignored. killedTime and
        // waitingToUnload start the unload delay in Update.
        healthPoints = 0;
        cruelness = 0;
        WalkHelper.StopWalk();
        RenderHelper.SetState(Data.State.DESTROYED);
        UIHelper.OnUnitKilled();
        SpecialHelper.OnUnitKilled();
        isDestroyed = true;
        killedTime = Time.time;
        waitingToUnload = true;

        OnUnitKilled();
    }

    /// <summary>
    /// Hides the item and releases its visuals and helpers; SetData is needed before the object is
    /// used again.
    /// </summary>
    public void Unload()
    {
        gameObject.SetActive(false);
        RenderHelper.Unload();
        UIHelper.Unload();
        SpecialHelper.Unload();
    }

    public void OnUnitKilled()
    {
        // Deaths before the war starts are not counted, reported or broadcast, and the killed
        // event and fade-out are skipped.
        if(!SceneController.instance.warStarted)
        {
            return;
        }

        SceneController.instance.OnUnitKilled(this);

        if(!isEnemy)
        {
            SceneController.instance.deathCount++;
        }

        if(OnItemKilledEvent != null)
        {
            OnItemKilledEvent.Invoke();
        }

        // In multiplayer, enemy deaths are recorded and sent to the room, while user deaths are
        // only recorded.
        if(SceneController.instance.isOnMultiplayerMode)
        {
            if(isEnemy)
            {
                SceneController.instance.killedUnits.Add(instanceId);
                SceneController.instance.stage.MultiplayerHelper.EmitRoomActionForUnitEvents(instanceId, "unitKilled", null);
            }
            else
            {
                SceneController.instance.diedUnits.Add(instanceId);
            }
        }

        // Killing the boss in a boss mission wins it.
        if(SceneController.instance.currentMissionType == Data.MissionType.BOSSES && isBoss)
        {
            SceneController.instance.Victory();
        }

        // The visible fade begins only after the 8-second wait in
        // SceneItemRenderHelperCtrl._FadeOut.
        RenderHelper.FadeOut(2.0f);
    }

    public void OpenCurrentTrenchAndTriggerWalk()
    {
        // Leaves the trench only while the stage counts more enemy units in it than stationary
        // ones.
        if(SceneController.instance.stage.GetUnitsCountEnemy(currentTrenchIndex) > SceneController.instance.stage.GetStationaryUnitsCount(currentTrenchIndex))
        {
            OpenTrench();
        }
    }

    public void OnOccuppiedNewTrench()
    {
        // Called when a new trench is occupied; walking restarts only if AssignNewGuardDistance
        // moved the guard spot.
        if(!itemData.runAndHit && itemData.isWalkable && AssignNewGuardDistance())
        {
            WalkHelper.StartWalk();
        }
    }

    public void OnOccuppiedNewTrenchEnemy()
    {
        if(!itemData.runAndHit && itemData.isWalkable && AssignNewGuardDistanceEnemy())
        {
            WalkHelper.StartWalk();
        }
    }

    public void ActivateMask(bool isTrue)
    {
        // isMaskActivated is what blocks gas damage in OnReceiveHit.
        isMaskActivated = isTrue;
        RenderHelper.WearMask(isTrue);
    }

    /* ==============================
     * ATTACK EFFECTS
     * ============================== */

    public void PlayAttackEffects(float angle = 0)
    {
        // Each call replaces the list, so _KillAttackEffects kills only the latest particles.
        _attackFxs = new List<ParticleItemCtrl>();

        if(itemData.attackSound != null)
        {
            SoundController.instance.PlaySoundEffect(itemData.attackSound, false, itemData.attackSoundVolume);
        }

        if(itemData.attackFXs != null && itemData.attackFXs.Length != 0)
        {
            // Effects need a visual to take a gun point from, and the sprite's gun point is
            // preferred over the prefab's.
            if(RenderHelper.prefabInstance != null || RenderHelper.spriteInstance != null)
            {
                Vector3 gunPointPosition = RenderHelper.spriteInstance != null ? RenderHelper.spriteInstance.GunPoint.transform.position
                    : RenderHelper.prefabInstance != null ? RenderHelper.prefabInstance.GunPoint.transform.position
                    : new Vector3(999.0f, 999.0f, 999.0f);

                for(int i = 0; i < itemData.attackFXs.Length; i++)
                {
                    ParticleItemCtrl particle = SceneController.instance.ShowParticle(itemData.attackFXs[i], gunPointPosition, angle, -1.0f);
                    _attackFxs.Add(particle);
                }

                // Artillery
                if(itemData.itemId == (int)Data.SceneItemIDs.USER_ARTILLERY && SceneController.instance.isOnMultiplayerMode)
                {
                    // In multiplayer, the artillery shot's position is sent to the room.
                    SceneController.instance.stage.MultiplayerHelper.EmitRoomActionForArtillery(gunPointPosition);
                }

                // Hooks cleanup so these particles are killed when the item dies.
                OnItemKilledEvent += _KillAttackEffects;
            }
        }
    }

    public void PlayAttackEffects(float angle, Vector3 position)
    {
        // Same as the other overload, but the effects spawn at the given position instead of the
        // gun point.
        _attackFxs = new List<ParticleItemCtrl>();

        if(itemData.attackSound != null)
        {
            SoundController.instance.PlaySoundEffect(itemData.attackSound, false, itemData.attackSoundVolume);
        }

        if(itemData.attackFXs != null && itemData.attackFXs.Length != 0)
        {
            if(RenderHelper.prefabInstance != null || RenderHelper.spriteInstance != null)
            {
                for(int i = 0; i < itemData.attackFXs.Length; i++)
                {
                    ParticleItemCtrl particle = SceneController.instance.ShowParticle(itemData.attackFXs[i], position, angle, -1.0f);
                    _attackFxs.Add(particle);
                }

                // Artillery
                if(itemData.itemId == (int)Data.SceneItemIDs.USER_ARTILLERY && SceneController.instance.isOnMultiplayerMode)
                {
                    SceneController.instance.stage.MultiplayerHelper.EmitRoomActionForArtillery(position);
                }

                OnItemKilledEvent += _KillAttackEffects;
            }
        }
    }

    private void _KillAttackEffects()
    {
        if(_attackFxs != null && _attackFxs.Count > 0)
        {
            foreach(ParticleItemCtrl curAttackFx in _attackFxs)
            {
                // Entries may be null and are skipped.
                if(curAttackFx != null)
                {
                    curAttackFx.Kill();
                }
            }
        }
    }

    /* ==============================
     * SETTERS && GETTERS
     * ============================== */

    public Vector3 GetPosition()
    {
        return _currentPosition;
    }

    public float GetPositionX()
    {
        return currentPositionX;
    }

    public void SetPosition(Vector3 position)
    {
        // Keeps the cached position and x in step with the transform; OnItemMovedEvent listeners
        // run after the move.
        _currentPosition = position;
        currentPositionX = position.x;
        transform.position = position;

        if(OnItemMovedEvent != null)
        {
            OnItemMovedEvent.Invoke();
        }
    }

    private float GetEnemyWaitTime()
    {
        int level = 0;
        float difficulty = 0.0f;

        if(SceneController.instance.currentMissionType == Data.MissionType.CAMPAIGN)
        {
            Data.MissionItemData missionItem = Items.instance.GetMissionItem(SceneController.instance.currentMission);
            level = SceneController.instance.currentMission;
            difficulty = (int)missionItem.difficulty;
        }
        else if(SceneController.instance.currentMissionType == Data.MissionType.BOSSES)
        {
            Data.MissionItemData missionItem = Items.instance.GetLinkedMissionItemFromBossId(SceneController.instance.currentMission);
            level = LocalStore.instance.GetBossLevel(SceneController.instance.currentMission);
            difficulty = (int)missionItem.difficulty;
        }

        return 16.0f - level / 12.0f - difficulty;
    }
}
