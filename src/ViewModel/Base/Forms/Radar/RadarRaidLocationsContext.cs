/*
 * Lists the player's open raid locations for the radar, split into an attacking tab and a
 * defensive tab. Initialize opens the tab with at least as many locations as the other, and attack
 * wins a tie; each later TabIndex change switches the kind and refreshes at once. Refresh needs
 * the radar building set through Set. It drops closed, untyped and returning-target locations and
 * sorts the rest by distance from the player. It rebuilds Collection only when the per-item hashes
 * of the shown list differ from the last rebuild. FoundCount counts both kinds whichever tab is
 * shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay.Map;
using Assets.Model.Base.Gameplay.Raids.Data;
using Assets.Model.Base.Gameplay.Units;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;

namespace Assets.ViewModel.Base.Forms.Radar {
  public class RadarRaidLocationsContext : RefreshableContext {
    /// <summary>
    /// Holds both filtered lists, so the tab choice and FoundCount can use their counts from one
    /// call.
    /// </summary>
    private struct RaidLocations {
      public List<RaidLocation> Attack;
      public List<RaidLocation> Defense;
    }

    private RaidLocationKindId _raidLocationKind;
    public readonly Collection<RaidLocationItem> Collection;
    public readonly IntProperty TabIndex;
    public readonly BoolProperty NoRaidLocations;
    public readonly StringProperty NoRaidLocationsLabel;
    public readonly IntProperty FoundCount;

    private readonly SceneObjectFinder _radarBuildingFinder = new SceneObjectFinder();
    /// <summary>
    /// Hashes of the items last pushed to Collection, in display order, compared by
    /// NeedToResetLocations to skip rebuilds that would change nothing.
    /// </summary>
    private readonly List<int> _currentlyDisplayedLocationsItemsHash = new List<int>();


    public RadarRaidLocationsContext() {
      Collection = new Collection<RaidLocationItem>();
      TabIndex = new IntProperty(0);
      NoRaidLocations = new BoolProperty();
      NoRaidLocationsLabel = new StringProperty();
      FoundCount = new IntProperty();
    }

    protected override void Initialize(Model.Base.Gameplay.UserReadContext user) {
      var lists = GetRaidLocations(user);
      // Example: 3 attacking and 3 defensive locations give Attacking and tab 0; 2 attacking and 4
      // defensive give Defensive and tab 1.
      _raidLocationKind = lists.Attack.Count >= lists.Defense.Count ? RaidLocationKindId.Attacking : RaidLocationKindId.Defensive;
      TabIndex.Set(_raidLocationKind == RaidLocationKindId.Attacking ? 0 : 1);
      Refresh(user);
    }

    public void Set(Model.Base.Gameplay.Common.SceneObjects.SceneObject radarBuildingRef) {
      _radarBuildingFinder.SetObject(radarBuildingRef);
      MarkAsDirty();
    }

    protected override void Subscribe(Model.Base.Gameplay.UserReadContext user) {
      TabIndex.OnChange += TabIndexOnChange;
      Subscriber.Enable(user.Raids.LocationsChanged);
      Subscriber.Enable(user.Raids.LocationChanged);
      Subscriber.Enable(user.Units.OnUnitStateChanged);
    }

    /// <summary>
    /// A tab change refreshes directly with a fresh read context instead of waiting for
    /// MarkAsDirty.
    /// </summary>
    private void TabIndexOnChange() {
      _raidLocationKind = TabIndex == 0 ? RaidLocationKindId.Attacking : RaidLocationKindId.Defensive;
      using (var user = AppModel.ReadUser()) {
        Refresh(user);
      }
    }

    private bool IsMovingBack(Model.Base.Gameplay.UserReadContext user, RaidLocation location) {
      // A location counts as moving back when any moving troop unit with StateMovingBack set
      // targets its Id; such locations are left out of both lists.
      return user.Units.GetUnits(UnitFilterTypeId.Troops, UnitFilterStateId.Moving).FirstOrDefault(u => u.StateMovingBack != null && u.TargetUserId == location.Id) != null;
    }

    private RaidLocations GetRaidLocations(Model.Base.Gameplay.UserReadContext user) {
      // Null Locations yields two empty lists, so the counts and the tab choice still work.
      if (user.Raids.Locations == null) {
        return new RaidLocations {
          Attack = new List<RaidLocation>(),
          Defense = new List<RaidLocation>()
        };
      }

      // Each list scans Locations separately and calls IsMovingBack for every location, which
      // queries the moving troops each time.
      return new RaidLocations {
        Attack = user.Raids.Locations.Where(loc => !loc.Closed && loc.Type != null && !IsMovingBack(user, loc) && loc.KindId == RaidLocationKindId.Attacking)
                             .OrderBy(loc => UnitWrapperReadOnly.GetDistance(user.MapPos, loc.MapPos)).ToList(),
        Defense = user.Raids.Locations.Where(loc => !loc.Closed && loc.Type != null && !IsMovingBack(user, loc) && loc.KindId == RaidLocationKindId.Defensive)
                             .OrderBy(loc => UnitWrapperReadOnly.GetDistance(user.MapPos, loc.MapPos)).ToList()
      };
    }

    protected override void Refresh(Model.Base.Gameplay.UserReadContext user) {
      var locationObject = _radarBuildingFinder.GetCorrespondingObject(user);
      if (locationObject == null) {
        return;
      }

      var raidLocations = GetRaidLocations(user);
      FoundCount.Set(raidLocations.Attack.Count + raidLocations.Defense.Count);

      List<RaidLocation> currentlyDisplayedList = _raidLocationKind == RaidLocationKindId.Attacking ? raidLocations.Attack : raidLocations.Defense;

      // The rebuild is skipped when the count and every hash match; the stored hashes are replaced
      // only after this check passes.
      if (!NeedToResetLocations(currentlyDisplayedList)) {
        return;
      }
      UpdateCurrentLocationsHash(currentlyDisplayedList);

      // RaidLocationItem.Set returns null for a location whose strength lies outside 1..5.
      Collection.Set(currentlyDisplayedList, location => new RaidLocationItem().Set(user, location));

      NoRaidLocations.Set(Collection.Count == 0);

      // The label depends on NextLocationId: a value of 6 gives the general message, and 5 or less
      // gives the low-level one.
      if (NoRaidLocations) {
        NoRaidLocationsLabel.SetLocalizedValue(user.RawGameData.RaidData.NextLocationId > 5
                                                 ? "forms-formRadar_groupRaid_no_locations"
                                                 : "forms-formRadar_groupRaid_no_locations_low_lvl");
      }
    }

    private bool NeedToResetLocations(IList<RaidLocation> raidLocations) {
      // A count mismatch forces a rebuild, for example 2 locations against no stored hashes on the
      // first refresh. With zero locations and no stored hashes this returns false, so Refresh
      // stops before NoRaidLocations is set.
      if (raidLocations.Count != _currentlyDisplayedLocationsItemsHash.Count) {
        return true;
      }

      for (int i = 0; i < raidLocations.Count; i++) {
        if (_currentlyDisplayedLocationsItemsHash[i] != raidLocations[i].CalcHash()) {
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Called only after NeedToResetLocations returned true, so the stored hashes always describe
    /// the current Collection.
    /// </summary>
    private void UpdateCurrentLocationsHash(IEnumerable<RaidLocation> locations) {
      _currentlyDisplayedLocationsItemsHash.Clear();
      foreach (RaidLocation raidLocation in locations) {
        _currentlyDisplayedLocationsItemsHash.Add(raidLocation.CalcHash());
      }
    }
  }

}
