/*
 * Builds the troop lists for an emitter's conversion tab: one list for ordinary troops and one for
 * the hero squad, plus the level texts and the antigen amount. Set stores the emitter id and marks
 * the context dirty. Refresh looks the emitter up among the cached locations and, through
 * RefreshTabContext, fills each list from the troops in that emitter, ordered by troop group and
 * then by type id. Subscribe enables location, unit, troop and alliance change events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.Locations;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Gameplay.Units;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.Model.Base.Common.Localization;
using Assets.ViewModel.Base.Controls;
using Assets.ViewModel.Base.Forms.UnitShop;

namespace Assets.ViewModel.Base.Forms.Emitters.EmitterConversion
{
    public class EmitterConversionTabContext : RefreshableContext
    {
        public readonly Collection<UnitShopItemContext> MainTroops = new Collection<UnitShopItemContext>();
        public readonly Collection<UnitShopItemContext> HeroTroops = new Collection<UnitShopItemContext>();
        public readonly StringProperty NoMainTroopsAvailableText = new StringProperty();
        public readonly StringProperty NoHeroTroopsAvailableText = new StringProperty();
        public readonly IntProperty TabIndex = new IntProperty();
        public readonly StringProperty AvailableTroopsText = new StringProperty();
        public readonly StringProperty NextLevelTroopsText = new StringProperty();
        public readonly StringProperty Antigen = new StringProperty();
        private long _emitterId;

        public EmitterConversionTabContext()
        {
        }

        /// <summary>
        /// Only a changed id marks the context dirty; passing the current id again does nothing.
        /// The id starts at 0, so Set(0) on a fresh context is also ignored.
        /// </summary>
        public void Set(long location)
        {
            if (_emitterId == location)
                return;
            _emitterId = location;

            MarkAsDirty();
        }

        protected override void Subscribe(UserReadContext user)
        {
            Subscriber.Enable(user.Locations.LocationsChanged);
            Subscriber.Enable(user.Units.OnUnitAdded);
            Subscriber.Enable(user.Units.OnUnitRemoved);
            Subscriber.Enable(user.Units.OnUnitStateChanged);
            Subscriber.Enable(user.Troops.OnTroopsChanged);
            Subscriber.Enable(user.Alliance.OnChanged);
        }

        /// <summary>
        /// Returns early when the emitter is not among the cached locations or has no tower data,
        /// because the level and antigen come from that tower data. Every property then keeps its
        /// previous values.
        /// </summary>
        protected override void Refresh(UserReadContext user)
        {
            var emitter = user.Locations.CachedLocations.Find((Location loc) => {
                return _emitterId == loc.Id;
            });

            if (emitter == null)
                return;
            if (emitter.GameData.TowerData == null)
                return;

            double antigen = emitter.GameData.TowerData.Antigen;
            int level = emitter.GameData.TowerData.Level;
            // The same emitter is split into two lists: false keeps only troops outside the hero
            // squad, and true keeps only the hero squad's troops.
            RefreshTabContext(user, MainTroops, NoMainTroopsAvailableText, emitter, false);
            RefreshTabContext(user, HeroTroops, NoHeroTroopsAvailableText, emitter, true);
            AvailableTroopsText.Set(TroopsConversionHelper.GetAvailavleTroopsGroupText(level));
            // The next-level text uses level + 1. A level 3 emitter therefore shows the groups for
            // level 3 as available and those for level 4 as next.
            NextLevelTroopsText.Set(TroopsConversionHelper.GetAvailavleTroopsGroupText(level + 1));
            Antigen.Set(antigen);
        }

        private void RefreshTabContext(UserReadContext user, Collection<UnitShopItemContext> troopsList, StringProperty noTroopsAvailableText, Location locationData, bool onlyHeroSquad)
        {
            var troops = TroopsInEmitterHelper.GetTroopsInEmitter(
                user,
                locationData,
                onlyHeroSquad: onlyHeroSquad,
                withoutHeroSquad: !onlyHeroSquad);
            var units = EmitterUnitsHelper.GetYoursAllyUnits(locationData);

            var level = locationData.GameData.TowerData.Level;

            var preparedTroops = new List<UnitShopItemContext>();
            // Groups are appended in a fixed order: Infantry, Armoured, Artillery, Aerospace.
            // Troop types whose group is none of these four are left out of both lists.
            preparedTroops.AddRange(GetSortedUnitsByGroupId(troops, level, TroopsGroupId.Infantry, onlyHeroSquad));
            preparedTroops.AddRange(GetSortedUnitsByGroupId(troops, level, TroopsGroupId.Armoured, onlyHeroSquad));
            preparedTroops.AddRange(GetSortedUnitsByGroupId(troops, level, TroopsGroupId.Artillery, onlyHeroSquad));
            preparedTroops.AddRange(GetSortedUnitsByGroupId(troops, level, TroopsGroupId.Aerospace, onlyHeroSquad));
            troopsList.Set(preparedTroops);

            // With an empty list, the message separates two cases: an emitter with no allied units
            // at all (units.Count is 0), and one whose units hold no troops fit for this list. A
            // non-empty list clears the text.
            if (troopsList.Count == 0)
            {
                noTroopsAvailableText.Set(Localizer.Instance.Localize(units.Count == 0 ? "forms-emitterInfo_mutationTab_no_troops_message" : "forms-emitterInfo_mutationTab_no_available_troops_message"));
            }
            else
            {
                noTroopsAvailableText.Set(string.Empty);
            }
        }

        /// <summary>
        /// Builds one item per troop type of the given group, each carrying the emitter id, level
        /// and hero-squad flag, then sorts them by scene object type id in ascending order. The
        /// counts in the dictionary values are not read here.
        /// </summary>
        private IEnumerable<UnitShopItemContext> GetSortedUnitsByGroupId(Dictionary<Model.Base.Gameplay.Common.SceneObjectTypes.SceneObjectType, Controls.TroopsCount> sourceDictionary, int emitterLevel, TroopsGroupId groupId, bool isHeroSquad)
        {
            var units =
                sourceDictionary
                    .Where((tso) => tso.Key.TroopsInfo.GroupId == groupId)
                    .Select((tso) => new UnitShopItemContext(tso.Key, _emitterId, emitterLevel, isHeroSquad)).
                    ToList();
            units.Sort((p1, p2) => p1.Sot.Id.CompareTo(p2.Sot.Id));

            return units;
        }
    }
}
