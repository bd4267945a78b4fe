/*
 * Tab strip that turns a tab index into a MissionType and re-renders the missions window.
 */
using static Data;


public class MissionTypeTabComponentCtrl : TabComponentCtrl
{
  public override void SelectTab(int tabIndex)
  {
    base.SelectTab(tabIndex);
    MissionsWindowCtrl.instance.SelectMissionType((MissionType)tabIndex);
    MissionsWindowCtrl.instance.RenderPage();
  }
}
