/*
 * Shows one hero item's repair data and runs the repair. Set finds the item by
 * CurrentState.ItemId, caches its repair price and fills the display properties. After that, each
 * normalized refresh only updates whether the user's resources cover that cached price. OnUseItem
 * either repairs at once or first shows the missing-resources popup, whose callback repairs with
 * the missing amount attached. The repair command pauses the normalized subscription while it runs
 * and restores it on error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.Hero.Commands;
using Assets.Model.Base.Gameplay.Hero.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.Model.Base.Network.GameServer;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls;


namespace Assets.ViewModel.Base.Popups
{
  class HeroItemRepairPopupContext :
    PopupContextRefreshable<HeroItemRepairPopupContext.State>
  {
    public readonly BoolProperty IsWideIcon = new BoolProperty();
    public readonly StringProperty ItemUrl = new StringProperty();
    public readonly StringProperty ItemName = new StringProperty();
    public readonly BoolProperty ItemIsBroken = new BoolProperty();
    public readonly IntProperty ItemDurabilityCurrent = new IntProperty();
    public readonly IntProperty ItemDurabilityNominal = new IntProperty();
    public readonly IntProperty ItemGrade  = new IntProperty();
    public readonly IntProperty BerilliumRequiredToRepair = new IntProperty();
    public readonly BoolProperty BerilliumIsEnough = new BoolProperty();
    public readonly BoolProperty HeroLevelIsTooLow = new BoolProperty();

    /// <summary>
    /// Holds the silver balance from the last UpdateBeryllium call; OnUseItem compares it with the
    /// displayed price.
    /// </summary>
    private double _currentUserBerillium;
    private Resources _itemRepairPrice = new Resources(0, 0, 0, 0, 0, 0, 0);


    protected override void Set()
    {
      using (var user = AppModel.ReadUser())
      {
        // Equipped items are searched first, then the hero's item list, and the first match wins.
        var item = user.Hero.Equipment.GetItemByObjectId(CurrentState.ItemId) ??
                   user.Hero.HeroItems.FirstOrDefault(i => i.Id == CurrentState.ItemId);

        // An unknown id leaves every property and the cached price as they were.
        if (item == null)
        {
          return;
        }
        _itemRepairPrice = item.GetRepairPrice();

        IsWideIcon.Set(item.Type.KindId == HeroItemKindId.Weapon);
        ItemUrl.Set(item.Type.GetImageUrlByGrade(item.CurrentGrade));
        ItemName.Set(item.Type.Name);
        ItemIsBroken.Set(item.Durability <= 0);
        ItemDurabilityCurrent.Set(item.Durability);
        ItemDurabilityNominal.Set(item.MaxDurability);
        ItemGrade.Set((int)item.CurrentGrade);

        // Only the Silver part of the repair price is shown, truncated to int.
        BerilliumRequiredToRepair.Set((int)_itemRepairPrice.Silver);
        HeroLevelIsTooLow.Set(user.Hero.Level < item.Type.RequiredHeroLevel);
        UpdateBeryllium(user);
      }
    }

    protected override void Subscribe(UserReadContext user)
    {
      Subscriber.EnableOnNormalized(user);
    }

    protected override void RefreshOnNormalized(UserReadContext user)
    {
      UpdateBeryllium(user);
    }

    public void OnClosePopup()
    {
      Close(false);
    }

    public void OnUseItem()
    {
      // For example, a required 120 with 80 on hand gives 40 missing and opens the popup for 40
      // silver. With 150 on hand the result is -30, and the repair runs with no missing resources.
      double missingSilver = BerilliumRequiredToRepair.Value - _currentUserBerillium;

      if (missingSilver > 0)
      {
        AppViewModel.Dialogs.ShowMissingResourcesPopup(Resources.FromSilver(missingSilver), MissingResPopupCallback);
      }
      else
      {
        CallRepairItemsCmd(null);
      }
    }

    private void MissingResPopupCallback(Resources missingRes, Resources price)
    {
      CallRepairItemsCmd(missingRes);
    }

    private void CallRepairItemsCmd(Resources missingRes)
    {
      bool itemIsInHeroEquipment;
      using (var user = AppModel.ReadUser())
      {
        // The command is told whether the item sits in an equipment slot, checked on a fresh read
        // at call time.
        itemIsInHeroEquipment = user.Hero.Equipment.EquipmentSlots.Any(slot => slot.Item != null &&
                                           slot.Item.Id == CurrentState.ItemId);
      }
      // Normalized refreshes are disabled when the command starts and re-enabled only on error. On
      // success, a localized notification is pushed and the popup closes.
      new RepairItemsCmd(new List<long>() { CurrentState.ItemId }, missingRes, itemIsInHeroEquipment)
        .IfStarting(cmd => Subscriber.DisableOnNormalized())
        .IfOk(cmdRepairItems =>
        {
          AppModel.Notifications.PushLocalizedNotification(Localizer.Instance.Localize("forms-hero_NotificationEquipmentRepaired"), NotificationGroupId.None);
          Close(false);
        })
        .IfError(cmd => Subscriber.EnableOnNormalized())
        .Execute();
    }

    private void UpdateBeryllium(UserReadContext user)
    {
      BerilliumIsEnough.Set(user.Resources.IsEnough(_itemRepairPrice));
      _currentUserBerillium = user.Resources.Raw.Silver;
    }

    public class State
    {
      public long ItemId;
    }
  }
}
