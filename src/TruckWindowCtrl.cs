/*
 * Window for choosing the truck to use and opening its paint colour popup. Setting the options
 * registers the static instance, and after a 0.1 s delay starts the stats component in truck mode.
 * That component reports each truck selection back through OnSelectTruck, which shows the truck
 * preview and remembers the id. The Select button saves that id to LocalStore, but only for an
 * unlocked truck.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using static Data;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TruckWindowCtrl : ClosableWindowCtrl
{
    public static TruckWindowCtrl instance;

    public ColorPickerComponentCtrl ColorPicker;

    public Button SelectButton;
    public Button SkinButton;

    public UnitsStatsComponentCtrl UnitsStatsComponent;

    int selectedTruck;

    public override void SetOptions(ClosableWindowOptions options)
    {
        base.SetOptions(options);
    
        Init();
    }

    /// <summary>
    /// The static instance is set before the SceneController check, so colour popups can reach this
    /// window even when the init is skipped.
    /// </summary>
    public void Init()
    {
        instance = this;

        if(SceneController.instance == null)
        {
            return;
        }

        StartCoroutine(_Init());
    }

    IEnumerator _Init()
    {
        yield return new WaitForSeconds(0.1f);

        UnitsStatsComponent.Init(UnitsStatsComponentCtrl.Type.TRUCK);
    }

    /// <summary>
    /// Called by the stats component on each truck selection. It shows that truck in
    /// WindowController's preview and enables Select only when LocalStore marks the truck unlocked.
    /// </summary>
    public void OnSelectTruck(int truckId)
    {
        WindowController.instance.ShowTruckContainer(true, truckId);

        SelectButton.interactable = LocalStore.instance.IsTruckUnlocked(truckId);

        selectedTruck = truckId;
    }

    /// <summary>
    /// Unlock is checked again at click time. A locked selection saves nothing and the window stays
    /// open.
    /// </summary>
    public void OnClickSelectButton()
    {
        if(LocalStore.instance.IsTruckUnlocked(selectedTruck))
        {
            LocalStore.instance.SelectTruck(selectedTruck);

            OnClickHomeButton();
        }
    }

    public void OnClickSkinButton()
    {
        // The popup opens above the skin button, raised by 0.25 units, with three colour entries
        // whose ids are 0 to 2.
        UIController.instance.ShowPopup(new PopupComponentOptions
        {
            direction = PopupComponentCtrl.Direction.TOP,
            position = SkinButton.transform.position + new Vector3(0.0f, 0.25f, 0.0f),
            listOptions = new DataListComponentOptions
            {
                prefab = ColorPicker,
                list = new List<UIBehaviourOptions> {
                    new ColorPickerComponentOptions { id = 0, skinColor = SkinColor.YELLOW },
                    new ColorPickerComponentOptions { id = 1, skinColor = SkinColor.RED },
                    new ColorPickerComponentOptions { id = 2, skinColor = SkinColor.BLUE }
                }
            }
        });
    }

    public void OnSelectSkinColor(SkinColor skin)
    {
    }
}
