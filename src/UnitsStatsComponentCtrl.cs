/*
 * Shows the unit or truck list and the stats, cost and action panel of the chosen item, and lets
 * the player hire or upgrade it. Init must run first: it sets the mode, creates the preview cache
 * and fills DataList with one button per market entry. A selection goes through SelectItem into
 * Refresh, which redraws every button and rebuilds the panel from Items and LocalStore. After a
 * selection, troops show a cached 3D preview here, while trucks are passed to the parent
 * TruckWindowCtrl. OnClickActionButton calls SceneController to hire or upgrade, then refreshes
 * again only if that call reports success.
 */
using System.Collections.Generic;
using static Data;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UnitsStatsComponentCtrl : MonoBehaviour
{
    public UnitItemButtonCtrl UnitItemButton;
    public Color CoinTextColorYellow;
    public Color CoinTextColorRed;

    public Color ActionButtonColorNormal;
    public Color ActionButtonColorHire;

    public GameObject Ray;
    public TextMeshProUGUI UnitNameText;
    public TextMeshProUGUI DescriptionText;

    public GameObject ActionPanel;
    public TextMeshProUGUI ActionLabel;
    public Button ActionButton;
    public Image ActionButtonBG;
    public TextMeshProUGUI CostText;

    public GameObject UnlockedInfoPanel;
    public TextMeshProUGUI UnlockedInfoText;

    public GameObject NeedPlayerRankPanel;
    public TextMeshProUGUI NeedPlayerRankInfoText;

    public ConfigurationItemComponentCtrl DamageItem;
    public ConfigurationItemComponentCtrl RangeItem;
    public ConfigurationItemComponentCtrl HealthItem;
    public ConfigurationItemComponentCtrl SpeedItem;

    public GameObject ArmatureUI;
    public GameObject ArmatureUIPrefabPlaceHolder;

    public GameObject ItemButtonsContainer;

    public ResourceItemCtrl CostItem;

    public DataListComponentCtrl DataList;

    bool itemButtonsLoaded = false;
    Dictionary<int, UnitItemButtonCtrl> _itemButtons = null;
    UnitItemButtonCtrl _selectedItem = null;

    /// <summary>
    /// One preview instance per item id, created on first view and then reused. It is created in
    /// Init, so a troop Refresh before Init has nothing to look previews up in.
    /// </summary>
    Dictionary<int, ArmatureUIPrefabCtrl> _armatureUIPrefabMap;
    /// <summary>
    /// The preview now on screen, hidden before another one is shown.
    /// </summary>
    ArmatureUIPrefabCtrl _activedArmatureUIPrefab = null;

    public enum Type
    {
        TROOP,
        TRUCK
    }

    /// <summary>
    /// Set by Init. It chooses the market list, the preview path and the unlock wording.
    /// </summary>
    Type type = Type.TROOP;

    /// <summary>
    /// Starts with the description, unlock panel and troop-only visuals hidden until Init and a
    /// selection fill them.
    /// </summary>
    void Awake()
    {
        UnlockedInfoPanel.SetActive(false);
        DescriptionText.text = null;
        Ray.SetActive(false);
        ArmatureUI.SetActive(false);
    }

    public void Init(Type type)
    {
        this.type = type;

        _armatureUIPrefabMap = new Dictionary<int, ArmatureUIPrefabCtrl>();

        LoadItemButtons();

        // The ray and the armature preview exist only in troop mode. Trucks are previewed through
        // WindowController instead.
        Ray.SetActive(type == Type.TROOP);
        ArmatureUI.SetActive(type == Type.TROOP);
    }

    public void OnClickUnitItemButton(UnitItemButtonCtrl button)
    {
        SelectItem(button);
    }

    /// <summary>
    /// Does nothing while no SceneController exists. Choosing the button that is already selected
    /// also does nothing, so Refresh is not rerun.
    /// </summary>
    public void SelectItem(UnitItemButtonCtrl button)
    {
        if(SceneController.instance == null)
        {
            return;
        }

        if(button == _selectedItem)
            return;

        if(_selectedItem != null)
        {
            _selectedItem.SetSelected(false);
        }
        _selectedItem = button;
        _selectedItem.SetSelected(true);

        Refresh();
    }

    public void Refresh()
    {
        // No selection means nothing to render.
        if(_selectedItem == null)
            return;

        // refresh
        UnitItemButtonCtrl[] buttons = DataList.GetComponentsInChildren<UnitItemButtonCtrl>();
        foreach (UnitItemButtonCtrl button in buttons)
        {
            button.Refresh();
        }

        // render
        int id = _selectedItem.itemId;
        SceneItemData item = Items.instance.GetSceneItemById(id);
        if(item == null)
            return;

        int level = LocalStore.instance.GetItemLevel(id);
        UnitNameText.text = item.name + "<color=yellow><size=20> (Level " + level + ")</size ></color>";
        DescriptionText.text = item.description;

        // actions
        int maxLevel = Items.instance.GetUnitLevels().Count;
        bool isTroopHired = LocalStore.instance.IsTroopHired(id);

        NeedPlayerRankPanel.SetActive(false);
        ActionPanel.SetActive(true);
        ActionButton.gameObject.SetActive(true);
        if (level < maxLevel)
        {
            ActionLabel.text = isTroopHired ? "UPGRADE" : "HIRE";
            // A troop not yet hired gets the hire label and colour and pays item.hireCost. A hired
            // one pays the next level's cost.
            ActionButtonBG.color = isTroopHired ? ActionButtonColorNormal : ActionButtonColorHire;

            UnitLevelItemData unitLevelItem = Items.instance.GetUnitLevelItem(LocalStore.instance.GetItemLevel(id) + 1);
            CostData cost = isTroopHired ? unitLevelItem.cost : item.hireCost;
            CostText.text = cost.cost.ToString();
            // The cost turns red when SceneController reports that the player cannot pay it in
            // that cost type.
            CostText.color = SceneController.instance.IsCostAvailable(cost.costType, cost.cost) ? CoinTextColorYellow : CoinTextColorRed;

            // The rank gate applies only to upgrades. Below unlockRank, the button is hidden and
            // the rank panel explains what is needed.
            if(isTroopHired)
            {
                int unlockRank = unitLevelItem.unlockRank;
                ActionButton.gameObject.SetActive(LocalStore.instance.currentRank >= unlockRank);
                NeedPlayerRankPanel.SetActive(LocalStore.instance.currentRank < unlockRank);
                if(LocalStore.instance.currentRank < unlockRank)
                {
                    NeedPlayerRankInfoText.text = "Need Player Rank " + unlockRank;
                }
            }
        }
        else
        {
            // At or above the level cap, the whole action area is hidden.
            ActionPanel.SetActive(false);
        }

        // refresh stats
        DamageItem.SetData(id, ConfigurationItemComponentCtrl.Type.DAMAGE);
        RangeItem.SetData(id, ConfigurationItemComponentCtrl.Type.RANGE);
        HealthItem.SetData(id, ConfigurationItemComponentCtrl.Type.HEALTH);
        SpeedItem.SetData(id, ConfigurationItemComponentCtrl.Type.SPEED);

        // show armature elements
        if(type == Type.TROOP)
        {
            ShowArmatureUIPrefab(id);
        }
        else if(type == Type.TRUCK)
        {
            // In truck mode the preview is drawn by the parent truck window, which also records
            // the choice for its Select button.
            TruckWindowCtrl truckWindow = GetComponentInParent<TruckWindowCtrl>();
            if(truckWindow != null)
            {
                truckWindow.OnSelectTruck(id);
            }
        }

        // info
        CostItem.SetData(new ResourceItemOptions { itemId = item.cost.costType, count = item.cost.cost });

        if(_selectedItem.isLocked)
        {
            // For a troop the text reads, for example, "Unlocks at Player Rank 4". For a truck it
            // reads "Unlocks at Campaign 4".
            UnlockedInfoText.text = "Unlocks at " + (type == Type.TROOP ? "Player Rank " : "Campaign ") + item.unlockRank;
        }
        UnlockedInfoPanel.SetActive(_selectedItem.isLocked);
        // A locked item keeps its panel visible but cannot be acted on.
        ActionButton.interactable = !_selectedItem.isLocked;
    }

    /// <summary>
    /// Hides the current preview, then shows the cached one for itemId. If none is cached, it
    /// instantiates one from UIController under the placeholder and caches it. If UIController has
    /// no prefab for the id, the method returns with no preview visible.
    /// </summary>
    public void ShowArmatureUIPrefab(int itemId)
    {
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
    /// Reads the hire state again at click time: hired items are upgraded, others hired. The panel
    /// is redrawn only when SceneController returns true, so a failed purchase leaves the screen as
    /// it was.
    /// </summary>
    public void OnClickActionButton()
    {
        if(_selectedItem == null)
        {
            return;
        }

        int id = _selectedItem.itemId;
        bool isTroopHired = LocalStore.instance.IsTroopHired(id);
        if(isTroopHired)
        {
            if(SceneController.instance.UpgradeItem(_selectedItem.itemId))
            {
                Refresh();
            }
        }
        else
        {
            if(SceneController.instance.HireTroop(_selectedItem.itemId))
            {
                Refresh();
            }
        }
    }

    public void LoadItemButtons()
    {
        // UNIT_LIST supplies the troop ids and TRUCK_LIST the truck ids. The mask is left out of the
        // list.
        MarketItemData marketItem = Items.instance.GetMarketItem(type == Type.TROOP ? (int)MarketIDs.UNIT_LIST : (int)MarketIDs.TRUCK_LIST);
        int[] ids = marketItem.GetItems();

        List<UIBehaviourOptions> listOptions = new List<UIBehaviourOptions>();

        for(int i = 0; i < ids.Length; ++i)
        {
            int id = ids[i];
            if(id == (int)SceneItemIDs.MASK)
                continue;

            // Troops start with the first entry selected. Trucks select the saved truck, or the
            // first entry when LocalStore returns -1 for no saved truck.
            bool selected = i == 0;
            if(type == Type.TRUCK)
            {
                selected = false;
                int selectedTruck = LocalStore.instance.GetSelectedTruck();
                selected = (selectedTruck != -1 && selectedTruck == id) || ( selectedTruck == -1 && i == 0);
            }

            UnitItemButtonOptions itemOptions = new UnitItemButtonOptions();
            itemOptions.id = id;
            itemOptions.selected = selected;
            listOptions.Add(itemOptions);
        }

        DataList.SetData(new DataListComponentOptions { prefab = UnitItemButton, list = listOptions });
    }
}
