/*
 * One background panel holding ten campaign nodes. Set id n produces missions 10n+1 to 10n+10; for
 * example, set 2 gives missions 21 to 30. These are passed to DataList with the CampaignItem
 * prefab, and the background sprite is picked by set id, so bgThumbnails needs an entry for every
 * set id.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

public class CampaignSetItemCtrl : UIBehaviour
{
  //==PUBLIC FIELDS==
  public CampaignItemCtrl CampaignItem;
  public DataListComponentCtrl DataList;
  public Image BG;
  public Sprite[] bgThumbnails;

  //==PUBLIC MEMBERS==
  //Events
  public override void SetData (UIBehaviourOptions data)	{
    base.SetData (data);
    int dataId = data.id;
    List<UIBehaviourOptions> listOptions = new List<UIBehaviourOptions>();
    for (var i = 0; i < 10; i++) {
      UIBehaviourOptions itemOptions = new UIBehaviourOptions();
      itemOptions.id = (dataId*10) + i +1;
      listOptions.Add(itemOptions);
    }
    DataList.SetData(new DataListComponentOptions{
      prefab = CampaignItem,
      list = listOptions
    });
    BG.sprite = bgThumbnails[dataId];
    Refresh();
  }

  public void Refresh() {
    // Nodes are found among DataList's children at call time, so nodes added after SetData are
    // refreshed as well.
    CampaignItemCtrl[] campaignItemCtrls = DataList.GetComponentsInChildren<CampaignItemCtrl>();
    foreach (CampaignItemCtrl campaignItem in campaignItemCtrls) {
      campaignItem.Refresh();
    }
  }
}
