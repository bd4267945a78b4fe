/*
 * Drives the in-battle overlay. SetOptions builds the unit buttons and booster panels and
 * subscribes to camera pans, OnMissionLoaded resets the per-mission widgets, and Update handles
 * the back key and keeps the drag range circle on the front unit. Every widget that follows a
 * world object is placed the same way: its world point goes through the main camera to a screen
 * point, then into MiddleContainer-local coordinates. Game state is read from SceneController's
 * singleton, and other controllers reach this window through the static instance set in Awake.
 * Close must run to drop the camera pan subscription made in SetOptions.
 */
using System.Collections;
using System.Collections.Generic;
using static Data;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GameOverlayWindowCtrl : ClosableWindowCtrl
{
    #region PUBLIC_VARIABLES
    /// <summary>
    /// Set in Awake; MoneyBonusItemTapPointCtrl and TrenchActionButtonCtrl reach the overlay
    /// through it.
    /// </summary>
    public static GameOverlayWindowCtrl instance;

    public GameObject TrenchActionButton;
    public GameObject DialogueComponent;
    public GameObject ItemButton;
    public GameObject MoneyBonusItemTapPoint;
    public RectTransform TopContainer;
    public RectTransform MiddleContainer;
    public RectTransform BottomContainer;
    public RectTransform TrenchActionButtonsContainer;

    public RectTransform DialogueComponentsContainer;
    public RectTransform RangeCircle;

    public GameObject FinishButton;

    public RectTransform TargetItem;
    public Image TargetItemImage;

    public GameObject RealPlayerIndicator;

    public ResourcePanelCtrl CourageResourcePanel;
    public ResourcePanelCtrl RagePointsResourcePanel;
    public ResourcePanelCtrl CoinResourcePanel;
    public GameObject BoosterPacksPanel;
    public GameObject ActivedBoosterPacksPanel;

    public GameObject PauseButton;
    public GameObject TutorialScope;
    public GameObject SniperEnemyIndicator;
    public GameObject SniperUserIndicator;

    public BoosterPackItemButtonCtrl[] BoosterPackItemButtons;

    public GameObject MultiplayerComponents;
    public JoinedUserComponentCtrl UserComponent;
    public JoinedUserComponentCtrl EnemyComponent;

    public BossHealthComponentCtrl BossHealthComponent;
    public GameObject TimeoutCatastropheOverlay;

    /// <summary>
    /// Replaced in LoadItemButtons by the button created for the mask. RefreshItemButtons shows it
    /// only during a user or enemy gas attack while the user's mask is not active.
    /// </summary>
    public ItemButtonCtrl buttonMask;
    #endregion

    #region PRIVATE_VARIABLES
    private List<ItemButtonCtrl> _itemButtons;
    /// <summary>
    /// Keyed by trench index, with at most one button per trench. It is null until
    /// InitTrenchActionButtons runs, so ShowTrenchActionButton and HideTrenchActionButton need
    /// OnMissionLoaded to have run first.
    /// </summary>
    private Dictionary<int, TrenchActionButtonCtrl> _trenchActionButtons;

    private ItemButtonCtrl _currentDragAndDropItemButton;
    private IEnumerator _HideTargetItemCoroutine;
    /// <summary>
    /// The world point last given to ShowTargetItem, with y already clamped; it is reused on each
    /// camera pan to re-place the marker.
    /// </summary>
    private Vector3 _targetItemTargetedPosition;
    #endregion

    #region UNITY_CALLBACKS

    void Awake()
    {
        instance = this;
    }

    public override void SetOptions(ClosableWindowOptions options)
    {
        base.SetOptions(options);

        // Multiplayer widgets and the pause button are mutually exclusive. Pause appears only in
        // single-player, where Escape opens the pause window instead of the leave prompt.
        MultiplayerComponents.SetActive(SceneController.instance.isOnMultiplayerMode);
        RealPlayerIndicator.SetActive(false);
        if (SceneController.instance.isOnMultiplayerMode)
        {
            UserComponent.SetName(MultiplayerController.instance.player.nickname);
            EnemyComponent.SetName(MultiplayerController.instance.opponent.nickname);
            RealPlayerIndicator.SetActive(MultiplayerController.instance.mode == MultiplayerMode.ONLINE);
        }

        PauseButton.SetActive(!SceneController.instance.isOnMultiplayerMode);
        LoadItemButtons();
        LoadBoosterPackButtons();

        // Removed again in Close; without that, the window would keep receiving pan events after
        // closing.
        CameraController.instance.OnUpdateScenePan += OnUpdateScenePan;

        // The finish button, which calls Victory directly, is visible only in the development
        // environment.
        FinishButton.SetActive(__Config.env == ENVIRONMENT.DEVELOPMENT);

        BossHealthComponent.gameObject.SetActive(SceneController.instance.currentMissionType == MissionType.BOSSES);
    }

    void Start()
    {
    }

    void Update()
    {
        // Escape does nothing while paused or before the war starts. In multiplayer it asks to
        // leave the match; otherwise it pauses.
        if (!SceneController.instance.isPaused && Input.GetKeyUp(KeyCode.Escape))
        {
            if (!SceneController.instance.warStarted) return;

            if (SceneController.instance.isOnMultiplayerMode)
            {
                OnClickExitGameButton();
            }
            else
            {
                UIController.instance.ShowPauseWindow();
            }
        }

        // Runs every frame because the front unit moves even when the camera does not; it returns
        // at once while the circle is hidden.
        ResetRangeCirclePosition();
    }

    public void OnUpdateScenePan()
    {
        // Skips pans that happen before a stage exists, since the repositioning reads stage
        // waypoints.
        if (SceneController.instance.stage == null) return;

        ResetTrenchActionButtonPositions();
        ResetArtilleryTargetItemPosition();
        ResetArtilleryRangeCirclePosition();
    }
    #endregion

    #region PUBLIC_METHODS

    public void RefreshItemButtons()
    {
        // _itemButtons exists from SetOptions on, but refreshing waits until the war starts.
        if (!SceneController.instance.warStarted) return;

        buttonMask.gameObject.SetActive((SceneController.instance.isGasAttackEnemy || SceneController.instance.isGasAttackUser) && !SceneController.instance.isMaskActivatedUser);

        for (int i = 0; i < _itemButtons.Count; ++i)
        {
            _itemButtons[i].RefreshState();
        }

        // The sniper indicators follow SceneController's presence flags on each refresh.
        SniperUserIndicator.SetActive(SceneController.instance.userSniperPresence);
        SniperEnemyIndicator.SetActive(SceneController.instance.enemySniperPresence);
    }

    public void RefreshBoosterPackItemButtonsCount()
    {
        foreach (var button in BoosterPackItemButtons)
        {
            button.RefreshText();
        }
    }

    /// <summary>
    /// Only the button equal to filter ends up active; passing null deactivates every button. The
    /// next RefreshItemButtons recomputes each button from cost and limits.
    /// </summary>
    public void DeactivateAllItemButtons(ItemButtonCtrl filter = null)
    {
        foreach (var button in _itemButtons)
        {
            if (button == filter)
            {
                button.ChangeState(true);
            }
            else
            {
                button.ChangeState(false);
            }
        }
    }

    /// <summary>
    /// The order matters. Trench buttons are rebuilt before any ShowTrenchActionButton call, and
    /// OnExitArtilleryMode restores the bottom bar and hides a circle left over from a previous
    /// mission.
    /// </summary>
    public void OnMissionLoaded()
    {
        ShowRagePointsResourcePanel(true);

        InitTrenchActionButtons();

        OnExitArtilleryMode();
        // Hidden explicitly because OnExitArtilleryMode leaves the marker visible while
        // _HideTargetItemCoroutine is set.
        TargetItem.gameObject.SetActive(false);

        InitBoosterPackButtons();

        TimeoutCatastropheOverlay.SetActive(false);
    }

    public void OnTimeout()
    {
        TimeoutCatastropheOverlay.SetActive(true);
    }

    public void InitBoosterPackButtons()
    {
        foreach (var button in BoosterPackItemButtons)
        {
            button.Init();
        }
    }

    /// <summary>
    /// Drag-and-drop items are only armed here and placed later through SceneController; other
    /// items are dropped at once. The refresh afterwards lets the spent cost disable buttons that
    /// are no longer affordable.
    /// </summary>
    public void OnClickItemButton(ItemButtonCtrl button)
    {
        var item = Items.instance.GetSceneItemById(button.itemId);

        if (item.dragAndDrop)
        {
            SceneController.instance.ReadyDragAndDropUnit(button.itemId);
        }
        else
        {
            SceneController.instance.DropUnit(button.itemId);
        }

        RefreshItemButtons();
    }

    public void ReadyDragAndDropUnit(int itemId)
    {
        // An id of -1 means nothing is armed, so the circle is hidden.
        if (itemId == -1)
        {
            RangeCircle.gameObject.SetActive(false);
            return;
        }

        var itemData = Items.instance.GetSceneItemById(itemId);

        RangeCircle.gameObject.SetActive(itemData.dragRangeFromFrontUnit);

        if (itemData.dragRangeFromFrontUnit)
        {
            var radius = itemData.radius;

            if (TutorialController.instance.isTutorialPlaying)
            {
                radius *= 1.5f;
            }

            var scaleCamera = Camera.main.gameObject.GetComponent<ScaleWidthCamera>();

            // The radius is in world units, scaled by a tenth of the camera's target width. For
            // example, targetWidth 20 and radius 2 give 20/10*2*2.25 = 9; during the tutorial the
            // radius becomes 3, giving 13.5.
            float size = scaleCamera.targetWidth / 10 * radius * 2.25f;
            RangeCircle.sizeDelta = new Vector2(size, size);
        }
    }

    public void ResetRangeCirclePosition()
    {
        if (!RangeCircle.gameObject.activeSelf) return;
        // In artillery mode the circle stays on the officer.
        if (SceneController.instance.artilleryControllingOfficer != null) return;

        var frontUnit = SceneController.instance.GetFrontUnitUser();

        // With no user front unit, the circle centres on the stage's start waypoint.
        var pos = frontUnit == null ? RectTransformUtility.WorldToScreenPoint(Camera.main, SceneController.instance.stage.WaypointsHelper.StartPoint.position) : RectTransformUtility.WorldToScreenPoint(Camera.main, frontUnit.transform.position);
        Vector2 localPos;

        RectTransformUtility.ScreenPointToLocalPointInRectangle(MiddleContainer, pos, Camera.main, out localPos);

        RangeCircle.anchoredPosition = localPos;
    }

    public void OnClickSpecialItemButton(int itemId)
    {
        SceneController.instance.DropUnit(itemId);
    }

    public void ShowTrenchActionButton(int trenchIndex)
    {
        // A repeated request for a trench that is already shown is ignored.
        if (_trenchActionButtons.ContainsKey(trenchIndex)) return;

        var button = Utils.CreateInstance(TrenchActionButton, TrenchActionButtonsContainer.gameObject, true).GetComponent<TrenchActionButtonCtrl>();

        _trenchActionButtons.Add(trenchIndex, button);

        button.trenchIndex = trenchIndex;
        button.Init();

        ResetTrenchActionButtonPositions();
    }

    public TrenchActionButtonCtrl GetTrenchActionButton(int trenchIndex)
    {
        if (_trenchActionButtons.ContainsKey(trenchIndex))
        {
            return _trenchActionButtons[trenchIndex];
        }
        else
        {
            return null;
        }
    }

    public void ResetTrenchActionButtonPositions()
    {
        foreach (var item in _trenchActionButtons)
        {
            var trenchIndex = item.Key;
            var button = item.Value;

            var trench = SceneController.instance.stage.WaypointsHelper.Trenches[trenchIndex];

            var screenPos = RectTransformUtility.WorldToScreenPoint(Camera.main, trench.position);

            Vector2 localPos;

            RectTransformUtility.ScreenPointToLocalPointInRectangle(MiddleContainer, screenPos, Camera.main, out localPos);

            // Buttons shrink as their trench moves left of the container's origin. x = -5 gives 1
            // - 0.25 = 0.75, x = -20 or less hits the 0.5 floor, and any x of 0 or more keeps full
            // size. SetInnerScale hides the hold label below 0.9, which means for x below -2.
            float innerScale = 1 + localPos.x / 20;
            innerScale = Mathf.Clamp(innerScale, 0.5f, 1);
            button.SetInnerScale(innerScale);

            // Keeps each button's x at 15 or more.
            localPos.x = Mathf.Clamp(localPos.x, 15, Screen.width);

            button.SetPosition(localPos);
        } 
    }

    /// <summary>
    /// The tap point is created under MiddleContainer and then tracks its parent itself through
    /// camera pans.
    /// </summary>
    public MoneyBonusItemTapPointCtrl CreateMoneyBonusItemTapPoint(SceneItemBaseCtrl parent)
    {
        var tapPoint = Utils.CreateInstance(MoneyBonusItemTapPoint, MiddleContainer.gameObject, true).GetComponent<MoneyBonusItemTapPointCtrl>();

        tapPoint.SetData(parent);

        return tapPoint;
    }

    public void InitTrenchActionButtons()
    {
        // Destroys the buttons from the previous mission before replacing the dictionary; on the
        // first call there is nothing to destroy.
        if (_trenchActionButtons != null)
        {
            foreach (var item in _trenchActionButtons)
            {
                Destroy(item.Value.gameObject);
            }
        }
        _trenchActionButtons = new Dictionary<int, TrenchActionButtonCtrl>();
    }

    public void HideTrenchActionButton(int trenchIndex)
    {
        if (!_trenchActionButtons.ContainsKey(trenchIndex)) return;

        Destroy(_trenchActionButtons[trenchIndex].gameObject);
        _trenchActionButtons.Remove(trenchIndex);
    }

    /// <summary>
    /// The trench is opened before its button is removed. TrenchActionButtonCtrl blocks this call
    /// while its hold timer runs.
    /// </summary>
    public void OnClickTrenchActionButton(int trenchIndex)
    {
        SceneController.instance.OpenTrench(trenchIndex);
        HideTrenchActionButton(trenchIndex);
    }

    public void OnUnitKilled()
    {
    }

    /// <summary>
    /// Hides the unit bar while aiming and sizes the circle from the artillery's radius with factor 2
    /// rather than the drag factor 2.25. For example, targetWidth 20 and radius 3 give 12.
    /// </summary>
    public void OnArtilleryMode()
    {
        BottomContainer.gameObject.SetActive(false);

        RangeCircle.gameObject.SetActive(true);
        ResetArtilleryRangeCirclePosition();

        var itemData = Items.instance.GetSceneItemById((int)SceneItemIDs.USER_ARTILLERY);

        var scaleCamera = Camera.main.gameObject.GetComponent<ScaleWidthCamera>();

        float size = scaleCamera.targetWidth / 10 * itemData.radius * 2;
        RangeCircle.sizeDelta = new Vector2(size, size);
    }

    public void OnExitArtilleryMode()
    {
        BottomContainer.gameObject.SetActive(true);

        RangeCircle.gameObject.SetActive(false);

        // The target marker stays visible while _HideTargetItemCoroutine is set; _HideTargetItem
        // clears that field after its delay.
        if (_HideTargetItemCoroutine == null)
        {
            TargetItem.gameObject.SetActive(false);
        }
    }

    public void ResetArtilleryRangeCirclePosition()
    {
        // With no officer there is no anchor, so the circle keeps its last position.
        if(SceneController.instance.artilleryControllingOfficer == null)
        {
            return;
        }

        var pos = RectTransformUtility.WorldToScreenPoint(Camera.main, SceneController.instance.artilleryControllingOfficer.transform.position);
        Vector2 localPos;

        RectTransformUtility.ScreenPointToLocalPointInRectangle(MiddleContainer, pos, Camera.main, out localPos);

        RangeCircle.anchoredPosition = localPos;
    }

    public void OnAircraftMode()
    {
        BottomContainer.gameObject.SetActive(false);
    }

    public void OnExitAircraftMode()
    {
        BottomContainer.gameObject.SetActive(true);

        if (_HideTargetItemCoroutine == null)
        {
            TargetItem.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Artillery mode is checked first; if neither mode is on, the click does nothing.
    /// </summary>
    public void OnClickSpecialItemModeExitButton()
    {
        if (SceneController.instance.isOnArtilleryMode)
        {
            SceneController.instance.ExitArtillery();
        }
        else if (SceneController.instance.isOnAircraftMode)
        {
            SceneController.instance.ExitAircraft();
        }
    }

    public void ShowTargetItem(bool isTrue, Vector3 targetedPosition, bool allowedTargetItemPosition)
    {
        // Y is held within half a unit below ground level. With ground at y 1, a target at y 3
        // becomes 1 and one at y 0 becomes 0.5.
        targetedPosition.y = Mathf.Clamp(targetedPosition.y, SceneController.instance.stage.GroundLevel.position.y - 0.5f, SceneController.instance.stage.GroundLevel.position.y);

        _targetItemTargetedPosition = targetedPosition;
        TargetItem.gameObject.SetActive(isTrue);
        // Green marks an allowed target position, red a refused one.
        TargetItemImage.color = allowedTargetItemPosition ? Color.green : Color.red;

        ResetArtilleryTargetItemPosition();
    }

    public void ResetArtilleryTargetItemPosition()
    {
        // Skipped while the marker is hidden. ShowTargetItem activates the marker before calling
        // this, so a new target is placed at once.
        if (!TargetItem.gameObject.activeSelf) return;

        var pos = RectTransformUtility.WorldToScreenPoint(Camera.main, _targetItemTargetedPosition);
        Vector2 localPos;

        RectTransformUtility.ScreenPointToLocalPointInRectangle(MiddleContainer, pos, Camera.main, out localPos);

        TargetItem.anchoredPosition = localPos;
    }

    IEnumerator _HideTargetItem(float time)
    {
        yield return new WaitForSeconds(time);

        _HideTargetItemCoroutine = null;
    }

    public void OnClickPauseButton()
    {
        UIController.instance.ShowPauseWindow();
    }

    public void OnClickExitGameButton()
    {
        // On confirmation, the ad is shown, the main menu opened, the mission unloaded and the
        // quick game torn down, and then Close removes the pan subscription. Choosing No does
        // nothing.
        UIController.instance.ShowAlertWindow("Leave Game?", "Are you sure want to leave the game?", "Yes", "No", () =>
        {
            AdController.instance.ShowNonRewardAd();

            UIController.instance.ShowMainMenuWindow();

            SceneController.instance.UnloadMission();
            MultiplayerController.instance.DestroyQuickGame();

            Close();
        }, null, true);
    }

    public void LoadItemButtons()
    {
        // Clears earlier buttons so that reloading does not duplicate them.
        Utils.ClearAllChildren(BottomContainer.transform);

        _itemButtons = new List<ItemButtonCtrl>();

        var items = LocalStore.instance.GetDeck();
        // The mask is appended after the deck ids, and its button is kept as buttonMask.
        items.Add((int)SceneItemIDs.MASK);

        foreach (var id in items)
        {
            var button = Utils.CreateInstance(ItemButton, BottomContainer.gameObject, true).GetComponent<ItemButtonCtrl>();

            button.SetData(id);

            _itemButtons.Add(button);

            if (id == (int)SceneItemIDs.MASK)
            {
                buttonMask = button;
            }
        }
    }

    public void LoadBoosterPackButtons()
    {
        // Before the war starts nothing is rebuilt, so both panels keep their current children.
        if (!SceneController.instance.warStarted) return;

        Utils.ClearAllChildren(BoosterPacksPanel.transform);
        Utils.ClearAllChildren(ActivedBoosterPacksPanel.transform);

        var hasStoredPack = false;

        var isAnyActivePack = SceneController.instance.isAttack2XBoosterPackActive || SceneController.instance.isProduction2XBoosterPackActive || SceneController.instance.isShieldBoosterPackActive;

        // With no active pack, one entry is shown for each pack the player holds a nonzero count
        // of. The inventory panel is shown only if at least one entry was made.
        if (!isAnyActivePack)
        {
            var itemsList = Items.instance.GetAllBoosterPackItems();

            foreach (var item in itemsList)
            {
                var count = LocalStore.instance.GetBoosterGiftCount(item.itemId);

                if (count != 0)
                {
                    if (!hasStoredPack) hasStoredPack = true;

                    var boosterPackItem = Utils.CreateInstance(UIController.instance.BoosterPackItem.gameObject, BoosterPacksPanel, true).GetComponent<BoosterPackItemCtrl>();

                    boosterPackItem.SetData(new BoosterPackItemOptions()
                    {
                        itemId = item.itemId,
                        count = count
                    });
                }
            }
        }
        else
        {
            // Only one active pack is shown, chosen in flag order attack, production, shield. It
            // is scaled 1.5x and given the pack's duration, truncated to whole seconds, as its
            // timer.
            var activeBoosterPackItemId = -1;

            if (SceneController.instance.isAttack2XBoosterPackActive)
            {
                activeBoosterPackItemId = (int)BoosterPackItemIDs.ATTACK_2X;
            }
            else if (SceneController.instance.isProduction2XBoosterPackActive)
            {
                activeBoosterPackItemId = (int)BoosterPackItemIDs.PRODUCTION_2X;
            }
            else if (SceneController.instance.isShieldBoosterPackActive)
            {
                activeBoosterPackItemId = (int)BoosterPackItemIDs.SHIELD;
            }

            var item = Items.instance.GetBoosterPackItem(activeBoosterPackItemId);

            var boosterPackItem = Utils.CreateInstance(UIController.instance.BoosterPackItem.gameObject, ActivedBoosterPacksPanel, true).GetComponent<BoosterPackItemCtrl>();

            boosterPackItem.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);

            boosterPackItem.SetData(new BoosterPackItemOptions()
            {
                itemId = activeBoosterPackItemId,
                timer = (int)item.duration
            });


        }

        // ActivedBoosterPacksPanel is not toggled here; only the inventory panel is.
        BoosterPacksPanel.SetActive(hasStoredPack);
    }

    /// <summary>
    /// Besides the resource panels and pause button, this also hides the bottom bar. Booster
    /// panels, the tutorial scope and multiplayer widgets are left as they are.
    /// </summary>
    public void ShowAll(bool isTrue)
    {
        CourageResourcePanel.gameObject.SetActive(isTrue);
        RagePointsResourcePanel.gameObject.SetActive(isTrue);
        CoinResourcePanel.gameObject.SetActive(isTrue);

        PauseButton.SetActive(isTrue);

        BottomContainer.gameObject.SetActive(isTrue);
    }

    public void ShowBottomContainer(bool isTrue)
    {
        BottomContainer.gameObject.SetActive(isTrue);
    }

    public void ShowTutorialScope(bool isTrue)
    {
        TutorialScope.SetActive(isTrue);
    }

    /// <summary>
    /// Toggles the courage panel.
    /// </summary>
    public void ShowMoneyResourcePanel(bool isTrue)
    {
        CourageResourcePanel.gameObject.SetActive(isTrue);
    }

    public void ShowRagePointsResourcePanel(bool isTrue)
    {
        RagePointsResourcePanel.gameObject.SetActive(isTrue);
    }

    public void ShowCoinResourcePanel(bool isTrue)
    {
        CoinResourcePanel.gameObject.SetActive(isTrue);
    }

    /// <summary>
    /// Returns the first button with that id, or null if there is none.
    /// </summary>
    public ItemButtonCtrl GetItemButton(int id)
    {
        foreach (var itemButton in _itemButtons)
        {
            if (itemButton.itemId == id)
            {
                return itemButton;
            }
        }

        return null;
    }

    /// <summary>
    /// Leaves only the soldier's button visible; the others are hidden, not destroyed.
    /// </summary>
    public void LoadForTutorialSoldiersStep1()
    {
        foreach (var itemButton in _itemButtons)
        {
            itemButton.gameObject.SetActive(itemButton.itemId == (int)SceneItemIDs.SOLDIER);
        }
    }

    public override void Close()
    {
        CameraController.instance.OnUpdateScenePan -= OnUpdateScenePan;
        base.Close();
    }

    public void OnClickFinishButton()
    {
        SceneController.instance.Victory();
    }

    /// <summary>
    /// Each call adds a new dialogue under MiddleContainer; nothing here removes earlier ones.
    /// </summary>
    public void ShowDialogue(SceneItemBaseCtrl target)
    {
        Utils.CreateInstance(DialogueComponent, MiddleContainer.gameObject, true).GetComponent<DialogueComponentCtrl>().SetData(target);
    }

    #endregion
}
