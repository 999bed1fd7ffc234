/*
 * View model for one radar row, filled either from a raid location through Set or from a monster
 * note through SetMonster. Both store a target id and map position that the click handlers use
 * later; monster rows store the negated note id, and OnAttackMonster negates it back to look up
 * the note. On each normalized refresh the row finds the moving troop unit headed for that id,
 * updates raid progress and the remaining time, and keeps the unit in a UnitFinder. The cancel and
 * boost button visibility is derived from that unit. A strength outside 1..5 makes Set return
 * null.
 */
using System;
using System.Linq;
using JetBrains.Annotations;
using Assets.Model.Base;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay.Map;
using Assets.Model.Base.Gameplay.Raids.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Gameplay.Units;
using Assets.Model.Base.Gameplay.Users;
using Assets.Model.Base.Gameplay.Users.Data;
using Assets.Model.Base.Network.GameServer;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls;
using Assets.ViewModel.Base.Controls.MainScene.Map;
using Assets.ViewModel.Base.Forms.Boost;
using Assets.ViewModel.Base.Popups;
using Assets.Views.Base.Common;
using Assets.Views.Base.Controls.MainScene.Map;
using Assets.Views.Base.Forms;
using Assets.Model.Base.Gameplay.Items.Data;
using Assets.Model.Base.Gameplay.Locations.Notes;
using Assets.Model.Base.Gameplay.Static.Data;


namespace Assets.ViewModel.Base.Forms.Radar {
  public class RaidLocationItem : RefreshableContext{
    /// <summary>
    /// Set checks these bounds before calling MakeStrengthStringAndForce, which throws for any
    /// value outside them.
    /// </summary>
    public const int MinStrengh = 1;
    public const int MaxStrengh = 5;
    /// <summary>
    /// Force stores these values as ints; strengths 4 and 5 both map to High, and no strength maps
    /// to None.
    /// </summary>
    public enum LocationForce { None, Low, LowerMiddle, UpperMiddle, High }

    private long _locationId;
    private MapPos _position;
    
    public readonly StringProperty Name;
    public readonly StringProperty Picture;
    public readonly StringProperty Coords;
    public readonly StringProperty Range, Status;
    public readonly BoolProperty IsAttacking;
    public readonly BoolProperty IsRaiding;
    public readonly StringProperty RaidTimeLeft;
    public readonly FloatProperty RaidProgress;
    public readonly FloatProperty RaidProgressLeftSeconds;
    public readonly IntProperty Force;
    public readonly LocationAvatarContext LocationIconContext;
    public readonly Property<bool> CancelVisibility;
    public readonly Property<bool> BoostVisibility;
    public readonly IntProperty MonsterCurrentHealth;
    public readonly IntProperty MonsterMaxHealth;

    public RaidLocationItem() {
      Name = new StringProperty();
      Picture = new StringProperty();
      Coords = new StringProperty();
      Range = new StringProperty();
      Force = new IntProperty();
      Status = new StringProperty();
      IsAttacking = new BoolProperty();
      IsRaiding = new BoolProperty();
      RaidTimeLeft = new StringProperty();
      RaidProgress = new FloatProperty();
      RaidProgressLeftSeconds = new FloatProperty();
      LocationIconContext = new LocationAvatarContext();
      CancelVisibility = new Property<bool>();
      BoostVisibility = new Property<bool>();
      MonsterCurrentHealth = new IntProperty();
      MonsterMaxHealth = new IntProperty();
    }

    /// <summary>
    /// Keeps the unit found by RefreshRaidData, so the buttons and click handlers can resolve it
    /// again; it is set only when a raid unit with a progress value exists.
    /// </summary>
    private readonly UnitFinder _unitFinder = new UnitFinder();

    [CanBeNull]
    public RaidLocationItem Set([NotNull] Model.Base.Gameplay.UserReadContext user, [NotNull] RaidLocation raidLocation) {
      // Returns null instead of throwing, so the strength switch below can only see 1..5.
      if (raidLocation == null || user == null || raidLocation.Strength > MaxStrengh || raidLocation.Strength < MinStrengh) {
        return null;
      }

      _locationId = raidLocation.Id;
      _position = raidLocation.MapPos;
      
      Name.Set(raidLocation.Type.Name);
      Coords.Set(LocationsHelper.GetMapPosString(raidLocation.MapPos));
      LocationIconContext.Set(raidLocation);
      // The distance is rounded to two decimals before localization, so 12.3456 becomes 12.35.
      Range.Set(Localizer.Instance.Localize("forms-formRadar_itemRenderer_radarItemRendererView_distance", Math.Round(UnitWrapperReadOnly.GetDistance(user.MapPos, raidLocation.MapPos),2)));
      Picture.Set(GlobalMapUtils.GetRaidLocationSpriteName(raidLocation.Closed, (int)raidLocation.TypeId, raidLocation.StoryInfo != null, raidLocation.KindId == RaidLocationKindId.Attacking));
      Status.Set(MakeStrengthStringAndForce(raidLocation.KindId, raidLocation.Strength));
      IsAttacking.Set(raidLocation.KindId == RaidLocationKindId.Attacking);
      // Fills the raid progress immediately instead of waiting for the next normalized refresh.
      RefreshRaidData(user);
      return this;
    }

