/*
 * Creates and tracks menu windows and switches the shared background, back and home buttons,
 * resource panels, title and truck preview that each window asks for. ShowWindow queues windows
 * unless they opt out. Singleton windows are cached by key and hidden on close, while others are
 * destroyed. Windows that show a back or home button are pushed onto a stack. The top window of
 * that stack receives back and home clicks. CloseWindowActions turns off only the shared elements
 * the closing window had turned on.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class WindowController : MonoBehaviour
{
    public static WindowController instance;

    public GameObject Overlay;
    public GameObject BG;
    public GameObject PopupOverlay;
    public GameObject TruckContainer;
    public GameObject ArmatureUIPrefabPlaceHolder;

    public GameObject BackButton;
    public GameObject HomeButton;

    public GameObject CashResourcePanel;
    public GameObject CoinResourcePanel;
    public GameObject FuelResourcePanel;

    public TextMeshProUGUI TitleText;

    /// <summary>
    /// The stack of windows that show a back or home button. The last entry is the one the back and
    /// home buttons act on.
    /// </summary>
    List<ClosableWindowCtrl> _activedWindows;

    Dictionary<int, ArmatureUIPrefabCtrl> _armatureUIPrefabMap;
    ArmatureUIPrefabCtrl _activedArmatureUIPrefab = null;

    /// <summary>
    /// Singleton windows by key, reused on later shows.
    /// </summary>
    protected Dictionary<string, GameObject> _singletons = new Dictionary<string, GameObject>();
    /// <summary>
    /// The window queue. A queued window is shown at once only when it is the only entry.
    /// </summary>
    protected List<WindowControllerCacheItem> _windows = new List<WindowControllerCacheItem>();
    public class WindowControllerCacheItem
    {
        public ClosableWindowCtrl windowPrefab;
        public ClosableWindowOptions options;
    }

    /// <summary>
    /// Registers the static instance and starts with the overlay on and all shared elements off,
    /// until a window asks for them.
    /// </summary>
    void Awake()
    {
        instance = this;

        _activedWindows = new List<ClosableWindowCtrl>();

        Overlay.SetActive(true);
        BG.SetActive(false);
        BackButton.SetActive(false);
        HomeButton.SetActive(false);
        CashResourcePanel.SetActive(false);
        CoinResourcePanel.SetActive(false);
        FuelResourcePanel.SetActive(false);
        TitleText.gameObject.SetActive(false);

        _armatureUIPrefabMap = new Dictionary<int, ArmatureUIPrefabCtrl>();
    }

    /// <summary>
    /// A window with noQueue is shown immediately. Any other window is added to _windows and shown
    /// only if the queue was empty before, so one added behind another is not shown here.
    /// </summary>
    public void ShowWindow(ClosableWindowCtrl windowPrefab, ClosableWindowOptions options)
    {
        if(options != null && options.noQueue)
        {
            _ShowWindow(windowPrefab, options);
            return;
        }
        _windows.Add(new WindowControllerCacheItem { windowPrefab = windowPrefab, options = options});
        if(_windows.Count == 1)
        {
            _ShowWindow(windowPrefab, options);
        }
    }

    void _ShowWindow(ClosableWindowCtrl windowPrefab, ClosableWindowOptions options)
    {
        // A window over another window keeps the shared elements exactly as they are. The truck
        // preview is refreshed with -1, meaning the saved truck.
        if(options.isOverAnotherWindow)
        {
            BG.SetActive(BG.activeSelf);
            BackButton.SetActive(BackButton.activeSelf);
            HomeButton.SetActive(HomeButton.activeSelf);
            CashResourcePanel.SetActive(CashResourcePanel.activeSelf);
            CoinResourcePanel.SetActive(CoinResourcePanel.activeSelf);
            FuelResourcePanel.SetActive(FuelResourcePanel.activeSelf);

            ShowTruckContainer(TruckContainer.activeSelf, -1);
        }
        else
        {
            BG.SetActive(options.showBG);
            BackButton.SetActive(options.showBackButton);
            HomeButton.SetActive(options.showHomeButton);
            CashResourcePanel.SetActive(options.showCashResourcePanel);
            CoinResourcePanel.SetActive(options.showCoinResourcePanel);
            FuelResourcePanel.SetActive(options.showFuelResourcePanel);

            ShowTruckContainer(options.showTruckContainer, -1);
        }
    
        // The title is only turned on here. An empty title leaves the earlier title text and
        // visibility as they were.
        if(!string.IsNullOrEmpty(options.title))
        {
            TitleText.gameObject.SetActive(true);
            TitleText.text = options.title;
        }
        
        ClosableWindowCtrl window = _GetWindowInstance(windowPrefab, options).GetComponent<ClosableWindowCtrl>();
        window.SetOptions(options);

        // Only windows with a back or home button go on the stack that those buttons use.
        if(options.showBackButton || options.showHomeButton)
        {
            _activedWindows.Add(window);
        }
    }

    /// <summary>
    /// Undoes what the window's options turned on. A window shown over another window leaves the
    /// background, buttons and truck preview alone. Passing the jeep does not matter here, because
    /// ShowTruckContainer ignores the id when hiding.
    /// </summary>
    public void CloseWindowActions(ClosableWindowCtrl window)
    {
        if(!window.options.isOverAnotherWindow)
        {
            if(window.options.showBG)
            {
                BG.SetActive(false);
            }

            if(window.options.showBackButton)
            {
                BackButton.SetActive(false);
            }

            if(window.options.showHomeButton)
            {
                HomeButton.SetActive(false);
            }

            if(window.options.showTruckContainer)
            {
                ShowTruckContainer(false, (int)Data.SceneItemIDs.JEEP);
            }
        }
    
        if(!string.IsNullOrEmpty(window.options.title))
        {
            TitleText.gameObject.SetActive(false);
        }

        if(window.options.showBackButton || window.options.showHomeButton)
        {
            _activedWindows.Remove(window);
        }
    }
    
    /// <summary>
    /// Singleton windows are deactivated so that _GetWindowInstance can reuse them. Others are
    /// destroyed. The shared elements are then reverted.
    /// </summary>
    public void CloseWindow(ClosableWindowCtrl window)
    {
        if(string.IsNullOrEmpty(window.options.singleton))
        {
            Destroy(window.gameObject);
        }
        else
        {
            window.gameObject.SetActive(false);
        }

        CloseWindowActions(window);
    }

    /// <summary>
    /// Removes or hides the window like CloseWindow but leaves the shared elements and the window
    /// stack untouched.
    /// </summary>
    public void CloseWindowEvent(ClosableWindowCtrl window)
    {
        if(string.IsNullOrEmpty(window.options.singleton))
        {
            Destroy(window.gameObject);
        }
        else
        {
            window.gameObject.SetActive(false);
        }
    }
    
    /// <summary>
    /// With a singleton key, it reactivates the cached instance or creates it and stores it under
    /// that key. Otherwise it creates a new instance each time. New windows go under PopupOverlay
    /// when popupOverlay is set, else under Overlay.
    /// </summary>
    GameObject _GetWindowInstance(ClosableWindowCtrl windowPrefab, ClosableWindowOptions options)
    {
        GameObject clonedWindow;
        if(options != null && !string.IsNullOrEmpty(options.singleton))
        {
            if(_singletons.TryGetValue(options.singleton, out clonedWindow) == true)
            {
                clonedWindow.SetActive(true);
            }
            else
            {
                clonedWindow = Utils.CreateInstance(windowPrefab.gameObject, options.popupOverlay ? PopupOverlay : Overlay, true);
                _singletons[options.singleton] = clonedWindow;
            }
        }
        else
        {
            clonedWindow = Utils.CreateInstance(windowPrefab.gameObject, options.popupOverlay ? PopupOverlay : Overlay, true);
        }

        return clonedWindow;
    }

    /// <summary>
    /// Acts on the top window only, and only if it set a back action and its options show the back
    /// button.
    /// </summary>
    public void OnClickBackButton()
    {
        if(_activedWindows.Count == 0)
        {
            return;
        }

        if(_activedWindows[_activedWindows.Count - 1].backButtonAction != null && _activedWindows[_activedWindows.Count - 1].options.showBackButton)
        {
            _activedWindows[_activedWindows.Count - 1].backButtonAction();
        }
    }

    /// <summary>
    /// Same rule as the back button, using the home action and the showHomeButton flag.
    /// </summary>
    public void OnClickHomeButton()
    {
        if(_activedWindows.Count == 0)
        {
            return;
        }

        if(_activedWindows[_activedWindows.Count - 1].homeButtonAction != null && _activedWindows[_activedWindows.Count - 1].options.showHomeButton)
        {
            _activedWindows[_activedWindows.Count - 1].homeButtonAction();
        }
    }

    /// <summary>
    /// The same cached-preview logic as in the units stats screen, but under this controller's own
    /// placeholder. An id of -1 is ignored, and the current preview then stays shown.
    /// </summary>
    public void ShowArmatureUIPrefab(int itemId)
    {
        if(itemId == -1)
        {
            return;
        }

        if(_activedArmatureUIPrefab != null)
        {
            _activedArmatureUIPrefab.gameObject.SetActive(false);
        }
        
        ArmatureUIPrefabCtrl prefab = null;
        if(_armatureUIPrefabMap.ContainsKey(itemId))
        {
            prefab = _armatureUIPrefabMap[itemId];
        }

        if(prefab == null)
        {
            ArmatureUIPrefabCtrl uiPrefab = UIController.instance.GetArmatureUIPrefabById(itemId);
            if(uiPrefab == null)
            {
                return;
            }

            GameObject instance = Utils.CreateInstance(uiPrefab.gameObject, ArmatureUIPrefabPlaceHolder, true);
            prefab = instance.GetComponent<ArmatureUIPrefabCtrl>();
            prefab.transform.localPosition = Vector3.zero;
            _armatureUIPrefabMap.Add(itemId, prefab);
        }

        prefab.gameObject.SetActive(true);

        _activedArmatureUIPrefab = prefab;
    }

    /// <summary>
    /// An id of -1 resolves to LocalStore's saved truck. If that is also -1, the jeep is used. The id is
    /// looked up only when the container is being shown.
    /// </summary>
    public void ShowTruckContainer(bool isTrue, int itemId)
    {
        TruckContainer.SetActive(isTrue);
        if(isTrue)
        {
            if(itemId == -1)
            {
                itemId = LocalStore.instance.GetSelectedTruck();
            }
            if(itemId == -1)
            {
                itemId = (int)Data.SceneItemIDs.JEEP;
            }
            ShowArmatureUIPrefab(itemId);
        }
    }

    public void CloseAllWindows()
    {
        // The loop runs over a copy, so that removals from _activedWindows during a Close cannot
        // break it. The list is then reset, emptying the stack even for windows whose Close is
        // deferred.
        List<ClosableWindowCtrl> windows = new List<ClosableWindowCtrl>();
        foreach(ClosableWindowCtrl window in _activedWindows)
        {
            windows.Add(window);
        }

        foreach(ClosableWindowCtrl window in windows)
        {
            window.Close();
        }

        _activedWindows = new List<ClosableWindowCtrl>();
    }
}
