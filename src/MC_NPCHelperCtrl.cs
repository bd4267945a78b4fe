/*
 * Drives a computer opponent for single-device games. CreateQuickGame names the opponent and,
 * after a short delay, StartGame rolls a difficulty from 0 to 9 and launches the _Decision loop.
 * Every half second that loop adds income and calls _Decide, which either buys one randomly chosen
 * item or opens the next enemy trench. The class is not a MonoBehaviour, so its coroutines run on
 * MultiplayerController.instance, except the mask timer, which runs on SceneController.instance.
 * Mask state is shared: _isMaskActivated is applied to each new unit, and UseMask and
 * _DeactivateMask switch it on and off for all active enemy units together.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static Data;

public class MC_NPCHelperCtrl
{
    /// <summary>
    /// Values are scene item ids passed to Items.instance.GetSceneItemById; OPEN_TRECH is handled
    /// by _Decide itself and is never spawned as an item.
    /// </summary>
    public enum EventIDs
    {
        SOLDIER = 56,
        OFFICER = 57,
        FLAMETHROWER = 60,
        SNIPER = 58,
        MACHINEGUNGUY = 59,
        USER_ARTILLERY = 76,
        AIRCRAFT = 141,
        GAS = 66,
        MASK = 68,
        OPEN_TRECH = 1001,
    }

    /// <summary>
    /// Fixed id of the computer opponent; in NPC mode UpdateUsers gives the local player the id
    /// "1".
    /// </summary>
    public const string userId = "2";
    public UserData opponent;

    LocalServerObjectCtrl _serverObject;
    LocalClientObjectCtrl _clientObject;

    /// <summary>
    /// Rolled again in StartGame to 0..9; higher values shorten the income interval, raise income
    /// and unlock masks (3+), aircraft (4+) and gas (6+).
    /// </summary>
    int _difficultyLevel = 1;
    int _moneyResource;
    bool _isMaskActivated;
    bool _isAircraftUsed;
    bool _isGasUsed;
    float _startTime;
    float _lastMoneyResourceUpdateTime;
    /// <summary>
    /// Index of the enemy trench opened last; it starts at Trenches.Length, so the first opening
    /// uses the last index and later ones count down.
    /// </summary>
    int _lastOpenedTrenchIndex;
    /// <summary>
    /// Set from outside; while it is true and no mask is active, _Decide picks the mask instead of
    /// its random choice, from difficulty 3 upward.
    /// </summary>
    public bool isMaskNeeded;

    /// <summary>
    /// Pick list for _Decide, drawn uniformly; OPEN_TRECH appears three times, so a trench opening
    /// comes up in 3 of 11 draws. MASK is absent because it is only chosen through isMaskNeeded.
    /// </summary>
    int[] _itemIDs = {
        (int)EventIDs.SOLDIER,
        (int)EventIDs.OFFICER,
        (int)EventIDs.FLAMETHROWER,
        (int)EventIDs.SNIPER,
        (int)EventIDs.MACHINEGUNGUY,
        (int)EventIDs.USER_ARTILLERY,
        (int)EventIDs.AIRCRAFT,
        (int)EventIDs.GAS,
        (int)EventIDs.OPEN_TRECH,
        (int)EventIDs.OPEN_TRECH,
        (int)EventIDs.OPEN_TRECH
    };

    IEnumerator _createQuickGameCoroutine;
    IEnumerator _decisionCoroutine;
    IEnumerator _maskDeactivationCoroutine;

    public string[] randomNames = { "uneasinessnet", "tacitdifference", "wrathbatter", "dropletbriefcase", "pioneerevil", "kneepadsdarcy", "orbitcrewmate", "machineoverhead", "writhepage", "exclusiveeasington", "winterblog", "camrosekool", "harmonicascheme", "citricwizard", "answeruncross", "raspingtrainer", "follicleskid", "thinchanged", "anxietyarnold", "stubbedtwister", "supplysubsidize", "woolyengland", "missionblossom", "coshefty", "skitclay", "skiingbestow", "tigeradvance", "erasercheck", "zitdose", "mensglaze", "identicalgreasily", "zoeypathetic", "lobblyangina", "wossprune", "mustardtirade", "hexapodhill", "compostexile", "fetalsalami", "drolsayfertile", "unhealthyfootnote", "draftpetrified", "unwatchedisraeli", "maintainrichard", "helixchallenge", "bunionwashing", "bankeroverfill", "handclaspwhatever", "patterndoughy", "asymmetricsurcharge" };

    /// <summary>
    /// Any pending start from an earlier call is stopped first, so repeated calls lead to a single
    /// StartGame.
    /// </summary>
    public void CreateQuickGame()
    {
        this.opponent = new UserData(MC_NPCHelperCtrl.userId, this.randomNames[UnityEngine.Random.Range(0, this.randomNames.Length)]);
        // UpdateUsers copies this.opponent into MultiplayerController.opponent, so the opponent
        // has to exist before this call.
        MultiplayerController.instance.UpdateUsers();
        if (this._createQuickGameCoroutine != null)
        {
            MultiplayerController.instance.StopCoroutine(this._createQuickGameCoroutine);
        }
        this._createQuickGameCoroutine = _CreateQuickGame();
        MultiplayerController.instance.StartCoroutine(this._createQuickGameCoroutine);
    }

    IEnumerator _CreateQuickGame()
    {
        // Random.Range with ints excludes the upper bound, so the delay is 3 or 4 whole seconds.
        yield return new WaitForSeconds(UnityEngine.Random.Range(3, 5));
        this._createQuickGameCoroutine = null;
        StartGame();
    }

    /// <summary>
    /// Stops the pending start and the decision loop; the mask timer on SceneController keeps
    /// running.
    /// </summary>
    public void DestroyQuickGame()
    {
        if (this._createQuickGameCoroutine != null)
        {
            MultiplayerController.instance.StopCoroutine(this._createQuickGameCoroutine);
        }
        if (this._decisionCoroutine != null)
        {
            MultiplayerController.instance.StopCoroutine(this._decisionCoroutine);
        }
    }

    public void SendMessage(String message)
    {

    }

    public void StartGame()
    {
        // A second call during a running war returns here, so the money and difficulty of that
        // game are not reset.
        if (SceneController.instance.warStarted)
        {
            return;
        }
        MultiplayerController.instance.StartGame();
        
        // Random.Range(0, 10) gives 0 to 9.
        _difficultyLevel = UnityEngine.Random.Range(0, 10);

        // Starting funds; _Decision adds income on top of this.
        _moneyResource = 125;
        _isMaskActivated = false;
        _isAircraftUsed = false;
        _isGasUsed = false;

        _startTime = Time.time;

        _lastMoneyResourceUpdateTime = Time.time;
        _lastOpenedTrenchIndex = SceneController.instance.stage.WaypointsHelper.Trenches.Length;
        if (this._decisionCoroutine != null)
        {
            MultiplayerController.instance.StopCoroutine(this._decisionCoroutine);
        }
        this._decisionCoroutine = _Decision();
        MultiplayerController.instance.StartCoroutine(this._decisionCoroutine);
        Debug.Log(_difficultyLevel);
    }

    IEnumerator _Decision()
    {
        yield return new WaitForSeconds(2f);
        while (!SceneController.instance.warEnded)
        {
            // The income interval shrinks by 0.1 s per level and each payment grows by 2: level 0
            // pays 25 every 3.2 s, and level 9 pays 43 every 2.3 s. The check only runs every 0.5
            // s, so a payment lands on the first tick after the interval has passed.
            if (Time.time - _lastMoneyResourceUpdateTime >= 3.2f - 0.1f * _difficultyLevel)
            {
                _moneyResource += 25 + 2 * _difficultyLevel;
                _lastMoneyResourceUpdateTime = Time.time;
            }
            // _Decide runs on every tick, whether or not income was added.
            _Decide();
            yield return new WaitForSeconds(0.5f);
        }
    }

    void _Decide()
    {
        if (SceneController.instance.warEnded)
        {
            return;
        }
        int randomItemId = _itemIDs[UnityEngine.Random.Range(0, _itemIDs.Length)];
        if (isMaskNeeded && !_isMaskActivated && _difficultyLevel >= 3)
        {
            randomItemId = (int)EventIDs.MASK;
        }
        SceneItemData itemData = Items.instance.GetSceneItemById(randomItemId);
        // Opening a trench costs nothing and ends the turn without touching money.
        if (randomItemId == (int)EventIDs.OPEN_TRECH)
        {
            _lastOpenedTrenchIndex -= 1;
            if (_lastOpenedTrenchIndex < 0)
            {
                _lastOpenedTrenchIndex = SceneController.instance.stage.WaypointsHelper.Trenches.Length - 1;
            }
            SceneController.instance.OpenTrenchEnemy(_lastOpenedTrenchIndex);
            return;
        }
        Boolean isAllowed = true;
        // Aircraft need level 4 or more and are used at most once per game. They also wait until
        // the elapsed time beats a fresh random 20..99 s drawn on each try: at 60 s into the game,
        // a draw of 45 allows it and a draw of 80 does not.
        if (randomItemId == (int)EventIDs.AIRCRAFT)
        {
            isAllowed = !_isAircraftUsed;
            if (_difficultyLevel < 4)
            {
                isAllowed = false;
            }
            if (isAllowed && Time.time - _startTime > UnityEngine.Random.Range(20, 100))
            {
                _isAircraftUsed = true;
            }
            else
            {
                isAllowed = false;
            }
        }
        else if (randomItemId == (int)EventIDs.GAS)
        {
            // Gas follows the aircraft pattern: level 6 or more, once per game, and only after a
            // random 35..124 s of elapsed time.
            isAllowed = !_isGasUsed;
            if (_difficultyLevel < 6)
            {
                isAllowed = false;
            }
            if (isAllowed && Time.time - _startTime > UnityEngine.Random.Range(35, 125))
            {
                _isGasUsed = true;
            }
            else
            {
                isAllowed = false;
            }
        }
        else if (randomItemId == (int)EventIDs.MASK)
        {
            // The mask is bought only from level 3 upward and never while one is already active.
            isAllowed = !_isMaskActivated;
            if (_difficultyLevel < 3)
            {
                isAllowed = false;
            }
        }
        else if (SceneController.instance.IsMaxCountReachedEnemy(randomItemId))
        {
            // Ordinary units are skipped once the enemy side has reached its limit for that item.
            isAllowed = false;
        }

        // Every path also needs enough money here; a failed check just waits for the next 0.5 s
        // tick.
        if (isAllowed && this._moneyResource >= itemData.cost.cost)
        {
            if (randomItemId == (int)EventIDs.MASK)
            {
                UseMask();
                _moneyResource -= itemData.cost.cost;
            }
            else
            {
                Vector3 position = SceneController.instance.stage.WaypointsHelper.EndPoint.position;
                if (randomItemId == (int)EventIDs.AIRCRAFT)
                {
                    // Aircraft are aimed at one of the player's soldiers.
                    position = _GetBestPositionForAircraft();
                }
                if (randomItemId == (int)EventIDs.GAS)
                {
                    // Gas lands on the trench recorded in stage.occuppiedTrenchEnemy, or on the
                    // last one while the enemy holds none.
                    int trenchIndex = Mathf.Min(SceneController.instance.stage.occuppiedTrenchEnemy, SceneController.instance.stage.WaypointsHelper.Trenches.Length - 1);
                    position = SceneController.instance.stage.WaypointsHelper.Trenches[trenchIndex].transform.position;
                }
                SceneItemBaseCtrl item = SceneController.instance.AddSceneItem(randomItemId, null, true, position);
                // New units take the current mask state, so units spawned while a mask is active
                // are covered too.
                item.ActivateMask(this._isMaskActivated);
                item.WalkHelper.StartWalk();
                _moneyResource -= itemData.cost.cost;
            }
        }
    }

    /// <summary>
    /// Uses the position of a random player soldier; with no soldiers it returns (999, 999, 999).
    /// </summary>
    Vector3 _GetBestPositionForAircraft()
    {
        Vector3 position = new Vector3(999f, 999f, 999f);
        List<SceneItemBaseCtrl> soldiers = SceneController.instance.GetUserUnits((int)EventIDs.SOLDIER);
        if (soldiers.Count > 0)
        {
            position = soldiers[UnityEngine.Random.Range(0, soldiers.Count)].GetPosition();
        }
        return position;
    }

    /// <summary>
    /// Builds a "dropUnit" action for a soldier of the NPC id at (999, 999), in the same
    /// actionName/data shape that EmitEvent sends.
    /// </summary>
    public JSONObject GetRoomActionForDropUnit()
    {
        JSONObject evtData = new JSONObject();
        evtData.AddField("userId", MC_NPCHelperCtrl.userId);
        evtData.AddField("itemId", (int)EventIDs.SOLDIER);
        evtData.AddField("posX", 999);
        evtData.AddField("posY", 999);

        JSONObject action = new JSONObject();
        action.AddField("actionName", "dropUnit");
        action.AddField("data", evtData);
        return action;
    }

    /// <summary>
    /// Masks each active enemy unit that is not waitingToUnload and restarts the timer, so a second
    /// use while a mask is active extends it to a full duration counted from now.
    /// </summary>
    public void UseMask()
    {
        this._isMaskActivated = true;
        SceneItemBaseCtrl item;
        for (int i = 0; i < SceneController.instance.enemyUnitsPooler.amountToPool; i++)
        {
            item = SceneController.instance.enemyUnitsPooler.pooledItems[i];
            if (item.gameObject.activeInHierarchy && !item.waitingToUnload)
            {
                item.ActivateMask(true);
            }
        }
        if (_maskDeactivationCoroutine != null)
        {
            SceneController.instance.StopCoroutine(_maskDeactivationCoroutine);
        }
        SceneItemData sceneItemData = Items.instance.GetSceneItemById((int)EventIDs.MASK);
        // The duration comes from the MASK item's specialItemDuration.
        _maskDeactivationCoroutine = _DeactivateMask(sceneItemData.specialItemDuration);
        SceneController.instance.StartCoroutine(_maskDeactivationCoroutine);
    }

    /// <summary>
    /// After the wait, clears the flag and removes the mask from active enemy units, including
    /// units spawned after UseMask, because _Decide also gave those the mask.
    /// </summary>
    IEnumerator _DeactivateMask(float time)
    {
        SceneItemBaseCtrl item;
        yield return new WaitForSeconds(time);

        this._isMaskActivated = false;
        for (int i = 0; i < SceneController.instance.enemyUnitsPooler.amountToPool; i++)
        {
            item = SceneController.instance.enemyUnitsPooler.pooledItems[i];
            if (item.gameObject.activeInHierarchy && !item.waitingToUnload)
            {
                item.ActivateMask(false);
            }
        }
    }
}