    public void SetMonster(Model.Base.Gameplay.UserReadContext user, LocationNote monsterLocation) {
      // The negated id marks a monster row; OnAttackMonster negates it again to index
      // LocationNotes.
      _locationId = -monsterLocation.Id;
      _position = monsterLocation.MapPos;

      var monsterData = monsterLocation.MonsterInfo;
      // Maximum health comes from the monster type, current health from the note's info, and the
      // shown name from the skin type.
      MonsterType monsterType = StaticData.Current.MonsterData.GetMonsterType(monsterData.MonsterTypeId);
      MonsterSkinType monsterSkinType = StaticData.Current.MonsterData.GetMonsterSkinType(monsterData.MonsterSkinTypeId);

      Coords.Set(LocationsHelper.GetMapPosString(monsterLocation.MapPos));
      Range.Set(Localizer.Instance.Localize("forms-formRadar_itemRenderer_radarItemRendererView_distance", Math.Round(UnitWrapperReadOnly.GetDistance(user.MapPos, monsterLocation.MapPos),2)));

      Name.Set(monsterSkinType.Name);
      LocationIconContext.SetMonster(monsterData);
      MonsterCurrentHealth.Set(monsterData.CurrentHealthPoints);
      MonsterMaxHealth.Set(monsterType.MaxHealthPoints);
    }

    protected override void Subscribe(Model.Base.Gameplay.UserReadContext user) {
      Subscriber.EnableOnNormalized();
    }

    protected override void RefreshOnNormalized(Model.Base.Gameplay.UserReadContext user) {
      RefreshRaidData(user);
      SetButtonsVisibility(user);
    }

    private void RefreshRaidData(Model.Base.Gameplay.UserReadContext user) {
      // Only units moving forward to this id count, so a unit moving back leaves IsRaiding false.
      Unit raidUnit = user.Units.GetUnits(UnitFilterTypeId.Troops, UnitFilterStateId.Moving)
            .FirstOrDefault(u => u.TargetUserId == _locationId && u.StateMovingForward != null);
      IsRaiding.Set(raidUnit != null);
      
      // Without a progress value, the progress, time and unit finder keep their previous values.
      if (raidUnit == null || !raidUnit.Progress.HasValue) {
        return;
      }

      _unitFinder.SetObject(raidUnit);
      TimeSpan? leftTime = raidUnit.LeftTime;

      // Progress is a percentage: 40 becomes 0.4.
      RaidProgress.Set(raidUnit.Progress.Value / 100.0f);
      if (leftTime != null) {
        RaidProgressLeftSeconds.Set((float) leftTime.Value.TotalSeconds);
      }

      // The text is empty when the time is unknown or one second or less remains; for 0.8 seconds
      // the text is empty while RaidProgressLeftSeconds still gets 0.8.
      RaidTimeLeft.Set(leftTime != null && leftTime.Value.TotalSeconds > 1 ? DateFormatHelper.GetDateTimeString(leftTime.Value, DateFormatModes.Short, false, false, false) : string.Empty);
    }

    private string MakeStrengthStringAndForce(RaidLocationKindId kind, int strength) {
      // Defensive locations use the "_def_location" variant keys for strengths 1 to 4; strength 5
      // uses one key for both kinds.
      string subFix = (kind == RaidLocationKindId.Defensive) ? "_def_location" : string.Empty;
      switch (strength) {
        case 1:
          Force.Set((int)LocationForce.Low);
          return string.Format("{0} {1}", Localizer.Instance.Localize("forms-raidAttackResultControl_location_def_power07" + subFix), Localizer.Instance.Localize("forms-raidAttackResultControl_location_def_power04" + subFix));
        case 2:
          Force.Set((int)LocationForce.LowerMiddle);
          return String.Format("{0} {1}", Localizer.Instance.Localize("forms-raidAttackResultControl_location_def_power07" + subFix), Localizer.Instance.Localize("forms-raidAttackResultControl_location_def_power03" + subFix));
        case 3:
          Force.Set((int)LocationForce.UpperMiddle);
          return String.Format("{0} {1}", Localizer.Instance.Localize("forms-raidAttackResultControl_location_def_power07" + subFix), Localizer.Instance.Localize("forms-raidAttackResultControl_location_def_power02" + subFix));
        case 4:
          Force.Set((int)LocationForce.High);
          return String.Format("{0} {1}", Localizer.Instance.Localize("forms-raidAttackResultControl_location_def_power07" + subFix), Localizer.Instance.Localize("forms-raidAttackResultControl_location_def_power01" + subFix));
        case 5:
          Force.Set((int)LocationForce.High);
          return Localizer.Instance.Localize("forms-raidAttackResultControl_location_def_power06");
      }

      // Reached only for values outside 1..5, which Set already filters out before calling this.
      throw new InvalidOperationException("Error! Strength value must be between 1 and 5");
    }

