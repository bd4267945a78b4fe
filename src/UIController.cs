/*
 * Opens the game's interface windows through WindowController.instance.ShowWindow, pairing a
 * window controller set in the inspector with a newly built options object whose flags (noQueue,
 * singleton key, title, showBG, back and home buttons, resource panels, isOverAnotherWindow) and
 * payload fields belong to that window. Beyond windows, it hides the menu background while a
 * mission's game overlay is up, keeps a message log of at most three entries, reuses a single
 * tutorial arrow, and shows popups behind a blocker. Awake publishes the static instance and sets
 * the startup visibility of the debug and status objects, so callers need this component to have
 * woken first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using static Data;

/// <summary>
/// Class for managing UI including Windows and components
/// </summary>
public class UIController : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake; if more than one UIController wakes, the last one is kept, and nothing
    /// resets it when the object is destroyed.
    /// </summary>
    public static UIController instance;

    //windows
    public CompanyLogoWindowCtrl CompanyLogoWindow;
    public GameOverlayWindowCtrl GameOverlayWindow;
    public ResultWindowCtrl ResultWindow;
    public ResultWindowMultiplayerCtrl ResultWindowMultiplayer;
    public MainMenuWindowCtrl MainMenuWindow;
    public MissionsWindowCtrl MissionsWindow;
    public PauseWindowCtrl PauseWindow;
    /// <summary>
    /// Prefab cloned into MessageLogContainer on each ShowMessageLog call; it must carry a
    /// MessageLogItemCtrl.
    /// </summary>
    public GameObject MessageLogItem;
    public BoosterPackPurchaseWindowCtrl BoosterPackPurchaseWindow;
    public TutorialWindowCtrl TutorialWindow;
    public TutorialMessageWindowCtrl TutorialMessageWindow;
    public LocalGameWindowCtrl LocalGameWindow;
    public MessageWindowCtrl MessageWindow;
    public AlertWindowCtrl AlertWindow;
    public SettingsWindowCtrl SettingsWindow;
    public MultiplayerWindowCtrl MultiplayerWindow;
    public FeedbackWindowCtrl FeedbackWindow;
    public ProfileWindowCtrl ProfileWindow;
    public TroopsWindowCtrl TroopsWindow;
    public TruckWindowCtrl TruckWindow;
    public DailyRewardsWindowCtrl DailyRewardsWindow;
    public MissionLoadingWindowCtrl MissionLoadingWindow;
    public CollectRewardsWindowCtrl CollectRewardsWindow;
    public NewRankWindowCtrl NewRankWindow;
    public RateAppWindowCtrl RateAppWindow;
    public ShareAppWindowCtrl ShareAppWindow;
    public AdWindowCtrl adWindow;
    public FuelRewardAdWindowCtrl FuelRewardAdWindow;
    public LoginWindowCtrl LoginWindow;
    public ShopWindowCtrl ShopWindow;
    public OverlayMessageWindowCtrl OverlayMessageWindow;
    public PurchaseItemWindowCtrl PurchaseItemWindow;
    public CrateOpenWindowCtrl CrateOpenWindow;

    /// <summary>
    /// Prefab only; the live arrow is created from it once and kept in _tutorialArrowInstance.
    /// </summary>
    public TutorialArrowCtrl TutorialArrow;

    //components
    public ResourceItemCtrl ResourceItem;
    public GiftItemCtrl GiftItem;
    public BoosterPackItemCtrl BoosterPackItem;
    public RewardItemCtrl RewardItem;
    public ToolTipComponentCtrl ToolTipComponent;
    public PopupComponentCtrl PopupComponent;

    /// <summary>
    /// Searched by exact name in GetSpriteByName; with duplicate names the earliest entry in the
    /// array wins.
    /// </summary>
    public Sprite[] sprites;
    /// <summary>
    /// Searched by itemId in GetArmatureUIPrefabById; the first match wins.
    /// </summary>
    public ArmatureUIPrefabCtrl[] ArmatureUIPrefabs;

    [Header ("Components")]
    public GameObject BG;// BG
    public GameObject Design;
    public GameObject MessageLogContainer;
    public GameObject FPSCounter;
    public GameObject SocketConnectionIndicator;
    /// <summary>
    /// Parent for the popup clones created by ShowPopup.
    /// </summary>
    public GameObject PopupOverlay;
    /// <summary>
    /// Active from ShowPopup until the next HidePopup, however many popups were shown in between.
    /// </summary>
    public GameObject PopupBlocker;
    public GameObject ConnectionLostComponent;// Connection lost component

    public Color couragePointsColor = Color.white;
    public Color ragePointsColor = Color.white;
    public Color coinColor = Color.white;
    public Color fuelColor = Color.white;
    public Color xpColor = Color.white;
    
    /// <summary>
    /// Null until the first ShowTutorialArrow; after that the arrow is hidden and reshown rather
    /// than recreated.
    /// </summary>
    TutorialArrowCtrl _tutorialArrowInstance;

    void Awake()
    {
        instance = this;

        // Design starts hidden on every launch, whatever its state in the scene.
        Design.SetActive(false);

        // The FPS counter is active only when __Config.env is DEVELOPMENT; any other environment
        // hides it.
        FPSCounter.SetActive(__Config.env == ENVIRONMENT.DEVELOPMENT);

        // Every object used in Awake must be assigned in the inspector, or Awake throws before the
        // remaining steps run.
        ConnectionLostComponent.SetActive (false);
    }

    public void ShowGameOverlayWindow()
    {
        // Each Show method builds a new options object per call; any field it does not set keeps
        // the default of that options class.
        WindowController.instance.ShowWindow(GameOverlayWindow, new ClosableWindowOptions() { noQueue = true, singleton = "game_overlay_window" });
    }

    public void ShowResultWindow(bool victory)
    {
        WindowController.instance.ShowWindow(ResultWindow, new ResultWindowOptions() { noQueue = true, victory = victory });
    }

    public void ShowMultiplayerResultWindow(bool victory)
    {
        WindowController.instance.ShowWindow(ResultWindowMultiplayer, new ResultWindowMultiplayerOptions() { noQueue = true, victory = victory });
    }

    public void ShowCompanyLogoWindow()
    {
        WindowController.instance.ShowWindow(CompanyLogoWindow, new ClosableWindowOptions() { noQueue = true, singleton = "company_logo_window" });
    }

    public void ShowSplashScreenWindow()
    {

    }

    /// <summary>
    /// Main Menu
    /// </summary>
    public void ShowMainMenuWindow()
    {
        // Sets BG, all three resource panels and the truck container, but leaves the back and home
        // flags unset, unlike the sub-windows below, which set both.
        WindowController.instance.ShowWindow(MainMenuWindow, new ClosableWindowOptions() { noQueue = true, singleton = "main_menu_window", showBG = true, showCashResourcePanel = true,showCoinResourcePanel = true,showFuelResourcePanel = true, showTruckContainer = true });
    }

    public void ShowBoosterPackPurchaseWindow(int itemId, System.Action OnSuccess)
    {
        // OnSuccess is handed to the window inside the options; this class never invokes it.
        WindowController.instance.ShowWindow(BoosterPackPurchaseWindow, new BoosterPackPurchaseWindowOptions() { noQueue = true, singleton = "boster_pack_purchase_window", itemId = itemId, OnSuccess = OnSuccess });
    }

    public void ShowMissionsWindow()
    {
        // Only the fuel panel is requested here; the troops window below requests only coin, and
        // the shop requests all three.
        WindowController.instance.ShowWindow(MissionsWindow, new ClosableWindowOptions() { noQueue = true, singleton = "missions_window", showBG = true, showBackButton = true, showHomeButton = true, showFuelResourcePanel = true });
    }

    public void ShowTroopsWindow()
    {
        WindowController.instance.ShowWindow(TroopsWindow, new ClosableWindowOptions() { noQueue = true, singleton = "units_window", showBG = true, showBackButton = true, showHomeButton = true, showCoinResourcePanel = true });
    }

    public void ShowTruckWindow()
    {
        // Unlike the other windows that request back and home buttons, this one sets showBG to
        // false while still requesting all panels and the truck container.
        WindowController.instance.ShowWindow(TruckWindow, new ClosableWindowOptions() { noQueue = true, singleton = "truck_window", showBG = false, showBackButton = true, showHomeButton = true, showCashResourcePanel = true,showCoinResourcePanel = true,showFuelResourcePanel = true, showTruckContainer = true });
    }

    public void ShowDailyRewardsWindow()
    {
        WindowController.instance.ShowWindow(DailyRewardsWindow, new DailyRewardsWindowOptions() { noQueue = true, title = "DAILY REWARDS", singleton = "daily_rewards", showBG = true, showBackButton = true, showHomeButton = true });
    }

    public void ShowShopWindow()
    {
        WindowController.instance.ShowWindow(ShopWindow, new ClosableWindowOptions() { noQueue = true, singleton = "shop_window",  showBG = true, showBackButton = true, showHomeButton = true, showCashResourcePanel = true, showCoinResourcePanel = true, showFuelResourcePanel = true });
    }


    /// <summary>
    /// Shows the game overlay before calling OnMissionLoaded on GameOverlayWindowCtrl.instance, so
    /// that static reference must be set by then; the menu background is hidden for play.
    /// </summary>
    public void OnMissionLoaded()
    {
        ShowGameOverlayWindow();
        GameOverlayWindowCtrl.instance.OnMissionLoaded();
        BG.SetActive(false);
    }

    public void OnMissionUnloaded()
    {
        // Needs GameOverlayWindowCtrl.instance to be set; BG is turned back on for the menus.
        GameOverlayWindowCtrl.instance.Close();
        BG.SetActive(true);
    }
    /// <summary>
    /// Event when unit's move cycle has reached.
    /// If unit runs for hit, show corresponding trench's Battle Action Button
    /// </summary>
    public void OnUnitReachedTrench(SceneItemBaseCtrl unit)
    {
        // Units without itemData.runAndHit produce no button; for the rest, the button is chosen
        // by the unit's currentTrenchIndex.
        if (!unit.itemData.runAndHit) { return; }

        GameOverlayWindowCtrl.instance.ShowTrenchActionButton(unit.currentTrenchIndex);
    }

    public void ShowPauseWindow()
    {
        // While a tutorial plays, pause requests are dropped rather than queued.
        if (TutorialController.instance.isTutorialPlaying) { return; }

        WindowController.instance.ShowWindow(PauseWindow, new ClosableWindowOptions() { noQueue = true, singleton = "pause_window" });
    }

    public void ShowMessageLog(string message, Color color, bool topPriority)
    {
        // Log messages are also discarded during the tutorial, not stored for later.
        if (TutorialController.instance.isTutorialPlaying) { return; }

        // Caps the log at three entries: every child from index 2 on is
        // destroyed before the new one is added. Example: with A, B, C shown, a priority message D
        // removes C and ends up as D, A, B.
        for (int i = 2; i < MessageLogContainer.transform.childCount; i++)
        {
            Destroy(MessageLogContainer.transform.GetChild(i).gameObject);
        }

        // This local named instance hides the static field of the same name inside this method.
        var instance = Utils.CreateInstance(MessageLogItem, MessageLogContainer).GetComponent<MessageLogItemCtrl>();
        if (topPriority)
        {
            // Priority messages move to the top; others keep the position CreateInstance gives
            // them.
            instance.transform.SetAsFirstSibling();
        }
        instance.SetMessage(message, color);
    }

    public void ShowTutorialWindow(string caption, string description, string imageName)
    {
        WindowController.instance.ShowWindow(TutorialWindow, new TutorialWindowOptions() { noQueue = true, singleton = "tutorial_window", caption = caption, description = description, imageName = imageName });
    }

    public void ShowTutorialMessageWindow(string message, float delay)
    {
        // The coroutine runs on this component, so disabling or destroying its GameObject before
        // the delay ends stops it, and the window never opens.
        StartCoroutine(_ShowTutorialMessageWindow(message, delay));
    }

    IEnumerator _ShowTutorialMessageWindow(string message, float delay)
    {
        // WaitForSeconds counts scaled time, so with Time.timeScale at 0 the message waits until
        // time resumes.
        yield return new WaitForSeconds(delay);
        WindowController.instance.ShowWindow(TutorialMessageWindow, new TutorialMessageWindowOptions() { noQueue = true, singleton = "tutorial_message_window", message = message, isOverAnotherWindow = true });
    }

    public void ShowTutorialArrow(GameObject target, float angle)
    {
        // Unity's null check is also true for a destroyed arrow, so a destroyed instance is
        // recreated under WindowController.instance.Overlay.
        if(_tutorialArrowInstance == null)
        {
            _tutorialArrowInstance = Utils.CreateInstance(TutorialArrow.gameObject, WindowController.instance.Overlay).GetComponent<TutorialArrowCtrl>();
        }
        else
        {
            _tutorialArrowInstance.gameObject.SetActive(true);
        }
        // Target and angle are reapplied on every call, so a reused arrow never keeps its old
        // target.
        _tutorialArrowInstance.SetTarget(target);
        _tutorialArrowInstance.SetAngle(angle);
    }

    public void HideTutorialArrow()
    {
        if (_tutorialArrowInstance != null)
        {
            // Only deactivates the arrow so the next ShowTutorialArrow can reuse it; if no arrow
            // has been created yet, it does nothing.
            _tutorialArrowInstance.gameObject.SetActive(false);
        }
    }

    public void ShowMultiplayerWindow()
    {
        WindowController.instance.ShowWindow(MultiplayerWindow, new ClosableWindowOptions() { noQueue = true, title = "MULTIPLAYER", showBG = true, showBackButton = true, showHomeButton = true });
    }

    public void ShowLocalGameWindow()
    {
        WindowController.instance.ShowWindow(LocalGameWindow, new ClosableWindowOptions() { noQueue = true, title = "LOCAL MULTIPLAYER", showBG = true, showBackButton = true, showHomeButton = true });
    }

    public void ShowOnlineGameWindow()
    {
    }

    public void ShowMessageWindow(string message,float time)
    {
        WindowController.instance.ShowWindow(MessageWindow, new MessageWindowOptions() { noQueue = true, message = message, time = time, isOverAnotherWindow = true });
    }

    public void ShowAlertWindow(string title, string message, string button1String, string button2String, System.Action button1Callback, System.Action button2Callback, bool enableCloseButton)
    {
        // Both button labels and both callbacks go to the window unchanged; this method runs
        // neither callback, and the title travels in the alertTitle field.
        WindowController.instance.ShowWindow(AlertWindow, new AlertWindowOptions() { noQueue = true, alertTitle = title, message = message, button1String = button1String, button2String = button2String, button1Callback = button1Callback, button2Callback = button2Callback, enableCloseButton = enableCloseButton, isOverAnotherWindow = true});
    }

    public void ShowSettingsWindow()
    {
        WindowController.instance.ShowWindow(SettingsWindow, new SettingsWindowOptions() { noQueue = true, title = "SETTINGS", showBG = true, showBackButton = true, showHomeButton = true });
    }

    public void ShowFeedbackWindow()
    {
        WindowController.instance.ShowWindow(FeedbackWindow, new FeedbackWindowOptions() { noQueue = true, singleton = "feedback_window", title = "FEEDBACK", showBG = true, showBackButton = true, showHomeButton = true });
    }
    public void ShowProfileWindow()
    {
        WindowController.instance.ShowWindow(ProfileWindow, new ClosableWindowOptions() { noQueue = true, singleton = "profile_window", title = "PROFILE", showBG = true, showBackButton = true, showHomeButton = true });
    }

    public void ShowMissionLoadingWindow(int mission)
    {
        // Back and home are set to false explicitly, and the mission number is passed to the
        // loading window.
        WindowController.instance.ShowWindow(MissionLoadingWindow, new MissionLoadingWindowOptions() { noQueue = true, singleton = "mission_loading_window", showBG = true, showBackButton = false, showHomeButton = false, mission = mission });
    }

    public Sprite GetSpriteByName(string name)
    {
        // Linear scan of the inspector array; a name with no match returns null, so callers must
        // check the result.
        foreach (var sprite in sprites)
        {
            if (sprite.name == name)
            {
                return sprite;
            }
            
        }
        return null;
    }

    public ArmatureUIPrefabCtrl GetArmatureUIPrefabById(int id)
    {
        foreach (var prefab in ArmatureUIPrefabs)
        {
            // Returns the first prefab whose itemId equals id, or null when none does; for
            // example, two prefabs with itemId 3 yield the one earlier in the array.
            if (prefab.itemId == id) { return prefab; }
        }
        return null;
    }

    public void ShowCollectRewardsWindow()
    {
        WindowController.instance.ShowWindow(CollectRewardsWindow, new CollectRewardsWindowOptions() { noQueue = true, showBG = false, isOverAnotherWindow = true });
    }

    public void ShowNewRankWindow(int level)
    {
        // The new level is forwarded in NewLevelWindowOptions; no background or navigation buttons
        // are requested.
        WindowController.instance.ShowWindow(NewRankWindow, new NewLevelWindowOptions() { level = level, noQueue = true, showBG = false, showBackButton = false, showHomeButton = false, isOverAnotherWindow = true });
    }
    public void ShowRateAppWindow()
    {
        WindowController.instance.ShowWindow(RateAppWindow, new RateAppWindowOptions() { noQueue = true, showBG = false, showBackButton = false, showHomeButton = false, showCashResourcePanel = true, showCoinResourcePanel = true, showFuelResourcePanel = true, isOverAnotherWindow = true });
    }
    public void ShowShareAppWindow()
    {
        WindowController.instance.ShowWindow(ShareAppWindow, new ShareAppWindowOptions() { noQueue = true, showBG = false, showBackButton = false, showHomeButton = false, showCashResourcePanel = true, showCoinResourcePanel = true, showFuelResourcePanel = true, isOverAnotherWindow = true });
    }
    public void ShowFuelRewardAdWindow()
    {
        WindowController.instance.ShowWindow(FuelRewardAdWindow, new FuelRewardAdWindowOptions() { noQueue = true, showBG = false, showBackButton = false, showHomeButton = false, showCashResourcePanel = true, showCoinResourcePanel = true, showFuelResourcePanel = true, isOverAnotherWindow = true });
    }
    public void ShowAdWindow(System.Action callback)
    {
        // The callback travels in AdWindowOptions; this class does not call it.
        WindowController.instance.ShowWindow(adWindow, new AdWindowOptions() { noQueue = true, showBG = false, showBackButton = false, showHomeButton = false, isOverAnotherWindow = true , callback = callback});
    }
    public void ShowLeaderboardWindow()
    {

    }
    public void ShowLoginWindow()
    {
        // The login window shows BG but explicitly no back or home button.
        WindowController.instance.ShowWindow(LoginWindow, new ClosableWindowOptions() { noQueue = true, showBG = true, showBackButton = false, showHomeButton = false});
    }

    public void ShowOverlayMessageWindow(string message)
    {
        WindowController.instance.ShowWindow(OverlayMessageWindow, new OverlayMessageWindowOptions() { noQueue = true, showBG = false, showBackButton = false, showHomeButton = false, isOverAnotherWindow = true,message  = message});
    }

    public void ShowPopup(PopupComponentOptions data)
    {
        // The blocker goes up before the popup is created; each call clones a new popup under
        // PopupOverlay and passes data to its SetData.
        PopupBlocker.SetActive(true);
        GameObject instance = Utils.CreateInstance(PopupComponent.gameObject, PopupOverlay);
        instance.GetComponent<PopupComponentCtrl>().SetData(data);
    }

    public void HidePopup()
    {
        // Destroys only the popup referenced by PopupComponentCtrl.instance; with none, it just
        // hides the blocker, which is turned off even if other popup clones remain.
        if (PopupComponentCtrl.instance != null) { 
            Destroy(PopupComponentCtrl.instance.gameObject);
        }
        PopupBlocker.SetActive(false);
    }

    public Color GetSkinColor(SkinColor skin)
    {
        // Only BLUE, RED and YELLOW get their matching Unity colour; every other SkinColor value
        // yields white.
        switch (skin)
        {
            case SkinColor.BLUE:
                return Color.blue;
            case SkinColor.RED:
                return Color.red;
            case SkinColor.YELLOW:
                return Color.yellow;
            default:
                return Color.white;
        }
    }

    public void ShowPurchaseItemWindow(int shopItemId)
    {
        // The shop item id is forwarded, and all three resource panels are requested.
        WindowController.instance.ShowWindow(PurchaseItemWindow, new PurchaseItemWindowOptions() { noQueue = true, shopItemId = shopItemId, showCashResourcePanel = true, showCoinResourcePanel = true, showFuelResourcePanel = true, isOverAnotherWindow = true});
    }

    public void ShowCrateOpenWindow(int crateId)
    {
        // The crate window turns off every resource panel and both buttons explicitly, and sets
        // popupOverlay.
        WindowController.instance.ShowWindow(CrateOpenWindow, new CrateOpenWindowOptions() { noQueue = true, crateId = crateId , showBackButton = false, showHomeButton = false, showCashResourcePanel = false, showCoinResourcePanel = false, showFuelResourcePanel = false, isOverAnotherWindow = true, popupOverlay = true});
    }
}
