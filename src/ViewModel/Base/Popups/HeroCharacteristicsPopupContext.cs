/*
 * Shows the hero's combat and energy characteristics as popup properties, read from the user's
 * entity effects. Set opens a user read and runs Refresh once. Subscribe ties later updates to the
 * hero's OnChanged event only, so a change to entity effects alone is not subscribed here. Refresh
 * closes the popup instead of filling values while the hero is dead. Numeric stats are cast or
 * rounded, and several are joined with a localized unit into a display string.
 */
using System;
using Assets.Model.Base;
using Assets.Model.Base.Common.Errors;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Notification;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common.SceneObjects;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
using Assets.Model.Base.Gameplay.Common;
using Assets.Model.Base.Gameplay.EntityEffects.Data;
using Assets.Model.Base.Gameplay.Hero.Commands;
using Assets.Model.Base.Gameplay.Hero.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.Model.Base.Network.GameServer;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls;
using Assets.ViewModel.Base.Forms.Depository;
using Assets.ViewModel.Base.Forms.Radar;

namespace Assets.ViewModel.Base.Popups
{
  class HeroCharacteristicsPopupContext :
    PopupContextRefreshable<HeroCharacteristicsPopupContext.State>
  {
    public readonly IntProperty HeroAttack = new IntProperty();
    public readonly IntProperty HeroDefence = new IntProperty();
    public readonly StringProperty HeroSpeed = new StringProperty();
    public readonly StringProperty HeroSquadLimit = new StringProperty();
    public readonly IntProperty HeroEnergyCapacity = new IntProperty();
    public readonly StringProperty HeroEnergyRechargeSpeed = new StringProperty();
    public readonly StringProperty HeroDamageToMonster = new StringProperty();
    public readonly DoubleProperty HeroCriticalStrike = new DoubleProperty();
    public readonly DoubleProperty HeroCriticalStrikeChance = new DoubleProperty();

    protected override void Set()
    {
      using (var user = AppModel.ReadUser())
      {
        Refresh(user);
      }
    }

    protected override void Subscribe(UserReadContext user)
    {
      Subscriber.Enable(user.Hero.OnChanged);
    }

    protected override void Refresh(UserReadContext user)
    {
      // A dead hero closes the popup and returns before any property is written, so the properties
      // keep their last values.
      if (user.Hero.State == HeroState.Dead)
      {
        Close(false);
        return;
      }
      // The casts to int truncate toward zero, so 12.9 shows as 12.
      HeroAttack.Set((int)user.EntityEffects.HeroGetCharacteristic(EntityStatKindId.TroopsAttack));
      HeroDefence.Set((int)user.EntityEffects.HeroGetCharacteristic(EntityStatKindId.TroopsDefenseAvg));
      // Speed is multiplied by 60 and then truncated, so 0.755 becomes 45.3 and shows as "45"
      // followed by the localized unit.
      HeroSpeed.Set(string.Format("{0} {1}",
                                  ((int)(user.EntityEffects.HeroGetCharacteristic(EntityStatKindId.TroopsSpeed) * 60)), Localizer.Instance.Localize("forms-formUnitDescription_kmh")));
      HeroSquadLimit.Set(string.Format("{0} {1}",
                                       ((int)(user.EntityEffects.HeroGetCharacteristic(EntityStatKindId.HeroSquadSize))), Localizer.Instance.Localize("popups-hero_heroCharacteristicsPopup_units")));
      HeroEnergyCapacity.Set((int)(user.EntityEffects.HeroGetCharacteristic(EntityStatKindId.HeroEnergyCapacityLimit)));
      HeroEnergyRechargeSpeed.Set(string.Format("{0} {1}",
                                       (Math.Round(user.EntityEffects.HeroGetCharacteristic(EntityStatKindId.HeroEnergyRegeneration), 1)), Localizer.Instance.Localize("popups-hero_heroCharacteristicsPopup_pointsPerHour")));
      // Damage is shown as a range around the rounded per-energy value. For example, 1.234 rounds
      // to 1.23, and with an amplitude of 0.5 the text reads "0.73 - 1.73" followed by the
      // localized unit.
      var roundedDamagePerEnergy = Math.Round(user.EntityEffects.HeroGetCharacteristic(EntityStatKindId.HeroDamagePerEnergy), 2);
      var min = roundedDamagePerEnergy - StaticData.Current.HeroData.FloatingDamageAmplitude;
      var max = roundedDamagePerEnergy + StaticData.Current.HeroData.FloatingDamageAmplitude;
      HeroDamageToMonster.Set(string.Format("{0} - {1} {2}", min, max, Localizer.Instance.Localize("popups-HeroCharacteristics_perEnergyPoint")));
      // Crit damage is scaled by 100 before it is rounded to one decimal, so 0.255 gives 25.5.
      // Crit chance below is only rounded, without scaling.
      HeroCriticalStrike.Set(Math.Round(user.EntityEffects.HeroGetCharacteristic(EntityStatKindId.HeroCritDamage) * 100, 1));
      HeroCriticalStrikeChance.Set(Math.Round(user.EntityEffects.HeroGetCharacteristic(EntityStatKindId.HeroCritChance), 1));
    }

    public void ClosePopup()
    {
      Close(false);
    }

    /// <summary>
    /// State has no fields and only fills the generic parameter of the refreshable base.
    /// </summary>
    public class State
    {
    }
  }
}