    private void SetButtonsVisibility(Model.Base.Gameplay.UserReadContext user) {
      // Null when no raid unit has been stored or it no longer resolves, and the buttons then keep
      // their last values.
      Unit unit = _unitFinder.GetCorrespondingObject(user);   
      if (unit == null) {
        return;
      }

      // Cancel shows only for the player's own unit that is still moving forward and can be
      // cancelled either directly or with an item.
      CancelVisibility.Set(unit.StateMovingBack == null && unit.StateMovingForward != null && (unit.IsCancelable || unit.IsCancelableByItem(user)) && unit.OwnerUserId == AppModel.UserId);
      // Boost is hidden for units carrying a trading payload and for units whose target is zero or
      // the player's own id.
      BoostVisibility.Set(unit.TargetUserId != 0 && unit.TradingPayload == null && unit.TargetUserId != AppModel.UserId);
    }

    public void OnAttackCallback() {
      // Clicks are ignored while the app model is inactive.
      if (!AppModel.IsActive) {
        return;
      }

      // IsAttacking picks the order: AttackRaid for attacking locations, Defense otherwise.
      SendTroopsForm.ToRaidLocation(_locationId, IsAttacking ? TroopsOrderId.AttackRaid : TroopsOrderId.Defense);
    }

    public void OnAttackMonster() {
      // Negating _locationId restores the note id stored by SetMonster; a dead or gone monster
      // gets a notification instead of the popup.
      LocationNote note = AppModel.LocationNotes[-_locationId];
      if (note == null || !note.IsMonster) {
        return;
      }

      if (note.MonsterInfo.IsDead) {
        AppModel.Notifications.Push("notification-monsters_monsterIsDead", NotificationGroupId.None);
        return;
      }

      if (note.MonsterInfo.IsGone) {
        AppModel.Notifications.Push("notification-monsters_monsterIsGone", NotificationGroupId.None);
        return;
      }

      AppViewModel.Popups.Open(PopupType.MonsterInteractionPopup, new MonsterInteractionPopupContext.State{ Id = -_locationId });
    }

    public void OnMoveToMap() {
      // Forms are closed synchronously before the map opens at the stored position.
      AppViewModel.Forms.CloseSync();
      AppViewModel.SceneManager.OpenMap(_position, GlobalMapContext.GlobalMapStates.Normal, true);
    }

    public void OnCancelClick() {
      Unit unit;
      int? itemId = null;
      
      // The read context is disposed before any dialog or command runs; the unit and the item id
      // are captured for later use.
      using (var user = AppModel.ReadUser()) {
        unit = _unitFinder.GetCorrespondingObject(user);
        if (unit == null) {
          return;
        }
        if (unit.IsCancelableByItem(user)) {
          itemId = user.Items.GetAnyItemIdOfKind(ItemKindId.AnyTimeArmyCallback);
        }
      }

      // When an item can cancel the order, the player confirms first and the command carries the
      // item id; otherwise the cancel runs at once.
      if (itemId != null) {
        AppViewModel.Dialogs.OpenMessageBox(Localizer.Instance.Localize("forms-alert_troopsOrderCancel"), DialogResult.Yes | DialogResult.No, true, (result) => {
          if (result != DialogResult.Yes) {
            return;
          }
          new UnitCancelCmd(unit, itemId).Execute();
        });
      } else {
        new UnitCancelCmd(unit).Execute();
      }
    }

    public void OnBoostClick() {
      // Opens the boost popup only if the stored unit still resolves.
      Unit unit = _unitFinder.GetCorrespondingObject();

      if (unit != null) {
        AppViewModel.OverlayForms.Open(PopupType.BoostPopup, new BoostContext.State(unit));
      }
    }
  }
}
