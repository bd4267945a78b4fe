/*
 * Runs one battle at a time as a scene-wide singleton: Init prepares pools and either opens a menu
 * or starts the first campaign, LoadCampaign or LoadBoss builds the stage and InitLoadMission
 * resets every per-battle flag, counter and timer, and UnloadMission tears it all down again.
 * Units, prefabs, sprites, UI pieces, particles and projectiles come from poolers and go back to
 * them, with lookups matching a requested name against each pooler's prefab name. Every purchase
 * goes through UseCost, which checks and deducts courage, rage, coins, cash or fuel, and enemy
 * kills feed courage bonuses and rage back in. Timed effects such as masks, artillery and aircraft
 * delays run as coroutines, while fuel refills and booster packs run as TimeJobs that Update
 * advances each frame. Most actions are ignored unless warStarted is set, and warEnded makes
 * Victory and Defeated act only once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static Data;
using UnityEngine.Events;

public class SceneController : MonoBehaviour {

	/// <summary>
	/// Assigned in Awake; other scripts reach the controller through this field, so a second
	/// controller in the scene would replace the first.
	/// </summary>
	public static SceneController instance;
	public SceneItemBaseCtrl SceneItemBase;
	public StageItemBaseCtrl StageItemBase;
	public bool cullingEnabled;
	public GameObject UIRoot;
	public GameObject Design;
	public GameObject StageItemBGContainer;
	public GameObject StageContainer;
	public GameObject SceneItemContainer;
	public GameObject ParticlesContainer;
    public GameObject ArmaturePrefabsPoolContainer;
    public TimeJobs timeJobs;
	/// <summary>
	/// The stage instantiated for the current mission; it is destroyed and set to null by
	/// UnloadMission, so code that touches it between missions finds null.
	/// </summary>
	[HideInInspector] public StageItemBaseCtrl stage;
	public GameObject[] stagePrefabs;
	public GameObject[] stageItemBGPrefabs;
    public GameObject[] dynamicsItemPrefabs;
	/// <summary>
	/// currentMission holds a campaign id or a boss id depending on this type; LoadCampaign and
	/// LoadBoss set both.
	/// </summary>
	[HideInInspector] public MissionType currentMissionType;
	[HideInInspector] public int currentMission;
    /// <summary>
    /// Sum of courage spent through UseCost during the current mission, reset to zero by
    /// InitLoadMission.
    /// </summary>
    [HideInInspector] public int totalExpense;
    [HideInInspector] public int deathCount;
    /// <summary>
    /// Maps item id to how many times it was used this mission; InitLoadMission creates it, and
    /// IncrementUsedItems needs it to exist.
    /// </summary>
    [HideInInspector] public Dictionary<int, int> usedItems;
    #region Resources
    private int _currentCouragePoints;
    /// <summary>
    /// Every assignment fires OnChangeCouragePointsCountEvent, even when the value is unchanged, so
    /// an add followed by a clamp notifies listeners twice.
    /// </summary>
    [HideInInspector] public int currentCouragePoints {
		get{return _currentCouragePoints;}
		set{
			_currentCouragePoints = value;
			if (OnChangeCouragePointsCountEvent != null) {
				OnChangeCouragePointsCountEvent.Invoke ();
			}
		}
	}
	/// <summary>
	/// Plain UnityAction delegates rather than UnityEvents, so they are null until someone
	/// subscribes; both setters check for that before invoking.
	/// </summary>
	public UnityAction OnChangeCouragePointsCountEvent;
	public UnityAction OnChangeRagePointsEvent;
	private int _currentRagePoints;
	[HideInInspector] public int currentRagePoints {
		get{return _currentRagePoints;}
		set{
			_currentRagePoints = value;
			if (OnChangeRagePointsEvent != null) {
				OnChangeRagePointsEvent.Invoke ();
			}
		}
	}
	#endregion Resources
	/// <summary>
	/// warStarted is set by InitLoadMission and cleared by UnloadMission, and the drop methods
	/// return early while it is false; warEnded lets Victory or Defeated run only once; warPassed
	/// is true only after Victory.
	/// </summary>
	[HideInInspector] public bool warStarted = false;
	[HideInInspector] public bool warEnded = false;
	[HideInInspector] public bool warPassed = false;
	#region Gas
	/// <summary>
	/// Set and cleared by OnGasAttackStarted and OnGasAttackEnded; _StartEnemyWearMask reads
	/// isGasAttackUser after its wait to decide whether to mask the enemy side.
	/// </summary>
	[HideInInspector] public bool isGasAttackUser = false;
    [HideInInspector] public bool isGasAttackEnemy = false;
    #endregion Gas
    #region Mask
    /// <summary>
    /// Read when a unit spawns so that new units join their side's current mask state; UseMask sets
    /// them and _DeactivateMask clears them.
    /// </summary>
    [HideInInspector] public bool isMaskActivatedUser = false;
    [HideInInspector] public bool isMaskActivatedEnemy = false;
    #endregion Mask
    #region Artillery
    /// <summary>
    /// isOnArtilleryMode turns true only half a second after OnArtilleryMode; the officer is the
    /// user unit whose kill and move events are hooked while artillery is active.
    /// </summary>
    [HideInInspector] public bool isOnArtilleryMode = false;
    public SceneItemBaseCtrl artilleryControllingOfficer = null;
    #endregion Artillery
    #region Aircraft
    /// <summary>
    /// Like artillery, this flag is raised half a second after OnAircraftMode and cleared by
    /// ExitAircraft.
    /// </summary>
    [HideInInspector] public bool isOnAircraftMode = false;
    /// <summary>
    /// Set by DropUnit and by OnStopDragAndDrop to the unit they just spawned, and reset to null in
    /// Init.
    /// </summary>
    [HideInInspector] public SceneItemBaseCtrl lastDroppedUnit;
    #endregion Aircraft
    #region Level
    [HideInInspector]
    public UnityAction OnChangeLevelEvent;
    #endregion
    #region Multiplayer
    /// <summary>
    /// When set, drops, masks and wins are also sent to the room through the stage's
    /// MultiplayerHelper; UnloadMission clears it and OnDestroy ends the quick game if it is still
    /// set.
    /// </summary>
    [HideInInspector] public bool isOnMultiplayerMode = false;
	#endregion
    #region Mission Report
    [HideInInspector] public List<string> killedUnits;
    [HideInInspector] public List<string> diedUnits;
    #endregion
    #region Rewards
    /// <summary>
    /// Both stay null until something is added; InitLoadMission sets them back to null, and
    /// CheckAndUpdateEarnedRewards opens the collect window only when earnedRewards has entries.
    /// </summary>
    [HideInInspector] public Dictionary<int, int> earnedRewards;
    [HideInInspector] public Dictionary<int, int> earnedGifts;
    #endregion
    #region RawDataInfo
    /// <summary>
    /// Running total of money gained from killed enemies, compared against
    /// Items.instance.moneyBonusThresholdLimit to decide when a bonus item spawns.
    /// </summary>
    public int _gainedMoneyFromUnits = 0;
    #endregion
    #region Drag and Drop
    /// <summary>
    /// Item id waiting to be placed by drag and drop, or -1 when nothing is ready.
    /// </summary>
    public int _readyDropUnit;
    #endregion
    #region unit and enemy item pooler
    /// <summary>
    /// One pool per side; the counting and lookup methods scan only the first amountToPool entries
    /// and skip inactive units and units marked waitingToUnload.
    /// </summary>
    public SceneItemPooler userUnitsPooler;
    public SceneItemPooler enemyUnitsPooler;
	#endregion
	#region sceneItem prefab pooler
	/// <summary>
	/// Each pooler is found by comparing its itemToPool prefab name with a requested name, so
	/// pooled instances must keep the prefab's name for the Return methods to match them.
	/// </summary>
	public GameObjectPooler[] sceneItemPrefabsPoolers;
	#endregion
	#region sceneItem sprites pooler
	public GameObjectPooler[] sceneItemSpritesPoolers;
    #endregion
    #region sceneItem UI pooler
    public GameObjectPooler[] sceneItemUIPooler;
    #endregion
    #region particle pooler
    public GameObjectPooler[] particlesPooler;
	#endregion
	#region projectiles pooler
	public GameObjectPooler[] projectilesPooler;
	#endregion
	#region Fuel
	/// <summary>
	/// True while a TimeJob is pending to call CheckFuel again; StartRefillFuel returns early while
	/// it is set, so two refill chains do not run at once.
	/// </summary>
	[HideInInspector] public bool fuelRefilling = false;
    /// <summary>
    /// Credits every whole production period that has passed, restarts production with the leftover
    /// time, and schedules itself again for when the next unit is due. Example with productionTime
    /// 60 and a reported time of 150: changeFuelCount is 2, leftTime is 30, and remainTime is 60 -
    /// (150 - 120) = 30, so fuel rises by 2 (capped at max) and CheckFuel runs again after 30.
    /// </summary>
    public void CheckFuel()
    {
        fuelRefilling = false;
        ResourceItemData data = Items.instance.GetResourceItem((int)ResourceItemIDs.FUEL);
        // At or above the cap nothing is scheduled and fuelRefilling stays false, which lets
        // StartRefillFuel restart the chain once fuel is spent.
        if (LocalStore.instance.fuelCount >= data.max)
        {
            return;
        }
        // The value from GetFuelProductionTime is in the same units as data.productionTime, since
        // the two are divided and subtracted directly.
        int time = LocalStore.instance.GetFuelProductionTime();
        int changeFuelCount = (int)(time / data.productionTime);
        int remainTime = (int)data.productionTime - (time - changeFuelCount * (int)data.productionTime);
        if (changeFuelCount > 0)
        {
            LocalStore.instance.fuelCount += changeFuelCount;
            LocalStore.instance.fuelCount = Mathf.Clamp(LocalStore.instance.fuelCount, 0, data.max);
            if (LocalStore.instance.fuelCount < data.max)
            {
                // Restarting production with the remainder keeps partial progress toward the next
                // unit instead of discarding it.
                int leftTime = time % (int)data.productionTime;
                LocalStore.instance.StartFuelProduction(leftTime);
            }
        }
        // The job is only queued while fuel is below the cap, so the chain stops itself once fuel
        // is full.
        if (LocalStore.instance.fuelCount < data.max && remainTime > 0)
        {
            fuelRefilling = true;
            timeJobs.AddJob(new TimeJobs.JobData()
            {
                time = remainTime,
                callback = delegate ()
                {
                    CheckFuel();
                }
            });
        }
        // The main menu and the fuel listeners are refreshed on every run, including runs that add
        // no fuel.
        if (MainMenuWindowCtrl.instance != null)
        {
            MainMenuWindowCtrl.instance.Refresh();
        }
        if (LocalStore.instance.OnChangeFuelCountEvent != null)
        {
            LocalStore.instance.OnChangeFuelCountEvent.Invoke();
        }
    }
	/// <summary>
	/// UseCost calls this after spending fuel. Production restarts from zero and CheckFuel then
	/// schedules the first job, so listeners get the fuel event from CheckFuel and again here.
	/// </summary>
	public void StartRefillFuel(){
		if (fuelRefilling) {
			return;
		}
		ResourceItemData data = Items.instance.GetResourceItem ((int)ResourceItemIDs.FUEL);
		if (LocalStore.instance.fuelCount >= data.max) {
			return;
		}
		LocalStore.instance.StartFuelProduction (0);
        CheckFuel();
        if (LocalStore.instance.OnChangeFuelCountEvent != null) {
			LocalStore.instance.OnChangeFuelCountEvent.Invoke ();
		}
	}
	#endregion

	#region PowerPack
	[HideInInspector] public bool isAttack2XBoosterPackActive = false;
	[HideInInspector] public bool isProduction2XBoosterPackActive = false;
	[HideInInspector] public bool isShieldBoosterPackActive = false;
	#endregion PowerPack

	/// <summary>
	/// Unity runs every Awake before any Start, so other scripts can read instance from their Start
	/// methods. runInBackground is turned off only in the editor, so play stops advancing while the
	/// editor window is unfocused.
	/// </summary>
	void Awake(){
		instance = this;

		UIRoot.SetActive (true);
		Design.SetActive (false);
		if (Application.isEditor) {
			Application.runInBackground = false;
		}
	}

	/// <summary>
	/// Paired with the unsubscribe in OnDestroy so camera pans stop reaching a destroyed
	/// controller.
	/// </summary>
	void Start(){
		CameraController.instance.OnUpdateScenePan += OnUpdateScenePan;
	}

	void OnDestroy(){
		if (isOnMultiplayerMode) {
			MultiplayerController.instance.DestroyQuickGame ();
		}
		CameraController.instance.OnUpdateScenePan -= OnUpdateScenePan;
	}

	/// <summary>
	/// Regaining focus and resuming from pause both route to OnFocusApp.
	/// </summary>
	void OnApplicationFocus(bool hasFocus) {  
		if (hasFocus) {
			OnFocusApp ();
		}
	}

	void OnApplicationPause(bool pauseStatus) {   
		if (!pauseStatus) {
			OnFocusApp ();
		}
	}

	public void OnFocusApp(){
	}
		
	/// <summary>
	/// Order matters: timeJobs must exist before CheckFuel at the end queues its job, and the
	/// poolers must be initialised before LoadCampaign can spawn into them. A player who has not
	/// seen the reward tutorial and has no campaign wins goes straight into the first campaign;
	/// everyone else gets the login or main menu window.
	/// </summary>
	public void Init(){
        timeJobs = new TimeJobs();

		// Instance ids handed out by GetUnusedInstanceId start here, so the first is "100000",
		// then "100001".
		_instanceIdCounter = 100000;
		_PreloadStageItemBGPrefabs ();
		userUnitsPooler.Init ();
		enemyUnitsPooler.Init ();
		ResetSceneItemPrefabsPooler();
        if (TutorialController.instance.IsTutorialPlayed((int)TutorialIDs.TUTORIAL_INTRO) || LocalStore.instance.campaignWins > 0)
        {
            if (__Config.inHouseServerEnabled)
            {
                UIController.instance.ShowLoginWindow();
            }
            else
            {
                UIController.instance.ShowMainMenuWindow();
            }
        }
        else
        {
			// for new player
            LoadCampaign((int)CampaignId.CAMPAIGN1);
        }
        lastDroppedUnit = null;
        CheckFuel ();
	}

	#region Money
	/// <summary>
	/// InvokeRepeating with a zero delay grants the first courage tick right away and then one
	/// every productionTime seconds until StopRefillMoney.
	/// </summary>
	public void StartRefillMoney(){
		ResourceItemData data = Items.instance.GetResourceItem ((int)ResourceItemIDs.COURAGE_POINTS);
		InvokeRepeating ("_RefillMoney", 0, data.productionTime);
	}

	public void StopRefillMoney(){
		CancelInvoke ("_RefillMoney");
	}

	/// <summary>
	/// Adds productionRate courage, doubled while the production booster pack is active, then
	/// clamps to the resource maximum. Example: rate 2, max 100 and 99 points give 101 with the
	/// booster active (or 101 without), which the clamp brings back to 100.
	/// </summary>
	void _RefillMoney() {
        ResourceItemData data = Items.instance.GetResourceItem ((int)ResourceItemIDs.COURAGE_POINTS);
        currentCouragePoints += data.productionRate * (isProduction2XBoosterPackActive ? 2 : 1);
        currentCouragePoints = Mathf.Clamp (currentCouragePoints, 0, data.max);
        GameOverlayWindowCtrl.instance.RefreshItemButtons();
	}
	#endregion
	/// <summary>
	/// TimeJobs only advances while Update runs, and timeJobs stays null until Init.
	/// </summary>
	void Update(){
        if (timeJobs != null)
        {
            timeJobs.UpdateLoop();
        }
	}

	/// <summary>
	/// Passing -1 clears the ready unit. Any other id replaces it only if the item exists and its
	/// cost is affordable right now, so an unaffordable choice leaves the previous value in place.
	/// The camera's drag mode follows whether a unit is ready.
	/// </summary>
	public void ReadyDragAndDropUnit(int itemId){
		if (itemId == -1) {
			_readyDropUnit = itemId;
		}
        SceneItemData data = Items.instance.GetSceneItemById(itemId);
		if (data != null && IsCostAvailable (data.cost.costType, data.cost.cost)) {
			_readyDropUnit = itemId;
		}
		CameraController.instance.dragAndDropSceneItem = _readyDropUnit != -1;
		if (GameOverlayWindowCtrl.instance != null) {
			GameOverlayWindowCtrl.instance.ReadyDragAndDropUnit(_readyDropUnit);
		}
	}

    #region drop
    /// <summary>
    /// Clears any pending drag-and-drop first, sends the mask item to DropMask, and otherwise
    /// spawns through the two-argument overload. On success the item's button starts its
    /// preparation progress.
    /// </summary>
    public SceneItemBaseCtrl DropUnit(int itemId)
    {
        ReadyDragAndDropUnit(-1);
        if (itemId == (int)SceneItemIDs.MASK)
        {
            DropMask();
            return null;
        }
        lastDroppedUnit = DropUnit(itemId, null);
        if(lastDroppedUnit != null)
        {
            ItemButtonCtrl itemBtn = GameOverlayWindowCtrl.instance.GetItemButton(lastDroppedUnit.itemData.itemId);
            if (itemBtn != null)
            {
                itemBtn.StartProgressForPrepare();
            }
        }
        return lastDroppedUnit;
	}

    /// <summary>
    /// Nothing happens when the projectile id or its prefab name has no pooler; otherwise the
    /// pooled projectile gets its data, owner and target.
    /// </summary>
    public void DropProjectile(int projectileId, SceneItemBaseCtrl parent, Vector3 target)
    {
        ProjectileItemData projectileData = Items.instance.GetProjectileItem(projectileId);
        if (projectileData != null)
        {
            ProjectileCtrl projectile = GetProjectileByName(projectileData.prefabName);
            if (projectile != null)
            {
                projectile.SetData(projectileData, parent, target);
            }
        }
    }
	
	/// <summary>
	/// Charges the cost of the mask and, if it was paid, masks the user's side and counts the
	/// mask as used; nothing happens before the war starts.
	/// </summary>
	public bool DropMask(){
		if (!warStarted) {
			return false;
		}

        SceneItemData specialItemData = Items.instance.GetSceneItemById((int)SceneItemIDs.MASK);
		if (UseCost (specialItemData.cost.costType, specialItemData.cost.cost)) {
			UseMask (false);
            IncrementUsedItems((int)SceneItemIDs.MASK);
        }
        return false;
	}
	/// <summary>
	/// The max-count check comes before UseCost, so a unit that would exceed its cap is refused
	/// without charging anything. A paid unit spawns at the stage start point, starts walking,
	/// takes the current user mask state, plays its drop sound, is sent to the room in multiplayer,
	/// is counted as used and updates sniper presence. Returns null when nothing spawned.
	/// </summary>
	public SceneItemBaseCtrl DropUnit(int itemId, string instanceId) {
        SceneItemBaseCtrl newItem = null;
        if (!warStarted){
			return newItem;
		}
		SceneItemData newItemData = Items.instance.GetSceneItemById (itemId);
        if (!IsMaxCountReached(itemId))
        {
            if (UseCost(newItemData.cost.costType, newItemData.cost.cost))
            {
                newItem = AddSceneItem(itemId, instanceId, false, stage.WaypointsHelper.StartPoint.position);
                newItem.WalkHelper.StartWalk();
                newItem.ActivateMask(isMaskActivatedUser);
				if (!string.IsNullOrEmpty (newItem.itemData.dropSound)) {
					SoundController.instance.PlaySoundEffect (newItem.itemData.dropSound, false, 0.7f);
				}
				if (isOnMultiplayerMode) {
					stage.MultiplayerHelper.EmitRoomActionForDropUnit (newItem);
				}
                IncrementUsedItems(itemId);
                UpdateSniperPresence();
            }
        }
        else
        {
            UIController.instance.ShowMessageLog("Reached maximum!", Color.yellow, false);
        }
        return newItem;
    }

	/// <summary>
	/// Spawns a unit placed by the opponent as an enemy, without cost or count checks. Missing
	/// fields fall back to defaults, and a missing itemId aborts.
	/// </summary>
	public void DropUnitMultiplayer(JSONObject data) {
		int itemId = Utils.GetInt (data, new List<string>{ "itemId" }, -1);
		string instanceId = Utils.GetString (data, new List<string>{ "instanceId" }, null);
		float randomParameter = Utils.GetFloat (data, new List<string>{ "randomParameter" }, 0);
		float randomPosX = Utils.GetFloat (data, new List<string>{ "randomPosX" }, 0);
		float randomPosY = Utils.GetFloat (data, new List<string>{ "randomPosY" }, 0);
		bool useMask = data.keys.Contains("useMask") ? data["useMask"].b : false;
		// 999 marks a missing coordinate. When both coordinates are present, x is negated to move
		// the placement onto this side's mirrored layout; otherwise the enemy end point is used.
		float posX = Utils.GetFloat (data, new List<string>{ "posX" }, 999);
		float posY = Utils.GetFloat (data, new List<string>{ "posY" }, 999);
		if (itemId == -1) {
			return;
		}
        Vector3 target = stage.WaypointsHelper.EndPoint.position;
        if (posX != 999 && posY != 999)
        {
            target = new Vector3(-posX, posY, 0);
        }
        SceneItemBaseCtrl unit = AddSceneItem(itemId, instanceId, true, target);
		unit.randomParameter = randomParameter;
		unit.RenderHelper.SetRandomizedPosition (randomPosX, randomPosY);
		unit.ActivateMask(useMask);
	}

	/// <summary>
	/// Always draws from the enemy pool because it passes true to AddSceneItem, then overwrites
	/// isEnemy with the requested side.
	/// </summary>
	public SceneItemBaseCtrl AddAttackBuilding(int itemId, bool isEnemy, Vector3 position){
		SceneItemBaseCtrl item = AddSceneItem (itemId, null, true, position);
		item.isEnemy = isEnemy;
		return item;
	}

	/// <summary>
	/// Chooses the pool by side and activates the item before SetData. Grenades are snapped to the
	/// stage's ground height. User spawns shake the truck, which needs a stage to exist.
	/// </summary>
	public SceneItemBaseCtrl AddSceneItem(int itemId, string instanceId, bool isEnemy, Vector3 position) {
		SceneItemBaseCtrl item = null;
		if (isEnemy) {
			item = enemyUnitsPooler.GetPooledItem ();
		} else {
			item = userUnitsPooler.GetPooledItem ();
		}
        item.gameObject.SetActive(true);
        if(itemId == (int)SceneItemIDs.GRANADE)
        {
            position.y = stage.GroundLevel.position.y;
        }
		item.SetData (itemId, instanceId, isEnemy, position);
        if (!isEnemy && stage != null)
        {
            stage.ShakeTruck();
        }
        return item;
	}
    #endregion

    #region check count
    /// <summary>
    /// Caps come from Items.instance.maxCounts, and an id missing there gets 999. Example: a cap of
    /// 3 with 3 active user units of that id reports the cap as reached.
    /// </summary>
    public bool IsMaxCountReached(int unitId)
    {
        int currentCount = GetUserUnitCount(unitId);
        int maxCount = GetUnitMaxCount(unitId);
        return currentCount >= maxCount;
    }

    public bool IsMaxCountReachedEnemy(int unitId)
    {
        int currentCount = GetEnemyUnitCount(unitId);
        int maxCount = GetUnitMaxCount(unitId);
        return currentCount >= maxCount;
    }

    public int GetUnitMaxCount(int unitId)
    {
        if (Items.instance.maxCounts.ContainsKey(unitId))
        {
            return Items.instance.maxCounts[unitId];
        }
        return 999;
    }

    /// <summary>
    /// Counts live units of one id: active, not waiting to unload, among the first amountToPool
    /// pooled entries.
    /// </summary>
    public int GetUserUnitCount(int unitId)
    {
        int count = 0;
        for (int i = 0; i < userUnitsPooler.amountToPool; i++)
        {
            if (userUnitsPooler.pooledItems[i].gameObject.activeInHierarchy && !userUnitsPooler.pooledItems[i].waitingToUnload && userUnitsPooler.pooledItems[i].itemData.itemId == unitId)
            {
                count++;
            }
        }
        return count;
    }

	/// <summary>
	/// Enemies spawned without a position appear at the stage end point.
	/// </summary>
	public SceneItemBaseCtrl DropEnemy(int unitId){
        return DropEnemy(unitId, stage.WaypointsHelper.EndPoint.position);
    }
    /// <summary>
    /// Enemy drops ignore costs and max counts. Like user drops, they start walking, take the enemy
    /// side's mask state and update sniper presence.
    /// </summary>
    public SceneItemBaseCtrl DropEnemy(int unitId, Vector3 position) {
        if (!warStarted) {
            return null;
        }
        SceneItemBaseCtrl newItem = AddSceneItem (unitId, null, true, position);
		newItem.WalkHelper.StartWalk ();
		newItem.ActivateMask(isMaskActivatedEnemy);
        UpdateSniperPresence();
        return newItem;
	}

    public int GetEnemyUnitCount(int unitId)
    {
        int count = 0;
        for (int i = 0; i < enemyUnitsPooler.amountToPool; i++)
        {
            if (enemyUnitsPooler.pooledItems[i].gameObject.activeInHierarchy && !enemyUnitsPooler.pooledItems[i].waitingToUnload && enemyUnitsPooler.pooledItems[i].itemData.itemId == unitId)
            {
                count++;
            }
        }
        return count;
    }
    #endregion

    /// <summary>
    /// Units of the user side sitting in the given trench leave it, then the whistle plays and the
    /// stage updates the trench itself. Nothing happens before the war starts.
    /// </summary>
    public void OpenTrench(int trenchIndex)
    {
        if (!warStarted)
        {
            return;
        }
        for (int i = userUnitsPooler.pooledItems.Length - 1; i >= 0; i--)
        {
            SceneItemBaseCtrl unitItem = userUnitsPooler.pooledItems[i];
            if (unitItem.gameObject.activeInHierarchy && !unitItem.waitingToUnload && unitItem.isInTrench && unitItem.currentTrenchIndex == trenchIndex)
            {
                unitItem.OpenTrench();
            }
        }
		SoundController.instance.PlaySoundEffect ("whistle", false, 0.35f);
        stage.OpenTrench(trenchIndex);
    }

	/// <summary>
	/// Unlike the user version, only walkable enemies that do not attack from the trench leave it,
	/// and no whistle plays.
	/// </summary>
	public void OpenTrenchEnemy(int trenchIndex)
	{
		if (!warStarted)
		{
			return;
		}
		for (int i = enemyUnitsPooler.pooledItems.Length - 1; i >= 0; i--)
		{
			SceneItemBaseCtrl unitItem = enemyUnitsPooler.pooledItems[i];
			if (unitItem.gameObject.activeInHierarchy && !unitItem.waitingToUnload && unitItem.isInTrench && unitItem.currentTrenchIndex == trenchIndex && unitItem.itemData.isWalkable && !unitItem.itemData.inTrenchAttack)
			{
				unitItem.OpenTrench();
			}
		}
		stage.OpenTrenchEnemy(trenchIndex);
	}
	#region sceneItem prefabs pooler
	public void ResetSceneItemPrefabsPooler(){
		for (int i = 0; i < sceneItemPrefabsPoolers.Length; i++) {
			sceneItemPrefabsPoolers [i].Init ();
		}
	}

	/// <summary>
	/// The first pooler whose prefab name matches supplies the object; null when no pooler matches.
	/// </summary>
	public SceneItemPrefabCtrl GetSceneItemPrefabByName(string name){
		for (int i = 0; i < sceneItemPrefabsPoolers.Length; i++) {
			if (sceneItemPrefabsPoolers [i].itemToPool.name == name) {
				return sceneItemPrefabsPoolers [i].GetPooledItem().GetComponent<SceneItemPrefabCtrl> ();
			}
		}
		return null;
	}

	/// <summary>
	/// Matches by the returned object's name, so a pooled instance that was renamed is not taken
	/// back.
	/// </summary>
	public void ReturnSceneItemPrefab(SceneItemPrefabCtrl sceneItemPrefab){
		for (int i = 0; i < sceneItemPrefabsPoolers.Length; i++) {
			if (sceneItemPrefabsPoolers [i].itemToPool.name == sceneItemPrefab.name) {
				sceneItemPrefabsPoolers [i].ReturnPooledItem (sceneItemPrefab.gameObject);
			}
		}
	}
	#endregion

	#region sceneItem sprites pooler

	public void ResetSceneItemSpritesPooler(){
		for (int i = 0; i < sceneItemSpritesPoolers.Length; i++) {
			sceneItemSpritesPoolers [i].Init ();
		}
	}

    /// <summary>
    /// Same name-based lookup as the prefab pooler, for sprites.
    /// </summary>
    public SceneItemSpriteCtrl GetSceneItemSpriteByName(string name){
		for (int i = 0; i < sceneItemSpritesPoolers.Length; i++) {
			if (sceneItemSpritesPoolers [i].itemToPool.name == name) {
				return sceneItemSpritesPoolers [i].GetPooledItem().GetComponent<SceneItemSpriteCtrl> ();
			}
		}
		return null;
	}

    public void ReturnSceneItemSprite(SceneItemSpriteCtrl sceneItemSprite){
		for (int i = 0; i < sceneItemSpritesPoolers.Length; i++) {
			if (sceneItemSpritesPoolers [i].itemToPool.name == sceneItemSprite.name) {
				sceneItemSpritesPoolers [i].ReturnPooledItem (sceneItemSprite.gameObject);
			}
		}
	}
    #endregion
    #region sceneItem UI pooler
    public void ResetSceneItemUIPooler()
    {
        for (int i = 0; i < sceneItemUIPooler.Length; i++)
        {
            sceneItemUIPooler[i].Init();
        }
    }

    public SceneItemUICtrl GetSceneItemUIByName(string name)
    {
        for (int i = 0; i < sceneItemUIPooler.Length; i++)
        {
            if (sceneItemUIPooler[i].itemToPool.name == name)
            {
                return sceneItemUIPooler[i].GetPooledItem().GetComponent<SceneItemUICtrl>();
            }
        }
        return null;
    }

    /// <summary>
    /// A null argument is ignored; otherwise the object goes back to the pooler whose prefab name
    /// matches its own.
    /// </summary>
    public void ReturnSceneItemUI(SceneItemUICtrl sceneItemUI)
    {
        if(sceneItemUI == null)
        {
            return;
        }
        for (int i = 0; i < sceneItemUIPooler.Length; i++)
        {
            if (sceneItemUIPooler[i].itemToPool.name == sceneItemUI.name)
            {
                sceneItemUIPooler[i].ReturnPooledItem(sceneItemUI.gameObject);
            }
        }
    }
    #endregion

    #region user units
    /// <summary>
    /// Builds a new list of the live user units with the given id on each call.
    /// </summary>
    public List<SceneItemBaseCtrl> GetUserUnits(int unitId)
    {
        List<SceneItemBaseCtrl> units = new List<SceneItemBaseCtrl>();
        for (int i = 0; i < userUnitsPooler.amountToPool; i++)
        {
            if (userUnitsPooler.pooledItems[i].gameObject.activeInHierarchy && !userUnitsPooler.pooledItems[i].waitingToUnload && userUnitsPooler.pooledItems[i].itemData.itemId == unitId)
            {
                units.Add(userUnitsPooler.pooledItems[i]);
            }
        }
        return units;
    }
    #endregion

    #region Start
    /// <summary>
    /// Resets everything one battle can change: flags, masks, artillery, boosters, sniper presence
    /// and rewards. Starting courage is 15 in campaigns and 50 otherwise, and rage starts at 2.
    /// Pending booster and mask coroutines are stopped so timers from a previous battle cannot fire
    /// into this one.
    /// </summary>
    public void InitLoadMission(){
		totalExpense = 0;
        deathCount = 0;
		warStarted = true;
		warEnded = false;
		warPassed = false;
		currentCouragePoints = (currentMissionType == MissionType.CAMPAIGN) ? 15 : 50;
		currentRagePoints = 2;
		userUnitsPooler.Reset ();
		enemyUnitsPooler.Reset ();
		ResetSceneItemPrefabsPooler ();
		ResetSceneItemUIPooler();
		usedItems = new Dictionary<int, int>();
		isMaskActivatedUser = false;
		isGasAttackEnemy = false;
		isGasAttackUser = false;
		isMaskActivatedEnemy = false;
		artilleryControllingOfficer = null;
		isOnArtilleryMode = false;
		isShieldBoosterPackActive = false;
		isAttack2XBoosterPackActive = false;
		isProduction2XBoosterPackActive = false;
        if (_dropProduction2XCoroutine != null)
        {
            StopCoroutine(_dropProduction2XCoroutine);
        }
        if (_dropAttack2XCoroutine != null)
        {
            StopCoroutine(_dropAttack2XCoroutine);
        }
        if (_dropShieldCoroutine != null)
        {
            StopCoroutine(_dropShieldCoroutine);
        }
		enemySniperPresence = false;
		userSniperPresence = false;
        _gainedMoneyFromUnits = 0;
        earnedRewards = null;
        earnedGifts = null;
        // Starting one below the threshold makes the first money gain cross it: with a limit of 10
        // the counter starts at 9, a kill worth 1 reaches 10, and a bonus item spawns.
        _gainedMoneyFromUnits = Items.instance.moneyBonusThresholdLimit - 1;
        ReadyDragAndDropUnit (-1);
        if (_maskDeactivationUserCoroutine != null)
        {
            StopCoroutine(_maskDeactivationUserCoroutine);
        }
        if (_maskDeactivationEnemyCoroutine != null)
        {
            StopCoroutine(_maskDeactivationEnemyCoroutine);
        }
    }
	/// <summary>
	/// The stage is built before InitLoadMission resets pools and resources, and currentMissionType
	/// is set first because InitLoadMission reads it for the starting courage.
	/// </summary>
	public void LoadCampaign(int campaignId){
		currentMissionType = MissionType.CAMPAIGN;
		currentMission = campaignId;
        UIController.instance.ShowMissionLoadingWindow(campaignId);
        _LoadCampaignStage (campaignId);
		InitLoadMission ();
        AnalyticsController.instance.Track("Mission_" + campaignId);
    }
	/// <summary>
	/// Same order as LoadCampaign. The stage comes from the boss's linked mission, and analytics
	/// records the boss's name.
	/// </summary>
	public void LoadBoss(int bossId){
		currentMissionType = MissionType.BOSSES;
		currentMission = bossId;
		UIController.instance.ShowMissionLoadingWindow(bossId);
		_LoadBossStage (bossId);
        InitLoadMission ();
        BossItemData bossItemData = Items.instance.GetBossItem(bossId);
        AnalyticsController.instance.Track("Mission_boss_" + bossItemData.name);
    }

	/// <summary>
	/// Starts the courage refill and the battle sounds, and forwards the event to jobs, camera, UI,
	/// tutorial, stage and background dynamics.
	/// </summary>
	public void OnMissionLoaded(){
        if (timeJobs != null)
        {
            timeJobs.OnMissionLoaded();
        }
        CameraController.instance.OnMissionLoaded();
		UIController.instance.OnMissionLoaded();
		TutorialController.instance.OnMissionLoaded();
		stage.OnMissionLoaded ();
		StartRefillMoney();
		SoundController.instance.StopAllSounds ();
		SoundController.instance.PlaySoundEffect ("war_horn", false, 0.5f);
		SoundController.instance.PlaySoundEffect ("vehicle_approaching", false, 1);
        SoundController.instance.PlayGamePlayBGM();
        if(_activatedStageItemBG != null)
        {
            _activatedStageItemBG.dynamicsHelper.OnMissionLoaded();
        }
    }

    /// <summary>
    /// Adds one to the item's count, or adds the item with a count of 1 the first time.
    /// </summary>
    public void IncrementUsedItems(int itemId)
    {
        int count = 0;
        if (usedItems.ContainsKey(itemId))
        {
            count = usedItems[itemId];
            count++;
            usedItems[itemId] = count;
        }
        else
        {
            usedItems.Add(itemId, 1);
        }
    }

    /// <summary>
    /// Returns 0 for items never used this mission.
    /// </summary>
    public int GetUsedItemCount(int itemId)
    {
        int result = 0;
        if (usedItems.ContainsKey(itemId))
        {
            result = usedItems[itemId];
        }
        return result;
    }

	/// <summary>
	/// Stops the war, empties the unit and prefab pools, destroys the stage and hides the
	/// background, then tells the UI, tutorial and jobs and stops the courage refill. Rewards
	/// collected by Victory are shown here through CheckAndUpdateEarnedRewards. The background
	/// reference is kept so its dynamics can unload after it is hidden.
	/// </summary>
	public void UnloadMission(){
		warStarted = false;
        warEnded = false;
        userUnitsPooler.Reset ();
		enemyUnitsPooler.Reset ();
		ResetSceneItemPrefabsPooler ();
        if (stage != null) {
            stage.OnMissionUnloaded();
            Destroy(stage.gameObject);
            stage = null;
        }
        DeactivateStageItemBG();
        UIController.instance.OnMissionUnloaded();
        TutorialController.instance.OnMissionUnloaded();
        if (timeJobs != null)
        {
            timeJobs.OnMissionUnloaded();
        }
        StopRefillMoney();
        SoundController.instance.StopGamePlayBGM();
		isOnMultiplayerMode = false;
        CheckAndUpdateEarnedRewards();
        if (_activatedStageItemBG != null)
        {
            _activatedStageItemBG.dynamicsHelper.UnloadMission();
        }   
    }

    /// <summary>
    /// Campaigns 1 and 2 share the "Campaign1" prefab and campaign 3 uses "Campaign3"; any other
    /// mission uses the generic StageItemBase. Mission data is set before Init, so Init sees it.
    /// </summary>
    void _LoadCampaignStage(int mission)
    {
        MissionItemData missionData = Items.instance.GetMissionItem(mission);
        GameObject stagePrefab = null;
        if (mission == (int)CampaignId.CAMPAIGN1 || mission == (int)CampaignId.CAMPAIGN2)
        {
            stagePrefab = GetStagePrefabByName("Campaign1");
        }
        else if (mission == (int)CampaignId.CAMPAIGN3)
        {
            stagePrefab = GetStagePrefabByName("Campaign3");
        }
        else
        {
            stagePrefab = StageItemBase.gameObject;
        }
        stage = Utils.CreateInstance (stagePrefab, StageContainer.gameObject, true).GetComponent<StageItemBaseCtrl>();
        stage.SetMissionData(missionData);
        stage.transform.localPosition = Vector3.zero;

        // Enum values are compared as integers, so every mission id above campaign 3 gets its
        // waypoints and trenches created at load; the first three rely on their prefabs.
        if(mission > (int)CampaignId.CAMPAIGN3)
        {
            stage.CreateWaypointsAndTrenches();
        }

        stage.Init ();
    }

    /// <summary>
    /// The stage prefab is named by the boss's linked mission data, and SetAsBossStage runs before
    /// Init.
    /// </summary>
    void _LoadBossStage(int bossId)
    {
        MissionItemData missionData = Items.instance.GetLinkedMissionItemFromBossId(bossId);
        GameObject stagePrefab = GetStagePrefabByName(missionData.prefabName);
        stage = Utils.CreateInstance(stagePrefab, StageContainer.gameObject, true).GetComponent<StageItemBaseCtrl>();
        stage.SetMissionData(missionData);
        stage.SetAsBossStage(bossId);
        stage.transform.localPosition = Vector3.zero;
        stage.Init();
    }

    void _LoadMultiplayerStage(MissionItemData missionData)
	{
		GameObject stagePrefab = GetStagePrefabByName (missionData.prefabName);
		stage = Utils.CreateInstance(stagePrefab, StageContainer.gameObject, true).GetComponent<StageItemBaseCtrl>();
		stage.transform.localPosition = Vector3.zero;
		stage.Init ();
	}

	/// <summary>
	/// Linear search by name; null when no prefab has that name, which would fail in the loaders
	/// that call GetComponent on the instance.
	/// </summary>
	public GameObject GetStagePrefabByName(string name){
		for (int i = 0; i < stagePrefabs.Length; i++) {
			if (stagePrefabs [i].name == name) {
				return stagePrefabs [i];
			}
		}
		return null;
	}

	public GameObject GetStageBGPrefabByName(string name){
		for (int i = 0; i < stageItemBGPrefabs.Length; i++) {
			if (stageItemBGPrefabs [i].name == name) {
				return stageItemBGPrefabs [i];
			}
		}
		return null;
	}

    public GameObject GetDynamicsItemPrefabByName(string name)
    {
        for (int i = 0; i < dynamicsItemPrefabs.Length; i++)
        {
            if (dynamicsItemPrefabs[i].name == name)
            {
                return dynamicsItemPrefabs[i];
            }
        }
        return null;
    }
    #endregion

    /// <summary>
    /// The warEnded guard lets only the first of Victory or Defeated take effect. Rewards and gifts
    /// come from mission data. campaignWins only grows, and only for non-multiplayer missions below
    /// 100. A boss win raises that boss's level, clamped to one past the last boss level: level 3
    /// of 5 becomes 4, and level 5 becomes 6, which marks the boss as completed.
    /// </summary>
    public void Victory(){
		if (warEnded) {
			return;
		}
		warEnded = true;
		warPassed = true;
        GameOverlayWindowCtrl.instance.Close();
        if (isOnMultiplayerMode)
        {
            UIController.instance.ShowMultiplayerResultWindow(true);
        }
        else
        {
            UIController.instance.ShowResultWindow(true);
        }
        AddToEarnedRewards(Items.instance.GetRewardsFromMission(currentMission, currentMissionType));
        AddToEarnedGifts(Items.instance.GetGiftsFromMission(currentMission));
        if (!isOnMultiplayerMode && currentMission > LocalStore.instance.campaignWins && currentMission < 100){
			LocalStore.instance.campaignWins = currentMission;
		}
		if (isOnMultiplayerMode) {
			stage.MultiplayerHelper.EmitRoomActionForWin ();
		}
        if(currentMissionType == MissionType.BOSSES)
        {
            int level = LocalStore.instance.GetBossLevel(currentMission);
            level++;
            level = Mathf.Clamp(level, 1, Items.instance.GetBossLevels().Count + 1);
            LocalStore.instance.SetBossLevel(currentMission, level);
        }
	}

	/// <summary>
	/// Marks the war ended and lost and shows the result window that matches the mode; no rewards
	/// are added.
	/// </summary>
	public void Defeated(){
		if (warEnded) {
			return;
		}
		warEnded = true;
		warPassed = false;
        GameOverlayWindowCtrl.instance.Close();
        if (isOnMultiplayerMode) {
			UIController.instance.ShowMultiplayerResultWindow(false);
		} else {
			UIController.instance.ShowResultWindow(false);
		}
	}
	#region particles pooler
	public void ResetParticlesPooler(){
		for (int i = 0; i < particlesPooler.Length; i++) {
			particlesPooler [i].Init ();
		}
	}

	public ParticleItemCtrl GetParticleByName(string name){
		for (int i = 0; i < particlesPooler.Length; i++) {
			if (particlesPooler [i].itemToPool.name == name) {
				return particlesPooler [i].GetPooledItem().GetComponent<ParticleItemCtrl> ();
			}
		}
		return null;
	}

	public void ReturnParticle(ParticleItemCtrl particle){
		for (int i = 0; i < particlesPooler.Length; i++) {
			if (particlesPooler [i].itemToPool.name == particle.name) {
				particlesPooler [i].ReturnPooledItem (particle.gameObject);
			}
		}
	}

	/// <summary>
	/// A time of -1 means the particle system's main duration is used. The y rotation is kept and z
	/// is set to the given angle, and the particle returns itself to the pool after the time runs
	/// out through KillAfter.
	/// </summary>
	public ParticleItemCtrl ShowParticle(string prefabName, Vector3 position, float angle, float time){
		ParticleItemCtrl particle = GetParticleByName (prefabName);
        if(time == -1)
        {
            time = particle.GetComponent<ParticleSystem>().main.duration;
        }
		particle.transform.position = position;
		particle.transform.localEulerAngles = new Vector3 (0, particle.transform.localEulerAngles.y, angle);
		particle.KillAfter (time);

		return particle;
	}
	#endregion
	#region projectiles pooler

	public void ResetProjectilesPooler(){
		for (int i = 0; i < projectilesPooler.Length; i++) {
			projectilesPooler [i].Init ();
		}
	}

	public ProjectileCtrl GetProjectileByName(string name){
		for (int i = 0; i < projectilesPooler.Length; i++) {
			if (projectilesPooler [i].itemToPool.name == name) {
				return projectilesPooler [i].GetPooledItem().GetComponent<ProjectileCtrl> ();
			}
		}
		return null;
	}

	public void ReturnProjectile(ProjectileCtrl projectile){
		for (int i = 0; i < projectilesPooler.Length; i++) {
			if (projectilesPooler [i].itemToPool.name == projectile.name) {
				projectilesPooler [i].ReturnPooledItem (projectile.gameObject);
			}
		}
	}
	#endregion

	#region special items
	/// <summary>
	/// Checks the item's unit requirements first, and shows a message only for the officer. A mask
	/// is charged only if the user's side is not already masked. Officer and aircraft are not
	/// charged here; they only enter their modes if not already in them.
	/// </summary>
	public void DropSpecialItem(int itemId){
		if (!warStarted) {
			return;
		}
		SceneItemData specialItemData = Items.instance.GetSceneItemById (itemId);
		if (!_IsSatisfyingRequirement (specialItemData)) {
			if (specialItemData.itemId == (int)SceneItemIDs.OFFICER) {
				UIController.instance.ShowMessageLog ("No Officer!", Color.yellow, false);
			}
			return;
		}

		if (specialItemData.itemId == (int)SceneItemIDs.MASK) {
            if (!isMaskActivatedUser)
            {
                if (UseCost(specialItemData.cost.costType, specialItemData.cost.cost))
                {
                    UseMask(false);
                    IncrementUsedItems(itemId);
                }
            }
            else
            {
                UIController.instance.ShowMessageLog("Already used!", Color.yellow, false);
            }
		}
		if (specialItemData.itemId == (int)SceneItemIDs.OFFICER && !isOnArtilleryMode) {
			OnArtilleryMode ();
		}
		if (specialItemData.itemId == (int)SceneItemIDs.AIRCRAFT && !isOnAircraftMode) {
			OnAircraftMode ();
		}
	}

	/// <summary>
	/// requiredItems and numberOfItemsRequired are read as parallel lists, so requiredItems[i]
	/// needs at least numberOfItemsRequired[i] live user units. Example: required [x] with counts
	/// [2] fails while only one x is alive. An empty list always passes.
	/// </summary>
	bool _IsSatisfyingRequirement(SceneItemData specialItemData){
		int i = 0;
		foreach (int requiredItemId in specialItemData.requiredItems) {
			int requiredItemCount = specialItemData.numberOfItemsRequired [i];
			if (GetUserUnitCount (requiredItemId) < requiredItemCount) {
				return false;
			}
            i++;
        }
		return true;
	}

    
	/// <summary>
	/// Masks every live unit on one side and restarts that side's deactivation coroutine, so a
	/// second use resets the timer to the full duration of the mask item. Only user masks are
	/// sent to the multiplayer room.
	/// </summary>
	public void UseMask(bool isEnemy){
        SceneItemData specialItemData = Items.instance.GetSceneItemById((int)SceneItemIDs.MASK);
        if (!isEnemy) {
            isMaskActivatedUser = true;
            for (int i = 0; i < userUnitsPooler.amountToPool; i++)
            {
                if (userUnitsPooler.pooledItems[i].gameObject.activeInHierarchy && !userUnitsPooler.pooledItems[i].waitingToUnload)
                {
                    userUnitsPooler.pooledItems[i].ActivateMask(true);
                }
            }
            if (_maskDeactivationUserCoroutine != null)
            {
                StopCoroutine(_maskDeactivationUserCoroutine);
            }
            _maskDeactivationUserCoroutine = _DeactivateMask(specialItemData.specialItemDuration, isEnemy);
            StartCoroutine(_maskDeactivationUserCoroutine);
            if (isOnMultiplayerMode)
            {
                stage.MultiplayerHelper.EmitRoomActionForUseMask();
            }
        }
        else
        {
            isMaskActivatedEnemy = true;
            for (int i = 0; i < enemyUnitsPooler.amountToPool; i++)
            {
                if (enemyUnitsPooler.pooledItems[i].gameObject.activeInHierarchy && !enemyUnitsPooler.pooledItems[i].waitingToUnload)
                {
                    enemyUnitsPooler.pooledItems[i].ActivateMask(true);
                }
            }
            if (_maskDeactivationEnemyCoroutine != null)
            {
                StopCoroutine(_maskDeactivationEnemyCoroutine);
            }
            _maskDeactivationEnemyCoroutine = _DeactivateMask(specialItemData.specialItemDuration, isEnemy);
            StartCoroutine(_maskDeactivationEnemyCoroutine);
        }
	}

	/// <summary>
	/// After the wait, clears the side's mask flag and unmasks its live units; units spawned during
	/// the wait took the flag and are unmasked too.
	/// </summary>
	public IEnumerator _DeactivateMask(float time, bool isEnemy){
		yield return new WaitForSeconds (time);
        if (!isEnemy)
        {
            isMaskActivatedUser = false;
            for (int i = 0; i < userUnitsPooler.amountToPool; i++)
            {
                if (userUnitsPooler.pooledItems[i].gameObject.activeInHierarchy && !userUnitsPooler.pooledItems[i].waitingToUnload)
                {
                    userUnitsPooler.pooledItems[i].ActivateMask(false);
                }
            }
            if (isOnMultiplayerMode)
            {
                stage.MultiplayerHelper.EmitRoomActionForDeactivateMask();
            }
        }
        else
        {
            isMaskActivatedEnemy = false;
            for (int i = 0; i < enemyUnitsPooler.amountToPool; i++)
            {
                if (enemyUnitsPooler.pooledItems[i].gameObject.activeInHierarchy && !enemyUnitsPooler.pooledItems[i].waitingToUnload)
                {
                    enemyUnitsPooler.pooledItems[i].ActivateMask(false);
                }
            }
        }
    }

    IEnumerator _maskDeactivationUserCoroutine = null;
    IEnumerator _maskDeactivationEnemyCoroutine = null;

	/// <summary>
	/// Picks the live user officer that is furthest right, i.e. has the highest x, and
	/// hooks its kill and move events. If none is alive, the previous officer reference stays. The
	/// mode flag itself only turns on after the coroutine's half-second delay.
	/// </summary>
	public void OnArtilleryMode ()
	{
		List<SceneItemBaseCtrl> units = GetUserUnits ((int)SceneItemIDs.OFFICER);
		SceneItemBaseCtrl artilleryControllingOfficerCandidate = null;
		float posX = -9999;
		foreach (SceneItemBaseCtrl unit in units) {
			if (unit.transform.position.x > posX) {
				posX = unit.transform.position.x;
				artilleryControllingOfficerCandidate = unit;
			}
		}
		if (artilleryControllingOfficerCandidate != null) {
			artilleryControllingOfficer = artilleryControllingOfficerCandidate;
			artilleryControllingOfficer.OnItemKilledEvent += _OnOfficerKilledEvent;
			artilleryControllingOfficer.OnItemMovedEvent += _OnOfficerMovedEvent;
		}
		if (_OnArtilleryModeCoroutine != null) {
			StopCoroutine (_OnArtilleryModeCoroutine);
		}
		_OnArtilleryModeCoroutine = _OnArtilleryMode ();
		StartCoroutine (_OnArtilleryModeCoroutine);
        GameOverlayWindowCtrl.instance.OnArtilleryMode();
    }

	/// <summary>
	/// Losing the officer ends artillery mode and unhooks both events so the dead unit no longer
	/// calls back here.
	/// </summary>
	void _OnOfficerKilledEvent(){
		ExitArtillery ();
	}

	void _OnOfficerMovedEvent(){
        GameOverlayWindowCtrl.instance.ResetArtilleryRangeCirclePosition();
    }

	IEnumerator _OnArtilleryModeCoroutine = null;
	/// <summary>
	/// WaitForSeconds uses scaled time, so this delay does not elapse while Pause has set timeScale
	/// to 0.
	/// </summary>
	IEnumerator _OnArtilleryMode(){
		yield return new WaitForSeconds (0.5f);
		isOnArtilleryMode = true;
	}

	/// <summary>
	/// Stops a pending delay so the flag cannot turn back on after exiting, and releases the officer.
	/// </summary>
	public void ExitArtillery (){
		isOnArtilleryMode = false;
		if (_OnArtilleryModeCoroutine != null) {
			StopCoroutine (_OnArtilleryModeCoroutine);
		}
		if (artilleryControllingOfficer != null) {
			artilleryControllingOfficer.OnItemKilledEvent -= _OnOfficerKilledEvent;
            artilleryControllingOfficer.OnItemMovedEvent -= _OnOfficerMovedEvent;
            artilleryControllingOfficer = null;
		}
        GameOverlayWindowCtrl.instance.OnExitArtilleryMode();
    }

	/// <summary>
	/// Same restart-then-delay pattern as artillery, without choosing a unit.
	/// </summary>
	public void OnAircraftMode ()
	{
		if (_OnAircraftModeCoroutine != null) {
			StopCoroutine (_OnAircraftModeCoroutine);
		}
		_OnAircraftModeCoroutine = _OnAircraftMode ();
        StartCoroutine (_OnAircraftModeCoroutine);
        GameOverlayWindowCtrl.instance.OnAircraftMode();
    }

	IEnumerator _OnAircraftModeCoroutine = null;
	IEnumerator _OnAircraftMode(){
		yield return new WaitForSeconds (0.5f);
		isOnAircraftMode = true;
	}

	public void ExitAircraft (){
		isOnAircraftMode = false;
		if (_OnAircraftModeCoroutine != null) {
			StopCoroutine (_OnAircraftModeCoroutine);
		}
        GameOverlayWindowCtrl.instance.OnExitAircraftMode();
    }
    #endregion
    public bool isPaused = false;
    /// <summary>
    /// Setting Time.timeScale to 0 also freezes every coroutine waiting on WaitForSeconds here,
    /// such as mask expiry.
    /// </summary>
    public void Pause(bool isTrue){
		if (isTrue) {
			Time.timeScale = 0;
            isPaused = true;
        }
        else
        {
			Time.timeScale = 1;
            isPaused = false;
        }
	}
    #region gas
	/// <summary>
	/// When the enemy starts the gas, the flag is set, the warning shows and UseMask(true) masks
	/// the enemy side. When the user starts it, an NPC opponent is told a mask is needed, and the
	/// enemy masks itself after GetEnemyWearMaskTime if that time is positive.
	/// </summary>
	public void OnGasAttackStarted(bool isEnemy){
		if (isEnemy) {
			isGasAttackEnemy = true;
			UIController.instance.ShowMessageLog ("GAS GAS GAS!", Color.white, false);
		} else {
			isGasAttackUser = true;
            if (isOnMultiplayerMode && MultiplayerController.instance.mode == MultiplayerMode.NPC)
            {
                MultiplayerController.instance.npcHelper.isMaskNeeded = true;
            }
            if (GetEnemyWearMaskTime() > 0)
            {
                StartCoroutine(_StartEnemyWearMask());
            }
        }
        if (isEnemy) {
            instance.UseMask(isEnemy);
        }
    }

    /// <summary>
    /// Rechecks the gas flag after the wait, so gas that ended in the meantime does not trigger the
    /// enemy mask.
    /// </summary>
    IEnumerator _StartEnemyWearMask()
    {
        yield return new WaitForSeconds(GetEnemyWearMaskTime());
        if (isGasAttackUser)
        {
            UseMask(true);
        }
    }

    public void OnGasAttackEnded(bool isEnemy){
		if (isEnemy) {
			isGasAttackEnemy = false;
		} else {
			isGasAttackUser = false;
			if (isOnMultiplayerMode && MultiplayerController.instance.mode == MultiplayerMode.NPC) {
				MultiplayerController.instance.npcHelper.isMaskNeeded = false;
			}
		}
	}
    #endregion

	#region powerpack
	IEnumerator _dropProduction2XCoroutine = null;
	IEnumerator _dropAttack2XCoroutine = null;
	IEnumerator _dropShieldCoroutine = null;

	/// <summary>
	/// Spends one stored booster gift if any remain and reports whether one was available.
	/// </summary>
	public bool UseBoosterPack(int itemId){
		int remainCount = LocalStore.instance.GetBoosterGiftCount (itemId);
        if(remainCount > 0)
        {
            LocalStore.instance.UseBoosterGift(itemId);
        }
        return remainCount > 0;
	}

	/// <summary>
	/// Each of the three packs raises its flag and queues a TimeJob that clears it after the pack's
	/// duration and refreshes the booster buttons. OnSuccess runs only when a gift was spent;
	/// otherwise an error message shows and false is returned.
	/// </summary>
	public bool DropBoosterPacks(int itemId, System.Action OnSuccess){
        BoosterPackItemData boosterPackItemData = Items.instance.GetBoosterPackItem(itemId);
        if (UseBoosterPack (itemId)) {
            AnalyticsController.instance.Track(boosterPackItemData.name);
            switch (itemId)
            {
			case (int)BoosterPackItemIDs.PRODUCTION_2X:
                    isProduction2XBoosterPackActive = true;
                    timeJobs.AddJob(new TimeJobs.JobData()
                    {
                        time = boosterPackItemData.duration,
                        callback = delegate ()
                        {
                            isProduction2XBoosterPackActive = false;
                            GameOverlayWindowCtrl.instance.LoadBoosterPackButtons();
                        }
                    });
                    break;
			case (int)BoosterPackItemIDs.ATTACK_2X:
                    isAttack2XBoosterPackActive = true;
                    timeJobs.AddJob(new TimeJobs.JobData()
                    {
                        time = boosterPackItemData.duration,
                        callback = delegate ()
                        {
                            isAttack2XBoosterPackActive = false;
                            GameOverlayWindowCtrl.instance.LoadBoosterPackButtons();
                        }
                    });
                    break;
			case (int)BoosterPackItemIDs.SHIELD:
                    isShieldBoosterPackActive = true;
                    timeJobs.AddJob(new TimeJobs.JobData()
                    {
                        time = boosterPackItemData.duration,
                        callback = delegate ()
                        {
                            isShieldBoosterPackActive = false;
                            GameOverlayWindowCtrl.instance.LoadBoosterPackButtons();
                        }
                    });
                    break;
			}
            GameOverlayWindowCtrl.instance.LoadBoosterPackButtons();
            if(OnSuccess != null)
            {
                OnSuccess();
            }
            return true;
        } else {
            UIController.instance.ShowMessageLog("No Items remaining !", Color.red, true);
            return false;
        }
	}
	#endregion powerpack

	/// <summary>
	/// Counts up from the value Init sets and is not reset between missions.
	/// </summary>
	int _instanceIdCounter = 0;
	public string GetUnusedInstanceId ()
	{
		string instanceId = _instanceIdCounter.ToString ();
		_instanceIdCounter += 1;
		return instanceId;
	}

	/// <summary>
	/// Looks up a live enemy by instance id; null when none matches.
	/// </summary>
	public SceneItemBaseCtrl GetSceneItemEnemyByInstanceId (string instanceId)
	{
		for (int i = 0; i < enemyUnitsPooler.amountToPool; i++) {
			if (enemyUnitsPooler.pooledItems [i].gameObject.activeInHierarchy && !enemyUnitsPooler.pooledItems [i].waitingToUnload && enemyUnitsPooler.pooledItems [i].instanceId == instanceId) {
				return enemyUnitsPooler.pooledItems [i];
			}
		}
		return null;
	}

	public SceneItemBaseCtrl GetSceneItemUserByInstanceId (string instanceId)
	{
		for (int i = 0; i < userUnitsPooler.amountToPool; i++) {
			if (userUnitsPooler.pooledItems [i].gameObject.activeInHierarchy && !userUnitsPooler.pooledItems [i].waitingToUnload && userUnitsPooler.pooledItems [i].instanceId == instanceId) {
				return userUnitsPooler.pooledItems [i];
			}
		}
		return null;
	}

	#region background parallax effect
	/// <summary>
	/// Forwarded from the camera's pan event; ignored until a background is active.
	/// </summary>
	public void OnUpdateScenePan(){
        if(_activatedStageItemBG == null)
        {
            return;
        }
        _activatedStageItemBG.UpdateParallaxEffect();
    }
    #endregion

    #region drag and drop
    /// <summary>
    /// Computed on each drag update and read by OnStopDragAndDrop, so a release uses the validity
    /// from the last update.
    /// </summary>
    bool _allowedDragAndDropPosition = false;
    SceneItemData _specialItemData;
    /// <summary>
    /// The pointer is raised by 0.5 and is valid only within 1 unit of ground height and more than
    /// 1 unit left of the end point. Items with dragRangeFromFrontUnit are further limited to the
    /// front user unit's x plus the item radius, or the start point plus the radius when no unit is
    /// out. Example: front unit at x 2 with radius 3 allows up to 5, or 6.5 during the tutorial.
    /// The preview's y is clamped between ground minus 0.5 and ground.
    /// </summary>
    public void OnUpdateDragAndDrop(Vector3 point){
        point += new Vector3(0, 0.5f, 0);
        if (point.y < stage.GroundLevel.position.y - 1 || point.y > stage.GroundLevel.position.y + 1)
        {
            _allowedDragAndDropPosition = false;
        } else
        {
            _allowedDragAndDropPosition = true;
        }
        if (_allowedDragAndDropPosition && point.x > stage.WaypointsHelper.EndPoint.position.x - 1)
        {
            _allowedDragAndDropPosition = false;
        }
        if (_allowedDragAndDropPosition && _readyDropUnit != -1 && Items.instance.GetSceneItemById(_readyDropUnit).dragRangeFromFrontUnit) {
            SceneItemBaseCtrl frontUnit = GetFrontUnitUser();
            if(_specialItemData == null || _specialItemData.itemId != _readyDropUnit)
            {
                _specialItemData = Items.instance.GetSceneItemById(_readyDropUnit);
            }
            if (frontUnit != null)
            {
                _allowedDragAndDropPosition = point.x <= frontUnit.currentPositionX + _specialItemData.radius * (TutorialController.instance.isTutorialPlaying ? 1.5f : 1);
            }
            else
            {
                _allowedDragAndDropPosition = point.x <= stage.WaypointsHelper.StartPoint.position.x + _specialItemData.radius;
            }
        }
        point.y = Mathf.Clamp(point.y, stage.GroundLevel.position.y - 0.5f, stage.GroundLevel.position.y);
        if (GameOverlayWindowCtrl.instance != null) {
			GameOverlayWindowCtrl.instance.ShowTargetItem (true, point, _allowedDragAndDropPosition);
		}
	}

	/// <summary>
	/// Uses the same 0.5 offset and hides the preview. A drop spawns only if the last update was
	/// valid, a unit is ready and its cost is paid. The spawned unit is placed at the clamped point
	/// without being told to walk. The ready unit is cleared in every case.
	/// </summary>
	public void OnStopDragAndDrop(Vector3 point){
        point += new Vector3(0, 0.5f, 0);
        if (GameOverlayWindowCtrl.instance != null) {
			GameOverlayWindowCtrl.instance.ShowTargetItem (false, point, false);
		}
		if (_allowedDragAndDropPosition && _readyDropUnit != -1) {
			SceneItemData newDragAndDropItemData = Items.instance.GetSceneItemById(_readyDropUnit);
			if (UseCost (newDragAndDropItemData.cost.costType, newDragAndDropItemData.cost.cost)) {
                point.y = Mathf.Clamp(point.y, stage.GroundLevel.position.y - 0.5f, stage.GroundLevel.position.y);
                lastDroppedUnit = AddSceneItem (_readyDropUnit, null, false, point);
                lastDroppedUnit.ActivateMask(isMaskActivatedUser);

                if (lastDroppedUnit != null)
                {
                    ItemButtonCtrl itemBtn = GameOverlayWindowCtrl.instance.GetItemButton(lastDroppedUnit.itemData.itemId);
                    if (itemBtn != null)
                    {
                        itemBtn.StartProgressForPrepare();
                    }
                    if (currentMission == (int)CampaignId.CAMPAIGN2 && TutorialController.instance.dragGranadeStepIsPlaying) {
                        TutorialController.instance.OnAfterDragAndDrop();
                    }
                }
                if (!string.IsNullOrEmpty(newDragAndDropItemData.dropSound))
                {
                    SoundController.instance.PlaySoundEffect(newDragAndDropItemData.dropSound, false, 1f);
                }
				IncrementUsedItems(_readyDropUnit);
			}
		}
		ReadyDragAndDropUnit (-1);
	}
    #endregion

    #region stageItemBG
    /// <summary>
    /// Each background is instantiated once and renamed to its prefab's name, which
    /// ActivateStageItemBG later matches against.
    /// </summary>
    void _PreloadStageItemBGPrefabs(){
		for (int i = 0; i < stageItemBGPrefabs.Length; i++) {
			if (stageItemBGPrefabs[i] != null){
				StageItemBgPrefabCtrl newStageItemBGPrefab = Utils.CreateInstance(stageItemBGPrefabs[i], StageItemBGContainer.gameObject, false).GetComponent<StageItemBgPrefabCtrl> ();
				newStageItemBGPrefab.name = stageItemBGPrefabs [i].name;
				newStageItemBGPrefab.Init(); // initialize prefab
			}
		}
	}

	StageItemBgPrefabCtrl _activatedStageItemBG;
	/// <summary>
	/// Hides the current background, then activates the first child of the container with a
	/// matching name. If none matches, the old reference is kept but stays hidden.
	/// </summary>
	public void ActivateStageItemBG(string prefabName){
        if (_activatedStageItemBG != null)
        {
            _activatedStageItemBG.gameObject.SetActive(false);
        }
        foreach (Transform prefab in StageItemBGContainer.transform) {
			if (prefab.name == prefabName) {
				_activatedStageItemBG = prefab.gameObject.GetComponent<StageItemBgPrefabCtrl> ();
				_activatedStageItemBG.gameObject.SetActive (true);
				return;
			}
		}
	}

	public void DeactivateStageItemBG(){
        if (_activatedStageItemBG != null)
        {
            _activatedStageItemBG.gameObject.SetActive(false);
        }
    }
    public StageItemBgPrefabCtrl GetActivatedStageItemBg()
    {
        return _activatedStageItemBG;
    }
    #endregion

    #region gain resources
    SceneItemBaseCtrl _lastGainedUnit;
    /// <summary>
    /// The stage is told about every death. Enemy deaths pay out resources and user deaths update
    /// the overlay; sniper presence is recounted and the unit's death sound plays.
    /// </summary>
    public void OnUnitKilled(SceneItemBaseCtrl unit)
    {
        if (stage != null)
        {
            stage.OnUnitKilled(unit);
        }
        if (unit.isEnemy)
        {
            GainResourceFromUnit(unit);
        }
        else if (GameOverlayWindowCtrl.instance != null)
        {
            GameOverlayWindowCtrl.instance.OnUnitKilled();
        }
        UpdateSniperPresence();
		SoundController.instance.PlaySoundEffect(unit.itemData.deadSound, false, 0.7f);
	}

    /// <summary>
    /// gainResources and gainResourceCounts are read as parallel arrays. The unit is kept so a
    /// money bonus can spawn beside it.
    /// </summary>
    public void GainResourceFromUnit(SceneItemBaseCtrl unit)
    {
        _lastGainedUnit = unit;
        for (int i = 0; i < unit.itemData.gainResources.Length; i++)
        {
            ResourceItemData resourceItemData = unit.itemData.gainResources[i];
            int count = unit.itemData.gainResourceCounts[i];
            if(resourceItemData.itemId == (int)ResourceItemIDs.COIN)
            {
                _GainCoinsFromUnit(count);
            }
            else if (resourceItemData.itemId == (int)ResourceItemIDs.COURAGE_POINTS)
            {
                _GainMoneyFromUnit(count);
            }
            else if (resourceItemData.itemId == (int)ResourceItemIDs.RAGE_POINTS)
            {
                _GainRagePointsFromUnit(count);
            }
        }
    }

    /// <summary>
    /// Money from kills only feeds the threshold counter here; courage points are not changed. A
    /// bonus spawns only on the gain that first reaches the limit, and the counter stays above it
    /// until the bonus item's kill callback resets it to 0. Example: limit 10 and total 8, a gain
    /// of 3 makes 11 and spawns one bonus.
    /// </summary>
    void _GainMoneyFromUnit(int count)
    {
        bool wasBelowLimit = _gainedMoneyFromUnits < Items.instance.moneyBonusThresholdLimit;
        _gainedMoneyFromUnits += count;
        if (_gainedMoneyFromUnits >= Items.instance.moneyBonusThresholdLimit && wasBelowLimit)
        {
            CreateMoneyBonusItem(_lastGainedUnit.GetPosition() - new Vector3(0.75f, 0, 0), delegate () {
                instance._gainedMoneyFromUnits = 0;
            });
        }
    }

    /// <summary>
    /// Positions within 0.3 of the start point are moved to 0.5 right of it. Example: start at x
    /// -10 and requested x -9.8 gives x -9.5. The money bonus spawns on the user side, and the
    /// callback runs when it is killed.
    /// </summary>
    public SceneItemBaseCtrl CreateMoneyBonusItem(Vector3 position, UnityAction callback)
    {
        if (position.x < stage.WaypointsHelper.StartPoint.position.x + 0.3f)
        {
            position = stage.WaypointsHelper.StartPoint.position;
            position.x += 0.5f;
        }
        SceneItemBaseCtrl newItem = AddSceneItem((int)SceneItemIDs.MONEY_BONUS_ITEM, null, false, position);
        newItem.OnItemKilledEvent += callback;
        return newItem;
    }

    void _GainCoinsFromUnit(int count)
    {

    }

    /// <summary>
    /// Adds rage and clamps it to the resource maximum, then refreshes the item buttons.
    /// </summary>
    void _GainRagePointsFromUnit(int count)
    {
        ResourceItemData rpData = Items.instance.GetResourceItem((int)ResourceItemIDs.RAGE_POINTS);
        currentRagePoints += count;
        currentRagePoints = Mathf.Clamp(currentRagePoints, 0, rpData.max);
        GameOverlayWindowCtrl.instance.RefreshItemButtons();
    }
    #endregion

    /// <summary>
    /// The number of unit level entries is the maximum level. The next level's cost is charged
    /// before the level is stored. Its rewards are merged and the collect window opens right away,
    /// unlike mission rewards that wait for unload.
    /// </summary>
    public bool UpgradeItem(int itemId)
    {
        int currentLevel = LocalStore.instance.GetItemLevel(itemId);
        int maxLevel = Items.instance.GetUnitLevels().Count;
        if(currentLevel >= maxLevel)
        {
            return false;
        }
        UnitLevelItemData nextLevel = Items.instance.GetUnitLevelItem(currentLevel + 1);
        if (UseCost(nextLevel.cost.costType, nextLevel.cost.cost))
        {
            LocalStore.instance.SetItemLevel(itemId, currentLevel + 1);
            AddToEarnedRewards(nextLevel.rewards);
            CheckAndUpdateEarnedRewards();
            AnalyticsController.instance.Track("units_upgrade");
            SoundController.instance.PlaySoundEffect("upgrade", false, 1f);
            return true;
        }
        return false;
    }

	/// <summary>
	/// Charges the troop's hire cost, records the hire and shows its hire rewards; returns false if
	/// the cost could not be paid.
	/// </summary>
	public bool HireTroop(int itemId)
	{
		SceneItemData unitData = Items.instance.GetSceneItemById(itemId);
		if (UseCost(unitData.hireCost.costType, unitData.hireCost.cost))
		{
			LocalStore.instance.HireTroop(itemId, true);
            AddToEarnedRewards(unitData.hireRewards);
            CheckAndUpdateEarnedRewards();
            return true;
		}
		return false;
	}

	/// <summary>
	/// Checks without deducting. A cost equal to the balance counts as affordable, and any resource
	/// type not listed reports false.
	/// </summary>
	public bool IsCostAvailable(int costType, int cost){
		switch(costType){
		case (int)ResourceItemIDs.COURAGE_POINTS:
			if (cost > currentCouragePoints) {
				return false;
			}
			break;
		case (int)ResourceItemIDs.RAGE_POINTS:
                if (cost > currentRagePoints) {
				return false;
			}
			break;
		case (int)ResourceItemIDs.COIN:
			if (cost > LocalStore.instance.coinCount) {
				return false;
			}
			break;
		case (int)ResourceItemIDs.CASH:
			if(cost > LocalStore.instance.cashCount){
				return false;
			}
			break;
		default:
			return false;
		}
		return true;
	}

	/// <summary>
	/// Checks and deducts in one step, allowing a cost equal to the balance (5 of 5 leaves 0).
	/// Courage spending adds to totalExpense. Cash, coin and fuel shortfalls show a message window,
	/// while courage and rage fail silently. Spending fuel starts the refill chain.
	/// </summary>
	public bool UseCost(int costType, int cost){
		switch(costType){
		case (int)ResourceItemIDs.COURAGE_POINTS:
			if (cost > currentCouragePoints) {
				return false;
			}
			currentCouragePoints -= cost;
            totalExpense += cost;
			break;
		case (int)ResourceItemIDs.RAGE_POINTS:
			if (cost > currentRagePoints) {
				return false;
			}
			currentRagePoints -= cost;
			break;
		case (int)ResourceItemIDs.CASH:
			if(LocalStore.instance.cashCount >= cost){
				LocalStore.instance.cashCount -= cost;
			} else {
				UIController.instance.ShowMessageWindow ("No Cash!", 2);
				return false;
			}
			break;
		case (int)ResourceItemIDs.COIN:
			if(LocalStore.instance.coinCount >= cost){
				LocalStore.instance.coinCount -= cost;
            } else {
				UIController.instance.ShowMessageWindow ("No Coins!", 2);
				return false;
			}
			break;
		case (int)ResourceItemIDs.FUEL:
			if(LocalStore.instance.fuelCount >= cost){
				LocalStore.instance.fuelCount -= cost;
                StartRefillFuel();
            } else {
				UIController.instance.ShowMessageWindow ("No Fuel!", 2);
				return false;
			}
			break;
		default:
			return false;
		}
		return true;
	}

	public int GetReadyDropUnit ()
	{
		return _readyDropUnit;
	}

    /// <summary>
    /// Merges counts by item id. Example: existing {1: 5} plus {1: 3, 2: 1} gives {1: 8, 2: 1}. A
    /// null input is ignored.
    /// </summary>
    public void AddToEarnedRewards(Dictionary<int, int> rewards)
    {
        if(rewards == null)
        {
            return;
        }
        if(earnedRewards == null)
        {
            earnedRewards = new Dictionary<int, int>();
        }
        foreach(KeyValuePair<int, int> entry in rewards)
        {
            int itemId = entry.Key;
            int count = entry.Value;
            if (earnedRewards.ContainsKey(itemId))
            {
                earnedRewards[itemId] += count;
            }
            else
            {
                earnedRewards[itemId] = count;
            }
        }
    }

    /// <summary>
    /// Same merge as AddToEarnedRewards, kept in a separate dictionary.
    /// </summary>
    public void AddToEarnedGifts(Dictionary<int, int> gifts)
    {
        if (gifts == null)
        {
            return;
        }
        if (earnedGifts == null)
        {
            earnedGifts = new Dictionary<int, int>();
        }
        foreach (KeyValuePair<int, int> entry in gifts)
        {
            int itemId = entry.Key;
            int count = entry.Value;
            if (earnedGifts.ContainsKey(itemId))
            {
                earnedGifts[itemId] += count;
            }
            else
            {
                earnedGifts[itemId] = count;
            }
        }
    }

    /// <summary>
    /// Opens the collect window only when rewards were earned.
    /// </summary>
    public void CheckAndUpdateEarnedRewards()
    {
        if(earnedRewards != null && earnedRewards.Count > 0)
        {
            UIController.instance.ShowCollectRewardsWindow();
        }
    }

	public bool enemySniperPresence = false;
	public bool userSniperPresence = false;
	/// <summary>
	/// Recounted after drops and kills by checking for any live sniper on each side.
	/// </summary>
	public void UpdateSniperPresence(){
		userSniperPresence = GetUserUnitCount ((int)SceneItemIDs.SNIPER) > 0;
		enemySniperPresence = GetEnemyUnitCount ((int)SceneItemIDs.SNIPER) > 0;
	}

    /// <summary>
    /// Only campaign and boss missions are reloaded after unloading; for any other type the mission
    /// just unloads.
    /// </summary>
    public void RestartMission()
    {
        UnloadMission();
        if(currentMissionType == MissionType.CAMPAIGN)
        {
            LoadCampaign(instance.currentMission);
        }else if(currentMissionType == MissionType.BOSSES)
        {
            LoadBoss(instance.currentMission);
        }
    }

    /// <summary>
    /// Finds the user unit furthest right. Units waiting to unload are skipped unless they are
    /// vehicles, and drag-and-drop items and falling money bonuses never count. Returns null when
    /// no user unit qualifies, which the -999 start value allows.
    /// </summary>
    public SceneItemBaseCtrl GetFrontUnitUser()
    {
        float posX = -999;
        SceneItemBaseCtrl unit = null;
        for (int i = 0; i < userUnitsPooler.amountToPool; i++)
        {
            if (userUnitsPooler.pooledItems[i].gameObject.activeInHierarchy)
            {
                if (userUnitsPooler.pooledItems[i].waitingToUnload && !userUnitsPooler.pooledItems[i].itemData.isVehicle)
                {
                    continue;
                }
                if (userUnitsPooler.pooledItems[i].itemData.dragAndDrop || userUnitsPooler.pooledItems[i].itemData.itemId == (int)SceneItemIDs.MONEY_BONUS_ITEM)
                {
                    continue;
                }
                if (userUnitsPooler.pooledItems[i].currentPositionX > posX)
                {
                    unit = userUnitsPooler.pooledItems[i];
                    posX = userUnitsPooler.pooledItems[i].currentPositionX;
                }
            }
        }
        return unit;
    }

    /// <summary>
    /// Mirror of GetFrontUnitUser: the enemy with the lowest x wins, starting from 999, and
    /// drag-and-drop items are skipped.
    /// </summary>
    public SceneItemBaseCtrl GetFrontUnitEnemy()
    {
        float posX = 999;
        SceneItemBaseCtrl unit = null;
        for (int i = 0; i < enemyUnitsPooler.amountToPool; i++)
        {
            if (enemyUnitsPooler.pooledItems[i].gameObject.activeInHierarchy)
            {
                if (enemyUnitsPooler.pooledItems[i].waitingToUnload && !enemyUnitsPooler.pooledItems[i].itemData.isVehicle)
                {
                    continue;
                }
                if (enemyUnitsPooler.pooledItems[i].itemData.dragAndDrop)
                {
                    continue;
                }
                if (enemyUnitsPooler.pooledItems[i].currentPositionX < posX)
                {
                    unit = enemyUnitsPooler.pooledItems[i];
                    posX = enemyUnitsPooler.pooledItems[i].currentPositionX;
                }
            }
        }
        return unit;
    }

    /// <summary>
    /// Returns 0 for campaign missions below 27, which disables the delayed enemy mask. Otherwise
    /// the delay is random between baseTime - 4 + difficulty and baseTime - difficulty, where
    /// baseTime = 19 - level / 7. Example: campaign mission 35 with difficulty 1 gives baseTime 14
    /// and a range of 11 to 13. Bosses use their stored level instead of the mission id.
    /// </summary>
    float GetEnemyWearMaskTime()
    {
        int currentLevel = 0;
        float difficulty = 0;
        if (currentMissionType == MissionType.CAMPAIGN)
        {
            if (currentMission < 27)
            {
                return 0;
            }
            MissionItemData missionItemData = Items.instance.GetMissionItem(currentMission);
            currentLevel = currentMission;
            difficulty = (int)missionItemData.difficulty;
        }else if(currentMissionType == MissionType.BOSSES)
        {
            MissionItemData missionItemData = Items.instance.GetLinkedMissionItemFromBossId(currentMission);
            currentLevel = LocalStore.instance.GetBossLevel(currentMission);
            difficulty = (int)missionItemData.difficulty;
        }
        float baseTime = 19 - (currentLevel / 7f);
        float minTime = baseTime - 4 + difficulty;
        float maxTime = baseTime - difficulty;
        return Random.Range(minTime, maxTime);
    }
}
