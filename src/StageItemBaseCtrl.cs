/*
 * Runs one battle stage. Init resets the trench markers and camera clamps, then places trench
 * sprites and starts the delayed truck and stationary-enemy spawns. OnMissionLoaded then seeds
 * enemies in trenches, starts the wave and chatter coroutines, drops any boss and schedules the
 * timeout. Trench control is held in two numbers: the player's front (highest trench held, -1 for
 * none) and the enemy's front (lowest trench held, Trenches.Length for none). Units report
 * arrivals and deaths here, and the fronts are rebuilt by scanning the unit pools. SetMissionData
 * and SetAsBossStage must come before Init, and Init before OnMissionLoaded.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using static TimeJobs;
using static Data;

public class StageItemBaseCtrl : MonoBehaviour
{
	
	public GameObject TrenchItemPrefab;
	public GameObject JeepItemPrefab;
	public GameObject[] sceneObjects;
	public GameObject Art;
	public WaypointsHelperCtrl WaypointsHelper;
	public Transform GasStation;
	public Transform CameraClampLeft;
	public Transform CameraClampRight;
	public Transform GroundLevel;
	public Transform BossPosition;


	public StageMultiplayerHelperCtrl MultiplayerHelper;

	/// <summary>
	/// Highest trench index reached by a live player unit; the player advances toward higher
	/// indexes.
	/// </summary>
	public int occuppiedTrench = -1;
	/// <summary>
	/// Lowest trench index held by the enemy. Init replaces the 999 with Trenches.Length, which is
	/// one past the last index and so means the enemy holds no trench.
	/// </summary>
	public int occuppiedTrenchEnemy = 999;

	/// <summary>
	/// Index opened for four seconds by OpenTrench, or -1. It is a single slot, so a newer opening
	/// replaces an older one.
	/// </summary>
	public int temporaryOpenedTrench = -1;
	public int temporaryOpenedTrenchEnemy = -1;

	/// <summary>
	/// Allocated with five slots in Init only when the mission has holdingTrenches; otherwise it
	/// stays null, so SetFinishHoldTimeForTrench needs such a mission and an index below 5.
	/// </summary>
	public bool[] finishedHoldingTrenches;

	public bool isTimedout;

	public MissionItemData missionData;

	public SceneItemBaseCtrl truck;

	/// <summary>
	/// These coroutine handles are kept so OnDestroy can stop them.
	/// </summary>
	private IEnumerator _unitWavesCoroutine;
	private IEnumerator _unitDialoguesCoroutine;

	/// <summary>
	/// Number of finished waves, compared against maximumWavesCount.
	/// </summary>
	private int _unitWaveCount;

	private int bossId = -1;

	/// <summary>
	/// Time.time of the last drop of each NPC item id; drives the npcPrepareTime cooldown in
	/// _GetUsableAttackUnitId.
	/// </summary>
	Dictionary<int, float> _npcItemLastUsedTimes;

	IEnumerator _TimeoutCatastropheCoroutine;

	public void SetMissionData(MissionItemData missionData)
	{
		this.missionData = missionData;
		Debug.Log(missionData.difficulty);
	}

	public void SetAsBossStage(int bossId)
	{
		this.bossId = bossId;
	}

	public void InitMultiplayer(string room, UserData user, UserData opponent)
	{
		MultiplayerHelper = new StageMultiplayerHelperCtrl(room, user, opponent);
	}

	public void Init()
	{
		if (missionData != null) {
			SceneController.instance.ActivateStageItemBG(missionData.bgPrefabName);
		}
		
		CameraController.instance.CameraClampLeft = CameraClampLeft;
		CameraController.instance.CameraClampRight = CameraClampRight;
		occuppiedTrench = -1;
		// The enemy side counts down from the far end, so its front starts past the last trench.
		occuppiedTrenchEnemy = WaypointsHelper.Trenches.Length;
		temporaryOpenedTrench = -1;
		temporaryOpenedTrenchEnemy = WaypointsHelper.Trenches.Length;
		_unitWaveCount = 0;
		_npcItemLastUsedTimes = new Dictionary<int, float>();

		if (missionData != null && missionData.holdingTrenches != null) {
			finishedHoldingTrenches = new bool[5];
		}

		FillTrenchItems();
		InstantiateTruck();
		CreateStationaryEnemyItems();

		isTimedout = false;
	}

	public void OnMissionLoaded()
	{
		// During a tutorial no enemies, waves, chatter or boss are started.
		if (!TutorialController.instance.isTutorialPlaying) {
			InitUnits();
			InitBoss();
		}

		CameraController.instance.OnTapGround += OnTapGround;

		// missionData must be set by now even though Init tolerates null. A timeout of -1 means
		// none; otherwise a time job calls OnTimeout after missionData.timeout.
		if (missionData.timeout != -1) {
			var job = new JobData ();
			job.attachedWithMission = true;
			job.time = missionData.timeout;
			job.callback += () => {
				OnTimeout ();
			};
			SceneController.instance.timeJobs.AddJob (job);
		}
	}

	public void OnMissionUnloaded()
	{
		if (_TimeoutCatastropheCoroutine != null) {
			StopCoroutine (_TimeoutCatastropheCoroutine);
		}
	}

	public void InitUnits()
	{
		if (missionData != null) {
			_InitUnitsOnTrenches ();
			StartUnitWaves ();
			StartUnitDialogues ();
		}
	}

	public void InitBoss()
	{
		if (bossId == -1) {
			return;
		}

		if (BossPosition == null) {
			return;
		}
		
		// The boss is kept idle at BossPosition and bound to the overlay's boss health bar.
		Data.BossItemData bossItemData = Items.instance.GetBossItem (bossId);
		SceneItemBaseCtrl boss = SceneController.instance.DropEnemy (bossItemData.linkedUnit, BossPosition.position);
		boss.RenderHelper.SetState (Data.State.IDLE);
		GameOverlayWindowCtrl.instance.BossHealthComponent.SetData (boss);
	}

	public void SetFinishHoldTimeForTrench(int trenchIndex)
	{
		finishedHoldingTrenches [trenchIndex] = true;
	}

	void OnDestroy()
	{
		CameraController.instance.OnTapGround -= OnTapGround;

		if (_unitWavesCoroutine != null) {
			StopCoroutine (_unitWavesCoroutine);
			_unitWavesCoroutine = null;
		}

		if (_unitDialoguesCoroutine != null) {
			StopCoroutine (_unitDialoguesCoroutine);
			_unitDialoguesCoroutine = null;
		}

		if (MultiplayerHelper != null) {
			MultiplayerHelper.OnDestroy ();
		}
	}

	void _InitUnitsOnTrenches()
	{
		int trenchIndex = 0;
		// The list position is the trench index, and units[i] pairs with counts[i]. Null entries
		// still advance trenchIndex, so later entries keep their trench.
		foreach(MissionItemData.TrenchUnitsData data in missionData.trenchUnitsDataList) {
			if (data != null && data.units != null) {
				for (int i = 0; i < data.units.Count; i++) {
					int unitId = data.units [i];
					int count = data.counts [i];

					for (int j = 0; j < count; j++) {
						SceneItemBaseCtrl unit = SceneController.instance.DropEnemy (unitId, WaypointsHelper.Trenches [trenchIndex].position);
						unit.OnEnemyUnitReachedTrench (trenchIndex);
						// Marked as already at its post so it holds the trench instead of
						// advancing.
						unit.guardPositionReached = true;
					}
				}
			}
			trenchIndex++;
		}
	}

	public void StartUnitWaves()
	{
		_unitWavesCoroutine = _StartUnitWaves ();
		StartCoroutine (_unitWavesCoroutine);
	}

	IEnumerator _StartUnitWaves()
	{
		// Boss stages wait two seconds before the first wave.
		if (bossId != -1) {
			yield return new WaitForSeconds (2f);
		}

		// A maximumWavesCount of -1 means unlimited. The loop also ends once warStarted turns
		// false, checked only between waves.
		while (SceneController.instance.warStarted && (missionData.maximumWavesCount == -1 || _unitWaveCount < missionData.maximumWavesCount)) {
			int countPerWave = GetUnitsCountPerWave ();
			for (int i = 0; i < countPerWave; i++) {
				// Special ids go to a spot computed from player positions; a zero vector means no
				// player unit scored and the drop is skipped. The 0.25 s gap applies to each valid
				// id, including skipped special drops.
				int enemyUnitId = _GetUsableAttackUnitId ();
				if (enemyUnitId != -1) {
					if (SceneController.instance != null) {
						if (_IsSpecialItem (enemyUnitId)) {
							Vector3 position = _GetSpecialItemDropPosition (enemyUnitId);
							if (position != Vector3.zero) {
								SceneController.instance.DropEnemy (enemyUnitId, position);
							}
						} else {
							SceneController.instance.DropEnemy (enemyUnitId);
						}
					}
					yield return new WaitForSeconds (0.25f);
				}
			}

			// Example: normal mission 36 at difficulty 1 gives ceil(2 + 2) + 1 = 5 units, then a
			// 15 − 3 − 1 = 11 s pause.
			float repetitionTime = GetWaveRepetitionTime ();
			yield return new WaitForSeconds (repetitionTime);

			_unitWaveCount++;
		}
	}

	public void StartUnitDialogues()
	{
		_unitDialoguesCoroutine = _StartUnitDialogues ();
		StartCoroutine (_unitDialoguesCoroutine);
	}

	IEnumerator _StartUnitDialogues()
	{
		// The first chatter comes after 8–15 s. Each round then shows a player line, waits 5–8 s,
		// shows an enemy line and rests 30–40 s.
		yield return new WaitForSeconds (UnityEngine.Random.Range (8f, 15f));

		while (SceneController.instance.warStarted) {
			// show an intellectual user unit's idle dialogues
			int randomIndex = UnityEngine.Random.Range(0, 15);
			int scannedCount = -1;
			SceneItemBaseCtrl speaker = null;
			// The pool is scanned from the end, remembering each eligible unit (runAndHit, not a
			// vehicle, not drag-and-drop). The scan stops at the first eligible one once
			// scannedCount reaches randomIndex. Otherwise the last eligible unit met, the lowest pool index, is
			// used.
			for (int i = SceneController.instance.userUnitsPooler.pooledItems.Length - 1; i >= 0; i--) {
				scannedCount++;
				if (SceneController.instance.userUnitsPooler.pooledItems [i].gameObject.activeInHierarchy && !SceneController.instance.userUnitsPooler.pooledItems [i].waitingToUnload) {
					SceneItemBaseCtrl unit = SceneController.instance.userUnitsPooler.pooledItems [i];
					if (unit.itemData.runAndHit && !unit.itemData.isVehicle && !unit.itemData.dragAndDrop) {
						speaker = unit;

						if (scannedCount >= randomIndex) {
							break;
						}
					}
				}
			}
			if (speaker != null) {
				GameOverlayWindowCtrl.instance.ShowDialogue (speaker);
			}

			yield return new WaitForSeconds (UnityEngine.Random.Range (5, 8f));

			// show an intellectual enemy unit's idle dialogues
			randomIndex = UnityEngine.Random.Range(0, 15);
			speaker = null;
			for (int i = SceneController.instance.enemyUnitsPooler.pooledItems.Length - 1; i >= 0; i--) {
				// scannedCount is not reset, so this scan continues counting from where the player scan
				// left off.
				scannedCount++;
				if (SceneController.instance.enemyUnitsPooler.pooledItems [i].gameObject.activeInHierarchy && !SceneController.instance.enemyUnitsPooler.pooledItems [i].waitingToUnload) {
					SceneItemBaseCtrl unit = SceneController.instance.enemyUnitsPooler.pooledItems [i];
					if (unit.itemData.runAndHit && !unit.itemData.isVehicle && !unit.itemData.dragAndDrop) {
						speaker = unit;

						if (scannedCount >= randomIndex) {
							break;
						}
					}
				}
			}
			if (speaker != null) {
				GameOverlayWindowCtrl.instance.ShowDialogue (speaker);
			}

			yield return new WaitForSeconds (UnityEngine.Random.Range (30f, 40f));
		}
	}

	Vector3 _GetSpecialItemDropPosition(int forUnit)
	{
		// Ties keep the unit met first, at the highest pool index.
		Vector3 position = Vector3.zero;
		float bestWeightage = 0f;
		for (int i = SceneController.instance.userUnitsPooler.pooledItems.Length - 1; i >= 0; i--) {
			if (SceneController.instance.userUnitsPooler.pooledItems [i].gameObject.activeInHierarchy && !SceneController.instance.userUnitsPooler.pooledItems [i].waitingToUnload) {
				SceneItemBaseCtrl unit = SceneController.instance.userUnitsPooler.pooledItems [i];
				float weightage = _GetEnemyWeightageAtPosition (unit.currentPositionX, forUnit);
				if (weightage > bestWeightage) {
					bestWeightage = weightage;
					position = unit.GetPosition ();
				}
			}
		}
		// Gas and paratroopers are shifted further right, and the result is held 0.2 short of EndPoint.
		if (forUnit == (int)SceneItemIDs.GAS) {
			position.x += 2.5f;
		}
		if (forUnit == (int)SceneItemIDs.PARATROOPER) {
			position.x += 4f;
		}
		if (position.x >= WaypointsHelper.EndPoint.position.x) {
			position.x = WaypointsHelper.EndPoint.position.x - 0.2f;
		}

		return position;
	}

	/// <summary>
	/// Sums hitPoints plus cruelness of player foot units within 1 unit of positionX along x.
	/// Example: units at 10.3 and 10.9 count for positionX 10, and one at 12 does not. For items
	/// with dragRangeFromFrontUnit, a positionX left of the enemy front unit minus the grenade's
	/// radius skips every unit and scores 0; with no enemy out, the end point is the front.
	/// </summary>
	float _GetEnemyWeightageAtPosition(float positionX, int forUnit)
	{
		SceneItemBaseCtrl frontUnit = null;
		SceneItemData grenadeData = null;
		SceneItemData forItemData = Items.instance.GetSceneItemById (forUnit);
		if (forItemData.dragRangeFromFrontUnit) {
			frontUnit = SceneController.instance.GetFrontUnitEnemy ();
			grenadeData = Items.instance.GetSceneItemById ((int)SceneItemIDs.GRANADE);
		}

		float weightage = 0;
		for (int i = SceneController.instance.userUnitsPooler.pooledItems.Length - 1; i >= 0; i--) {
			if (SceneController.instance.userUnitsPooler.pooledItems [i].gameObject.activeInHierarchy && !SceneController.instance.userUnitsPooler.pooledItems [i].waitingToUnload) {
				SceneItemBaseCtrl unit = SceneController.instance.userUnitsPooler.pooledItems [i];
				if (!unit.itemData.dragAndDrop && !unit.itemData.isVehicle) {
					if (forItemData.dragRangeFromFrontUnit && positionX < (frontUnit != null ? frontUnit.currentPositionX : WaypointsHelper.EndPoint.position.x) - grenadeData.radius) {
						continue;
					}
					if (Mathf.Abs (unit.currentPositionX - positionX) <= 1f) {
						weightage += unit.hitPoints + unit.cruelness;
					}
				}
			}
		}
		return weightage;
	}

	int _GetUsableAttackUnitId(List<int> rejectedIds = null)
	{
		// Builds a weighted pool: each NPC unlocked at the current rank appears probability × 100
		// times, truncated, so 0.3 gives 30 entries.
		int[] units = Items.instance.GetNPCList ();
		List<int> availableIds = new List<int>();
		rejectedIds = rejectedIds ?? new List<int>();

		for (int i = 0; i < units.Length; i++) {
			int unitId = units [i];
			SceneItemData data = Items.instance.GetSceneItemById (unitId);
			if (data.npcUnlockRank <= LocalStore.instance.currentRank && !rejectedIds.Contains (unitId)) {
				int prob = (int) (data.probability * 100);
				for (int j = 0; j < prob; j++) {
					availableIds.Add (unitId);
				}
			}
		}

		int pickedId = -1;
		if (availableIds.Count > 0) {
			pickedId = availableIds [UnityEngine.Random.Range (0, availableIds.Count)];
		} else {
			return -1;
		}

		SceneItemData sceneItemData = Items.instance.GetSceneItemById (pickedId);
		float lastUsedTime = _npcItemLastUsedTimes.ContainsKey(pickedId) ? _npcItemLastUsedTimes[pickedId] : 0;
		// A special item seen for the first time is back-dated by half its prepare time, so its
		// first use waits only half. Example: prepare time 20 s, first seen at t = 100, usable
		// from t = 110. Other items start at 0 and are usable once Time.time reaches the prepare
		// time.
		if (lastUsedTime == 0 && _IsSpecialItem(pickedId)) {
			lastUsedTime = Time.time - (sceneItemData.npcPrepareTime / 2f);
			_npcItemLastUsedTimes [pickedId] = lastUsedTime;
		}
		bool canUse = false;
		if (Time.time - lastUsedTime >= sceneItemData.npcPrepareTime) {
			// Gas is also withheld while isGasAttackUser is set.
			if ((pickedId == (int)SceneItemIDs.GAS && !SceneController.instance.isGasAttackUser) || pickedId != (int)SceneItemIDs.GAS) {
				canUse = true;
			}
		}
		// A positive npcItemLimit caps how many of that item may be alive at once.
		if (canUse && sceneItemData.npcItemLimit > 0) {
			if (SceneController.instance.GetEnemyUnitCount (pickedId) >= sceneItemData.npcItemLimit) {
				canUse = false;
			}
		}
		if (canUse) {
			_npcItemLastUsedTimes [pickedId] = Time.time;
		} else {
			// On rejection it draws again among the others, until some item passes the cooldown and
			// limits or none is left.
			rejectedIds.Add (pickedId);
			return _GetUsableAttackUnitId (rejectedIds);
		}
		return pickedId;
	}

	bool _IsSpecialItem(int itemId)
	{
		// These four ids use _GetSpecialItemDropPosition in waves and are skipped in the timeout
		// burst.
		return itemId == (int)SceneItemIDs.AIRCRAFT || itemId == (int)SceneItemIDs.GRANADE || itemId == (int)SceneItemIDs.GAS || itemId == (int)SceneItemIDs.PARATROOPER;
	}

	/// <summary>
	/// Ignored after the war ends. Reaching a trench beyond the current front advances it and
	/// notifies every live player unit.
	/// </summary>
	public void OnUserUnitReachedTrench (SceneItemBaseCtrl unit)
	{
		if (SceneController.instance.warEnded) {
			return;
		}

		UIController.instance.OnUnitReachedTrench (unit);

		int arrivedTrench = unit.currentTrenchIndex;
		if (occuppiedTrench < arrivedTrench) {
			OnOccuppiedNewTrench (arrivedTrench);
		}
	}

	public void OnOccuppiedNewTrench (int trenchIndex)
	{
		occuppiedTrench = trenchIndex;
		for (int i = SceneController.instance.userUnitsPooler.pooledItems.Length - 1; i >= 0; i--) {
			if (SceneController.instance.userUnitsPooler.pooledItems [i].gameObject.activeInHierarchy && !SceneController.instance.userUnitsPooler.pooledItems [i].waitingToUnload) {
				SceneController.instance.userUnitsPooler.pooledItems [i].OnOccuppiedNewTrench ();
			}
		}
	}

	public void OnEnemyUnitReachedTrench (SceneItemBaseCtrl unit)
	{
		if (SceneController.instance.warEnded) {
			return;
		}

		int arrivedTrench = unit.currentTrenchIndex;
		// For the enemy, a lower index is further forward.
		if (occuppiedTrenchEnemy > arrivedTrench) {
			OnOccuppiedNewTrenchEnemy (arrivedTrench);
		}
	}

	public void OnOccuppiedNewTrenchEnemy (int trenchIndex)
	{
		occuppiedTrenchEnemy = trenchIndex;

		// Enemy units are notified only in multiplayer; otherwise only the index is stored.
		if (!SceneController.instance.isOnMultiplayerMode) {
			return;
		}

		for (int i = SceneController.instance.enemyUnitsPooler.pooledItems.Length - 1; i >= 0; i--) {
			if (SceneController.instance.enemyUnitsPooler.pooledItems [i].gameObject.activeInHierarchy && !SceneController.instance.enemyUnitsPooler.pooledItems [i].waitingToUnload) {
				SceneController.instance.enemyUnitsPooler.pooledItems [i].OnOccuppiedNewTrenchEnemy ();
			}
		}
		Debug.Log ("occuppiedTrenchEnemy : " + occuppiedTrenchEnemy);
	}

	public bool IsTrenchOccuppied (int trenchIndex)
	{
		// Example: with the front at 2, trenches 0–2 count as held.
		return occuppiedTrench >= trenchIndex;
	}

	public bool IsTrenchOccuppiedEnemy (int trenchIndex)
	{
		// Example: with the enemy front at 3, trenches 3 and beyond count as held.
		return occuppiedTrenchEnemy <= trenchIndex;
	}

	public bool IsTrenchOpen (int trenchIndex)
	{
		// A trench opens once the trench after it is held, or while it is the temporarily opened
		// one. Example: with the front at 2, trenches 0 and 1 are open.
		return IsTrenchOccuppied (trenchIndex + 1) || temporaryOpenedTrench == trenchIndex;
	}

	public bool IsTrenchOpenEnemy (int trenchIndex)
	{
		// After a timeout every trench is open to the enemy. Otherwise trenches open only in
		// multiplayer NPC mode.
		if (isTimedout) {
			return true;
		}
		return (SceneController.instance.isOnMultiplayerMode
			&& MultiplayerController.instance.mode == MultiplayerMode.NPC
			&& (IsTrenchOccuppiedEnemy (trenchIndex - 2) || temporaryOpenedTrenchEnemy == trenchIndex));
	}

	public void OpenTrench (int trenchIndex)
	{
		StartCoroutine (_OpenTrench (trenchIndex));
	}

	IEnumerator _OpenTrench (int trenchIndex)
	{
		temporaryOpenedTrench = trenchIndex;
		yield return new WaitForSeconds (4f);
		temporaryOpenedTrench = -1;
	}

	public void OpenTrenchEnemy (int trenchIndex)
	{
		StartCoroutine (_OpenTrenchEnemy (trenchIndex));
	}

	IEnumerator _OpenTrenchEnemy (int trenchIndex)
	{
		temporaryOpenedTrenchEnemy = trenchIndex;
		yield return new WaitForSeconds (4f);
		temporaryOpenedTrenchEnemy = -1;
	}

	/// <summary>
	/// Counts only live, non-unloading player units sitting in that trench (isInTrench); units
	/// passing through are not counted.
	/// </summary>
	public int GetUnitsCount(int trenchIndex)
	{
		int unitsCount = 0;
		for (int i = SceneController.instance.userUnitsPooler.pooledItems.Length - 1; i >= 0; i--) {
			if (SceneController.instance.userUnitsPooler.pooledItems [i].gameObject.activeInHierarchy && !SceneController.instance.userUnitsPooler.pooledItems [i].waitingToUnload) {
				SceneItemBaseCtrl unit = SceneController.instance.userUnitsPooler.pooledItems [i];
				if (unit.currentTrenchIndex == trenchIndex && unit.isInTrench) {
					unitsCount++;
				}
			}
		}

		return unitsCount;
	}

	public int GetUnitsCountEnemy(int trenchIndex)
	{
		int unitsCount = 0;
		for (int i = SceneController.instance.enemyUnitsPooler.pooledItems.Length - 1; i >= 0; i--) {
			if (SceneController.instance.enemyUnitsPooler.pooledItems [i].gameObject.activeInHierarchy && !SceneController.instance.enemyUnitsPooler.pooledItems [i].waitingToUnload) {
				SceneItemBaseCtrl unit = SceneController.instance.enemyUnitsPooler.pooledItems [i];
				if (unit.currentTrenchIndex == trenchIndex && unit.isInTrench) {
					unitsCount++;
				}
			}
		}

		return unitsCount;
	}

	public int GetStationaryUnitsCount(int trenchIndex)
	{
		// An index past the list or a null entry gives 0.
		if (trenchIndex > missionData.trenchUnitsDataList.Count - 1) {
			return 0;
		}
		if (missionData.trenchUnitsDataList [trenchIndex] != null) {
			return missionData.trenchUnitsDataList [trenchIndex].stationaryCount;
		}
		return 0;
	}

	public void OnUnitKilled(SceneItemBaseCtrl unit)
	{
		int killedTrench = unit.currentTrenchIndex;
		if (!unit.isEnemy) {
			// The trench's action button is hidden when the dead unit was the last one sitting in
			// that trench.
			if (unit.isInTrench && GetUnitsCount (killedTrench) == 0) {
				GameOverlayWindowCtrl.instance.HideTrenchActionButton (killedTrench);
			}
			//reset occuppied trench
			if (killedTrench == occuppiedTrench) {
				UpdateOccuppiedTrench ();
			}
		} else {
			if (killedTrench == occuppiedTrenchEnemy) {
				UpdateOccuppiedTrenchEnemy ();
			}
		}
	}

	public void UpdateOccuppiedTrench()
	{
		// Rebuilt as the highest trench index among live units; stays -1 if there are none.
		occuppiedTrench = -1;
		for (int i = SceneController.instance.userUnitsPooler.pooledItems.Length - 1; i >= 0; i--) {
			if (SceneController.instance.userUnitsPooler.pooledItems [i].gameObject.activeInHierarchy && !SceneController.instance.userUnitsPooler.pooledItems [i].waitingToUnload) {
				SceneItemBaseCtrl unit = SceneController.instance.userUnitsPooler.pooledItems [i];
				if (unit.currentTrenchIndex > occuppiedTrench) {
					occuppiedTrench = unit.currentTrenchIndex;
				}
			}
		}
	}

	public void UpdateOccuppiedTrenchEnemy()
	{
		// Rebuilt as the lowest index among live enemies; stays Trenches.Length if there are none.
		occuppiedTrenchEnemy = WaypointsHelper.Trenches.Length;
		for (int i = SceneController.instance.enemyUnitsPooler.pooledItems.Length - 1; i >= 0; i--) {
			if (SceneController.instance.enemyUnitsPooler.pooledItems [i].gameObject.activeInHierarchy && !SceneController.instance.enemyUnitsPooler.pooledItems [i].waitingToUnload) {
				SceneItemBaseCtrl unit = SceneController.instance.enemyUnitsPooler.pooledItems [i];
				if (unit.currentTrenchIndex < occuppiedTrenchEnemy) {
					occuppiedTrenchEnemy = unit.currentTrenchIndex;
				}
			}
		}
	}

	public void OnTapGround(CameraController.CameraEvent evt)
	{
		CameraController.instance.IsUsingUI ();
	}

	public void FillObjects()
	{
		if (sceneObjects == null || sceneObjects.Length == 0) {
			return;
		}

		// Props are placed every 3–6 units from StartPoint with up to 0.4 downward jitter and
		// parented under "Content/Art". The step is added before placing, so the last prop can
		// land past EndPoint.
		float currentPosX = WaypointsHelper.StartPoint.gameObject.transform.position.x;
		while (currentPosX < WaypointsHelper.EndPoint.gameObject.transform.position.x) {
			currentPosX += UnityEngine.Random.Range (3f, 6f);
			float posY = UnityEngine.Random.Range (0, -0.4f);

			GameObject sceneObject = sceneObjects [UnityEngine.Random.Range (0, sceneObjects.Length)];
			GameObject artRoot = GameObject.Find ("Content/Art");

			GameObject prop = Utils.CreateInstance (sceneObject, artRoot, true);
			prop.transform.position = new Vector3 (currentPosX, WaypointsHelper.StartPoint.gameObject.transform.position.y + posY, -0.1f);
			prop.name = sceneObject.name;
		}
	}

	public void FillTrenchItems()
	{
		if (SceneController.instance.currentMissionType == MissionType.CAMPAIGN) {
			for (int index = 0; index < WaypointsHelper.Trenches.Length; index++) {
				Transform trench = WaypointsHelper.Trenches [index];

				GameObject trenchObject = Utils.CreateInstance (TrenchItemPrefab, Art, true);
				trenchObject.transform.position = trench.position;
			}
		} else if (SceneController.instance.currentMissionType == MissionType.BOSSES) {
			
			int nextTrenchIndex = 1;
			for (int index = 0; index < WaypointsHelper.Trenches.Length; index++) {
				if (index == nextTrenchIndex) {
					
					Transform trench = WaypointsHelper.Trenches [index];

					GameObject trenchObject = Utils.CreateInstance (TrenchItemPrefab, Art, true);
					trenchObject.transform.position = trench.position;

					nextTrenchIndex += 3;
				}
			}
		}
	}

	public void InstantiateTruck()
	{
		// Boss stages get no truck.
		if (bossId != -1) {
			return;
		}

		StartCoroutine (_InstantiateTruck ());
	}

	IEnumerator _InstantiateTruck()
	{
		// truck stays null for these 2.5 s, so ShakeTruck does nothing before then. The truck then
		// walks in for 1.5 s and goes idle. Its death calls Defeated.
		yield return new WaitForSeconds (2.5f);

		truck = SceneController.instance.AddSceneItem (LocalStore.instance.GetSelectedTruck (), null, false, WaypointsHelper.StartPoint.position + new Vector3 (0.5f, 0, 0));
		truck.RenderHelper.SetState (Data.State.WALK);

		yield return new WaitForSeconds (1.5f);

		truck.RenderHelper.SetState (Data.State.IDLE);

		truck.OnItemKilledEvent += () => {
			SceneController.instance.Defeated ();
		};
	}

	public void ShakeTruck()
	{
		if (truck == null) {
			return;
		}

		if (truck.RenderHelper.GetCurrentState () == Data.State.DESTROYED) {
			return;
		}

		// Only an idle truck shakes; a walking or destroyed one is left alone.
		if (truck.RenderHelper.GetCurrentState () == Data.State.WALK) {
			return;
		}

		StartCoroutine (_ShakeTruck ());
	}

	IEnumerator _ShakeTruck()
	{
		truck.RenderHelper.SetState (Data.State.SHAKE);
		yield return new WaitForSeconds (1f);
		truck.RenderHelper.SetState (Data.State.IDLE);
	}

	public void ResetSortingOrders()
	{
		// Sorting orders are zeroed and layering is done by z instead. This needs a Platform, a
		// TerrainSmallHills and, in each trench, a SandBags child holding another SandBags child.
		Transform platform = this.transform.FindDeepChild ("Platform");
		platform.GetComponent<SpriteRenderer> ().sortingOrder = 0;

		int i = 1;
		bool trenchMissing = false;
		// Trenches are found as Trench1, Trench2 and so on; the first missing number ends the
		// loop.
		while (!trenchMissing) {
			Transform trench = this.transform.FindDeepChild ("Trench" + i);
			if (trench == null) {
				trenchMissing = true;
			} else {
				trench.GetComponent<SpriteRenderer> ().sortingOrder = 0;
				Vector3 pos = trench.localPosition;
				pos.z = -0.2f;
				trench.localPosition = pos;
				Transform sandbags = trench.Find ("SandBags");
				sandbags.GetComponent<SpriteRenderer> ().sortingOrder = 0;
				pos = sandbags.localPosition;
				pos.z = -0.1f;
				sandbags.localPosition = pos;
				sandbags.Find ("SandBags").GetComponent<SpriteRenderer> ().sortingOrder = 0;

			}
			i++;
		}
		Transform hills = this.transform.FindDeepChild ("TerrainSmallHills");
		hills.GetComponent<SpriteRenderer> ().sortingOrder = 0;
		Vector3 hillsPos = hills.localPosition;
		hillsPos.z = -0.1f;
		hills.localPosition = hillsPos;
	}

	public void OnTimeout()
	{
		// A timeout after the war ends is ignored.
		if (SceneController.instance.warEnded) {
			return;
		}

		StartTimeoutCatastrophe ();
	}

	void StartTimeoutCatastrophe()
	{
		isTimedout = true;

		GameOverlayWindowCtrl.instance.OnTimeout ();

		_TimeoutCatastropheCoroutine = _StartTimeoutCatastrophe ();
		StartCoroutine (_TimeoutCatastropheCoroutine);
	}

	IEnumerator _StartTimeoutCatastrophe()
	{
		// Five bursts of up to ten draws, 0.15 s apart, with 4 s between bursts. Drawn special ids
		// are not dropped but still take their gap and cooldown.
		for(int j = 0; j < 5; j++) {
			for (int i = 0; i < 10; i++) {
				int enemyUnitId = _GetUsableAttackUnitId ();
				if (enemyUnitId != -1) {
					if (SceneController.instance != null) {
						if (!_IsSpecialItem (enemyUnitId)) {
							SceneController.instance.DropEnemy (enemyUnitId);
						}
					}
					yield return new WaitForSeconds (0.15f);
				}
			}
			yield return new WaitForSeconds (4f);
		}
	}

	public void CreateWaypointsAndTrenches()
	{
		WaypointsHelper.CreateWaypointsAndTrenches ();
	}

	int GetUnitsCountPerWave()
	{
		// Level is the mission number for normal stages and the boss level for boss stages.
		// Difficulty comes from the item store, not from missionData, and is truncated to an int.
		int level = 0;
		float difficulty = 0;

		if (SceneController.instance.currentMissionType == MissionType.CAMPAIGN) {
			MissionItemData missionData = Items.instance.GetMissionItem (SceneController.instance.currentMission);
			level = SceneController.instance.currentMission;
			difficulty = (int)missionData.difficulty;
		} else if (SceneController.instance.currentMissionType == MissionType.BOSSES) {
			MissionItemData missionData = Items.instance.GetLinkedMissionItemFromBossId (SceneController.instance.currentMission);
			level = LocalStore.instance.GetBossLevel (SceneController.instance.currentMission);
			difficulty = (int)missionData.difficulty;
		}

		// Example: level 18 at difficulty 0 gives ceil(3) = 3 units per wave.
		return Mathf.CeilToInt (2f + level / 18f) + (int)difficulty;
	}

	float GetWaveRepetitionTime()
	{
		int level = 0;
		float difficulty = 0;

		if (SceneController.instance.currentMissionType == MissionType.CAMPAIGN) {
			MissionItemData missionData = Items.instance.GetMissionItem (SceneController.instance.currentMission);
			level = SceneController.instance.currentMission;
			difficulty = (int)missionData.difficulty;
		} else if (SceneController.instance.currentMissionType == MissionType.BOSSES) {
			MissionItemData missionData = Items.instance.GetLinkedMissionItemFromBossId (SceneController.instance.currentMission);
			level = LocalStore.instance.GetBossLevel (SceneController.instance.currentMission);
			difficulty = (int)missionData.difficulty;
		}

		// Example: level 24 at difficulty 2 gives 15 − 2 − 2 = 11 s between waves.
		return 15f - level / 12f - difficulty;
	}

	void CreateStationaryEnemyItems()
	{
		if (SceneController.instance.currentMissionType == MissionType.BOSSES) {
			return;
		}
		StartCoroutine (_CreateStationaryEnemyItems ());
	}

	IEnumerator _CreateStationaryEnemyItems()
	{
		yield return new WaitForSeconds (1f);

		MissionItemData missionData = Items.instance.GetMissionItem (SceneController.instance.currentMission);
		// Example: mission 30 at difficulty 1 gives ceil(1.2) + 1 = 3 items.
		int count = Mathf.CeilToInt(SceneController.instance.currentMission / 25f);
		count += (int)missionData.difficulty;

		if (count > 0) {
			// Only those of these four ids unlocked at the current rank are used.
			int[] items = { (int)SceneItemIDs.BUNKER, (int)SceneItemIDs.ARTILLERY, (int)SceneItemIDs.SNIPER_TOWER , (int)SceneItemIDs.MG_TOWER};
			List<int> availableItems = new List<int> ();
			for (int i = 0; i < items.Length; i++) {
				int item = items [i];
				if (Items.instance.GetSceneItemById (item).npcUnlockRank <= LocalStore.instance.currentRank) {
					availableItems.Add (item);
				}
			}

			if (availableItems.Count > 0) {
				// Items are placed 2 units right of the trenches, from the last trench backward,
				// and the id rotates by (mission + i) % available count. The loop stops on
				// reaching trench 0, so at most Trenches.Length − 1 items are placed.
				int trenchIndex = WaypointsHelper.Trenches.Length - 1;
				for (int i = 0; i < count; i++) {
					int itemIndex = (SceneController.instance.currentMission + i) % availableItems.Count;
					int itemId = availableItems [itemIndex];

					Vector3 pos = WaypointsHelper.Trenches [trenchIndex].position + new Vector3 (2, 0f, 0f);
					SceneController.instance.AddSceneItem (itemId, null, true, pos);

					trenchIndex--;

					if (trenchIndex <= 0) {
						break;
					}
				}
			}
		}
	}
}
