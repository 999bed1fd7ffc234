/*
 * Lists this user's troop units that are in other sectors, split into four tabs by order type and
 * target kind. Subscribe registers for unit add, remove and state events. When the user's alliance
 * has towers, it also starts loading locations for the occupied tower ids; while that load runs,
 * IsLoading makes Refresh do nothing, and on completion the context is marked dirty. Refresh runs
 * on those events and directly on TabIndex changes. Each run filters units for the current tab
 * only, and replaces that tab's collection only when the count or the troop amounts differ.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Locations;
using Assets.Model.Base.Gameplay.Locations.Notes;
using Assets.Model.Base.Gameplay.Map;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Gameplay.Units;
using Assets.Model.Base.Network.GameServer;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Forms.CommandCenter.TroopsInSector;
using Assets.Model.Base;

namespace Assets.ViewModel.Base.Forms.CommandCenter.UnitsAtFront
{
    public class UnitsAtFrontContext : RefreshableContext
    {

        /// <summary>
        /// One collection per Tab member. A refresh rebuilds only the current tab's collection, so
        /// the others keep whatever they held last.
        /// </summary>
        public readonly Collection<TroopInSectorItemContext> UnitsAtFrontReinforcements = new Collection<TroopInSectorItemContext>();
        public readonly Collection<TroopInSectorItemContext> UnitsAtFrontOccupation = new Collection<TroopInSectorItemContext>();
        public readonly Collection<TroopInSectorItemContext> UnitsAtFrontMines = new Collection<TroopInSectorItemContext>();
        public readonly Collection<TroopInSectorItemContext> UnitsAtFrontEmitters = new Collection<TroopInSectorItemContext>();
        /// <summary>
        /// Reflects only the current tab's filtered list, not all four collections.
        /// </summary>
        public readonly BoolProperty IsEmpty = new BoolProperty();
        public readonly BoolProperty IsLoading = new BoolProperty();
        public readonly Property<int> TabIndex = new Property<int>();

        /// <summary>
        /// Assigned only when the user has an alliance id and towers; otherwise it stays as it was
        /// and no location load is started.
        /// </summary>
        private IEnumerable<long> _userEmittersIdList;

        /// <summary>
        /// TabIndexOnChange casts TabIndex's int straight to this enum, so member order must match
        /// the view's tab order: 0 is Reinforcements, 2 is Mines.
        /// </summary>
        private enum Tab
        {
            Reinforcements,
            Occupation,
            Mines,
            Emiters
        }

        /// <summary>
        /// Starts as Reinforcements, the default value 0, until TabIndex changes.
        /// </summary>
        private Tab _currentTab;

        public UnitsAtFrontContext()
        {
        }

        protected override void OnEnabled()
        {
            // Tab changes are handled only while enabled; Subscribe covers unit events, not this
            // property.
            TabIndex.OnChange += TabIndexOnChange;
        }

        protected override void OnDisabled()
        {
            TabIndex.OnChange -= TabIndexOnChange;
        }

        protected override void Subscribe(UserReadContext user)
        {
            Subscriber.Enable(user.Units.OnUnitAdded);
            Subscriber.Enable(user.Units.OnUnitRemoved);
            Subscriber.Enable(user.Units.OnUnitStateChanged);
            
            // Returning here still leaves the unit event subscriptions in place; only the location
            // load is skipped.
            if (user.Alliance == null || user.Alliance.UserAllianceId == null || user.Alliance.Towers == null)
                return;

            _userEmittersIdList = user.Alliance.Towers.OccupiedTowerIds;

            LoadOwnLocations();
        }

        protected override void Refresh(UserReadContext user)
        {
            // Skips building while the location load runs; the load's finish handler marks the
            // context dirty so a later refresh fills the tab.
            if(IsLoading)
                return;

            CreateAndSetTroopsAtFrontInCurrentTab(user);
        }

        private void TabIndexOnChange()
        {
            // A value outside 0–3 yields an unnamed Tab value: the filter switch adds nothing and
            // the collection switch below throws "Invalid tab".
            _currentTab = (Tab) TabIndex.Value;
            // The read context is disposed right after the direct Refresh call, so the IsLoading
            // guard still applies here.
            using (var user = AppModel.ReadUser())
            {
                Refresh(user);
            }
        }

        private void LoadOwnLocations()
        {
            new GetOwnLocationsCmd(_userEmittersIdList)
                .IfStarting(cmd => { IsLoading.Set(true); })
                .IfFinished(cmd =>
                {
                    IsLoading.Set(false);
                    MarkAsDirty();
                })
                .Execute();
        }

        private void CreateAndSetTroopsAtFrontInCurrentTab(UserReadContext user)
        {
            List<TroopInSectorItemContext> allyUnitsOwners = new List<TroopInSectorItemContext>();
            // Ordering by UnitId keeps the list in a stable order, so the index-by-index
            // comparison below lines up with the previous build.
            var userTroopsInOtherSectors = user.Units.GetUnits(UnitFilterTypeId.Troops,
                UnitFilterStateId.InOtherSector, UnitFilterOwnerId.ThisUser,
                TroopsOrderId.All).OrderBy(unit => unit.UnitId);

            foreach (Unit unit in userTroopsInOtherSectors)
            {
                // Drops units with no regular troops and no hero squad troops; a unit with an
                // empty Troops but a non-empty hero squad is kept.
                if ((unit.TroopsPayload.Troops == null || unit.TroopsPayload.Troops.CountByType.Count == 0)
                    && (unit.TroopsPayload.HeroSquad == null || unit.TroopsPayload.HeroSquad.Troops == null  || unit.TroopsPayload.HeroSquad.Troops.CountByType.Count == 0))
                    continue;

                switch (_currentTab)
                {
                    case Tab.Reinforcements:
                        // Reinforcements and Occupation take only units whose target is a user,
                        // never a location.
                        if (unit.TroopsPayload.Order == TroopsOrderId.Reinforcement && !unit.TargetIsLocation)
                            allyUnitsOwners.Add(GetUnitContext(user, unit));
                        break;
                    case Tab.Occupation:
                        if (unit.TroopsPayload.Order == TroopsOrderId.Occupation && !unit.TargetIsLocation)
                            allyUnitsOwners.Add(GetUnitContext(user, unit));
                        break;
                    case Tab.Mines:
                        if (unit.TargetIsLocation) {
                            // Locations are looked up by the absolute TargetUserId. Mines take
                            // locations with neither tower nor wonder info, Emitters those with
                            // either. A null note leaves the unit out of both tabs.
                            var location = AppModel.LocationNotes[Math.Abs(unit.TargetUserId)];
                            if(location != null && location.TowerInfo == null && location.WonderInfo == null)
                                allyUnitsOwners.Add(GetUnitContext(user, unit));
                        }
                        break;
                    case Tab.Emiters:
                        if (unit.TargetIsLocation)
                        {
                            var location = AppModel.LocationNotes[Math.Abs(unit.TargetUserId)];
                            if(location != null && (location.TowerInfo != null || location.WonderInfo != null))
                                allyUnitsOwners.Add(GetUnitContext(user, unit));
                        }
                        break;
                }
            }

            // Set before the unchanged-list check, so it is updated even when the collection is
            // left as is.
            IsEmpty.Set(allyUnitsOwners.Count == 0);

            Collection<TroopInSectorItemContext> currentContext;
            switch (_currentTab)
            {
                case Tab.Reinforcements:
                    currentContext = UnitsAtFrontReinforcements;
                    break;
                case Tab.Occupation:
                    currentContext = UnitsAtFrontOccupation;
                    break;
                case Tab.Mines:
                    currentContext = UnitsAtFrontMines;
                    break;
                case Tab.Emiters:
                    currentContext = UnitsAtFrontEmitters;
                    break;
                default:
                    throw new  Exception("Invalid tab");
            }

            // Only the count and each position's TroopsAmount are compared. With old amounts [10,
            // 5] and new amounts [10, 5] the collection is kept; with new amounts [10, 6] it is
            // replaced.
            if(currentContext.Count == allyUnitsOwners.Count &&
                !currentContext.Where((item, i) => !item.TroopsAmount.Value.Equals(allyUnitsOwners[i].TroopsAmount.Value)).Any())
                return;

            currentContext.Set(allyUnitsOwners);
        }

        private TroopInSectorItemContext GetUnitContext(UserReadContext user, Unit unit)
        {
            // TargetId for a location target is forced negative, so TargetUserId 42 or -42 both
            // give -42; a user target passes through unchanged.
            return ContextUtils.Make<TroopInSectorItemContext, TroopInSectorItemContext.Params>(user, new TroopInSectorItemContext.Params()
            {
                OwnerId = user.Id,
                TargetId = unit.TargetIsLocation ? Math.Abs(unit.TargetUserId)*-1 : unit.TargetUserId,
                FilterCategories = TroopsFilterCategories.ThisUserInOtherSector,
                GeneralTroopsAmount = unit.TroopsPayload.TotalCount,
                TroopsPower = user.EntityEffects.CalculateTroopsPower(unit),
                IsAtFront = true,
                IsUnclickable = false,
                Unit = unit
            });
        }
    }
}
