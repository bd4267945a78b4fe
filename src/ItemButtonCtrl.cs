/*
 * Controls one unit button in the overlay's bottom bar. SetData loads its item, RefreshState
 * (called by the overlay) enables the button from cost, preparation and count limits, and clicks
 * are forwarded to the overlay. A preparation countdown started by StartProgressForPrepare blocks
 * clicks and drains ProgressFiller each frame until the item's prepare time passes. The enabled
 * look comes from the group alpha and the container's y offset, which PressForDragAndDrop also
 * uses to mark an armed drag-and-drop unit.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using static Data;

public class ItemButtonCtrl : MonoBehaviour
{
    #region PUBLIC_VARIABLES
    public Image Thumb;
    public TextMeshProUGUI PriceText;
    public TextMeshProUGUI CountText;
    public RectTransform Container;
    public CanvasGroup Group;
    public GameObject CountPanel;
    public GameObject PricePanel;
    public GameObject LockImage;

    public GameObject CountLimitPanel;
    public TextMeshProUGUI CountLimitPanelCountText;

    public GameObject MaxLabel;

    public Image ProgressFiller;
    public GameObject DragNDropPanel;

    public bool isSpecialItem;
    public int itemId;
    public bool isActive;

    public UnityEngine.Events.UnityEvent OnStartDrag;
    #endregion

    #region PRIVATE_VARIABLES
    /// <summary>
    /// Null if the id is unknown; Init then returns before touching the visuals.
    /// </summary>
    private SceneItemData _itemData;
    private int limitedItemCount;

    private bool _progressStarted;
	private float _progressStartTime;
    private float _progressDuration;
    #endregion

    #region UNITY_CALLBACKS
    void Update()
    {
        if (_progressStarted)
        {
            UpdateProgress();
        }
    }
    #endregion

    #region PUBLIC_METHODS

    public void SetData(int itemId)
    {
        this.itemId = itemId;

        Init();
    }

    public void Init()
    {
        _itemData = Items.instance.GetSceneItemById(itemId);

        if (_itemData == null) return;

        Thumb.sprite = UIController.instance.GetSpriteByName(_itemData.renderData.thumbName);
        if(PriceText != null)
            PriceText.text = _itemData.cost.cost.ToString();

        // A cost in courage or rage uses that resource's colour; any other type keeps the
        // existing colour.
        if (PriceText != null && _itemData.cost.costType == (int)ResourceItemIDs.COURAGE_POINTS)
        {
            PriceText.color = UIController.instance.couragePointsColor;
        }
        else if (PriceText != null && _itemData.cost.costType == (int)ResourceItemIDs.RAGE_POINTS)
        {
            PriceText.color = UIController.instance.ragePointsColor;
        }

        DragNDropPanel.SetActive(_itemData.dragAndDrop);

        // Init cancels any running preparation and leaves the button inactive until the next
        // refresh.
        StopProgressForPrepare();
        ChangeState(false);
    }

    public void OnClickThis()
    {
        // Clicks are ignored while the button is inactive or preparing.
        if (!isActive) return;

        if (_progressStarted) return;

        GetComponentInParent<GameOverlayWindowCtrl>().OnClickItemButton(this);

        if (_itemData.analyticsEventName != null)
        {
            AnalyticsController.instance.Track(_itemData.analyticsEventName);
        }
    }

	public void RefreshState()
	{
        var isAvailable = SceneController.instance.IsCostAvailable(_itemData.cost.costType, _itemData.cost.cost);

        // A button is available only if it is affordable, not preparing, and below its max count.
        isAvailable = isAvailable && !_progressStarted;

        var isMaxCountReached = SceneController.instance.IsMaxCountReached(itemId);

        isAvailable = isAvailable && !isMaxCountReached;

        // ChangeState runs only when availability flips. For an active drag-and-drop unit,
        // PressForDragAndDrop then sets the offset, pressed when it is the unit SceneController
        // has ready.
        if (isAvailable != this.isActive)
            ChangeState(isAvailable);

        if (_itemData.dragAndDrop && isActive)
        {
            PressForDragAndDrop(SceneController.instance.GetReadyDropUnit() == _itemData.itemId);
        }

        MaxLabel.SetActive(isMaxCountReached);
    }

    public void ChangeState(bool isActive)
    {
        this.isActive = isActive;

        // Inactive buttons fade to 30% and sit 8 units lower.
        Group.alpha = isActive ? 1 : 0.3f;

        Vector3 localPosition = Container.anchoredPosition;

        localPosition.y = isActive ? 0 : -8f;

        Container.anchoredPosition = localPosition;
    }

    public void PressForDragAndDrop(bool isTrue)
    {
        Vector3 localPosition = Container.anchoredPosition;

        // The pressed offset is the same -8 as the inactive one. OnStartDrag fires only when
        // pressing.
        localPosition.y = isTrue ? -8f : 0;

        Container.anchoredPosition = localPosition;

        if (isTrue && OnStartDrag != null)
        {
            OnStartDrag.Invoke();
        }
    }

    public void StartProgressForPrepare()
    {
        // Records the start time; Update then calls UpdateProgress each frame until the prepare
        // time elapses.
        _progressDuration = _itemData.prepareTime;
        _progressStartTime = Time.time;
        _progressStarted = true;

        if (ProgressFiller != null)
        {
            ProgressFiller.gameObject.SetActive(true);
        }
    }

    public void StopProgressForPrepare()
    {
        _progressStarted = false;


        if (ProgressFiller != null)
        {
            ProgressFiller.gameObject.SetActive(false);
        }
    }

    public void UpdateProgress()
    {
        // A zero or negative prepare time ends preparation at once and avoids dividing by it.
        if (_progressDuration <= 0)
        {
            StopProgressForPrepare();
            return;
        }

        var spent = Time.time - _progressStartTime;
        // For example, a 4 s prepare time after 1 s gives t = 0.25 and a fill of 0.75; once t
        // reaches 1, preparation stops.
        var t = spent / _progressDuration;
        if (ProgressFiller != null)
        {
            ProgressFiller.fillAmount = 1 - t;
        }

        if (t >= 1)
        {
            StopProgressForPrepare();
        }
    }
    #endregion
}
