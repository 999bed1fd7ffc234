/*
 * Builds the radar's monster list from the location notes model and lets the player re-request it
 * with a level filter. Reset has to run first: it stores the player's map position and fills the
 * filter dropdown, and RequestRadarMonsters does nothing while that position is null. Picking a
 * filter sends a new request and marks the context dirty. When the notes model raises
 * MonstersChanged, Refresh rebuilds Collection and FoundCount from the accessible monsters.
 * IsMonstersLoadingProcess blocks overlapping requests until the command finishes.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Dependencies.Utility;
using Assets.Model.Base;
using Assets.Model.Base.Gameplay.Locations.Monsters;
using Assets.Model.Base.Gameplay.Map;
using Assets.Model.Base.Gameplay.Static;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Controls.DropDown;

namespace Assets.ViewModel.Base.Forms.Radar {
  public class RadarMonstersContext : RefreshableContext {
    public readonly Collection<RaidLocationItem> Collection;
    public readonly IntProperty FoundCount;
    public readonly DropDownMenuContext FilterContext;
    public readonly BoolProperty IsMonstersLoadingProcess;

    private MapPos _userMapPos;

    public RadarMonstersContext() {
      Collection = new Collection<RaidLocationItem>();
      FoundCount = new IntProperty();
      FilterContext = new DropDownMenuContext();
      IsMonstersLoadingProcess = new BoolProperty();
    }


    protected override void OnEnabled() {
      base.OnEnabled();
      FilterContext.OnItemSelected += OnFilterChanged;
    }

    protected override void OnDisabled() {
      FilterContext.OnItemSelected -= OnFilterChanged;
      base.OnDisabled();
    }

    protected override void Subscribe(Model.Base.Gameplay.UserReadContext user) {
      Subscriber.Enable(AppModel.LocationNotes.MonstersChanged);
    }

    protected override void Refresh(Model.Base.Gameplay.UserReadContext user) {
      // The list is cleared before the null check, so a null AccessibleMonsters leaves an empty
      // list with a count of zero rather than stale rows.
      Collection.Clear();
      var items = AppModel.LocationNotes.AccessibleMonsters;
      if (items == null) {
        FoundCount.Set(0);
        return;
      }

      var list = new List<RaidLocationItem>();
      foreach (var id in AppModel.LocationNotes.GetByIds(items)) {
        var pos = new RaidLocationItem();
        pos.SetMonster(user, id);
        list.Add(pos);
      }

      Collection.Set(list);
      FoundCount.Set(Collection.Count);
    }

    public void Reset(MapPos pos) {
      _userMapPos = pos;

      string[] texts =
      {
        "forms-radar_monsters_filterAll",
        "forms-radar_monsters_filterLowLvl",
        "forms-radar_monsters_filterMidLvl",
        "forms-radar_monsters_filterHighLvl"
      };
      // The selected index of this dropdown also indexes RadarFilterItems in RequestRadarMonsters,
      // so the order of these texts lines up with that static table.
      FilterContext.Set(texts.Select(filter => new DropDownItemContext.DropdownItemState { SpriteName = string.Empty, Text = filter }).ToList(), 0);
      FilterContext.SetIndex(0);
    }

    public void RequestRadarMonsters() {
      if (_userMapPos == null) {
        return;
      }

      // A request already in flight makes repeated filter changes return here without clearing the
      // list.
      if (IsMonstersLoadingProcess) {
        return;
      }
      
      IsMonstersLoadingProcess.Set(true);
      Collection.Clear();
      FoundCount.Set(0);

      // The filter's selected index picks the monster levels from static data, and the loading
      // flag is reset only in the IfFinished callback.
      new GetRadarMonstersCmd(StaticData.Current.MonsterData.RadarFilterItems[FilterContext.Index].MonsterLevels, _userMapPos)
        .IfFinished(cmd => IsMonstersLoadingProcess.Set(false))
        .Execute();
    }

    private void OnFilterChanged() {
      RequestRadarMonsters();
      MarkAsDirty();
    }
  }
}
