/*
 * Offers two routes to hero materials. Monsters opens the radar form on its monsters tab with
 * NeedToGoBack set, but only if the sector has an active industrial radar. Chests closes this
 * popup and then opens the depository on its Others tab.
 */
using Assets.Model.Base;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Static;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Forms.Depository;
using Assets.ViewModel.Base.Forms.Radar;
using Assets.Model.Base.Common.Notification;
using Assets.Model.Base.Gameplay.Users.Data;


namespace Assets.ViewModel.Base.Popups
{
  public class HeroGetMaterialsPopupContext : PopupContext
  {
    public void ClosePopup()
    {
      Close(false);
    }

    public void OnMonstersClick()
    {
      using (var user = AppModel.ReadUser())
      {
        // Without the radar, a notification that leads to the building shop's command tab is
        // pushed and the form is not opened. Unlike the chests path, this path does not close the
        // popup in either case.
        if (!user.Sector.HasActiveBuilding(BuildingTypeId.BuildingIdIndustrialRadar, 1))
        {
          AppModel.Notifications.Push("notification-radarMissing_message", NotificationGroupId.None, NotificationTransitionType.BuildingShopFormCommandTab);
          return;
        }
      }
      AppViewModel.Forms.Open(FormType.RadarForm, new RadarContext.State { TabToOpen = RadarContext.Tab.RadarMonsters, NeedToGoBack = true });
    }

    public void OnChestsClick()
    {
      ClosePopup();
      AppViewModel.Forms.Open(FormType.DepositoryForm, new DepositoryContext.State { TabToOpen = DepositoryContext.Tab.Others });
    }
  }
}
