/*
 * Builds the units tab for one emitter location. It lists troop categories and allied unit groups
 * stationed there and sums their attack, defense, recon and resource capacity. Set stores the
 * location and marks the context dirty. The base refresh then calls Refresh, which asks the server
 * for that location and, on success, rebuilds the list from cached data. Alliance changes and unit
 * state changes trigger the refresh again. Low-rank members see only their own allied units, and
 * the totals follow the same restriction.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base;
using Assets.Model.Base.Common.Misc;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.Locations;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Gameplay.Units;
using Assets.ViewModel.Base.Common.Contextes;
using Assets.ViewModel.Base.Common.Contextes.Core;
using Assets.ViewModel.Base.Forms.CommandCenter.TroopsInSector;
using Assets.ViewModel.Base.Common.Misc;

namespace Assets.ViewModel.Base.Forms.Emitters.EmmiterUnits
{
    public class EmitterUnitsTabContext : RefreshableContext
    {
        /// <summary>
        /// Location shown by the tab; zero until Set is first called.
        /// </summary>
        private long _locationId;
        /// <summary>
        /// Copied from the alliance on each update; decides whether general categories and other
        /// members' allied units appear.
        /// </summary>
        private bool _isLowRang = false;

        public readonly Collection<TroopInSectorItemContext> UnitsList = new Collection<TroopInSectorItemContext>();
        public readonly BoolProperty ReturnRightsExistance = new BoolProperty();
        public readonly BoolProperty IsLoading = new BoolProperty();
        public readonly StringProperty TotalAttack = new StringProperty("0");
        public readonly StringProperty TotalDefense = new StringProperty("0");
        public readonly StringProperty TotalIntelligence = new StringProperty("0");
        public readonly StringProperty ResourceCapacity = new StringProperty("0");
        public readonly BoolProperty LowRankTextIsVisible = new BoolProperty();
        public readonly BoolProperty ReturnTroopsButtonIsVisible = new BoolProperty();

        public EmitterUnitsTabContext()
        {
        }

        public void Set(long location)
        {
            // Same location means no dirty mark, so setting it again does not force another server
            // request.
            if(_locationId == location)
                return;
            _locationId = location;
            MarkAsDirty();
        }

        protected override void Subscribe(UserReadContext user)
        {
            Subscriber.Enable(user.Alliance.OnChanged);
            Subscriber.Enable<Unit>(user.Units.OnUnitStateChanged);
        }

        protected override void Refresh(UserReadContext user)
        {
            // UpdateContent runs only when the command succeeds. It opens its own read context
            // instead of using the one passed in, so it reads the cached locations after the
            // command completes.
            new GetOwnLocationsCmd(new List<long> { _locationId }).IfOk(c => { UpdateContent(); }).Execute();
        }

        private void UpdateContent()
        {
            using (var user = AppModel.ReadUser())
            {
                var location = user.Locations.CachedLocations.Find(loc => _locationId == loc.Id);
                _isLowRang = user.Alliance.HasLowRang;
                LowRankTextIsVisible.Set(_isLowRang);
                ReturnRightsExistance.Set(user.Alliance.Towers.MembersPermittedToReturnTowerTroops.Contains(AppModel.UserId));
                var newUnitsList = new List<TroopInSectorItemContext>();
                // Low-rank members get no general categories, so their list holds only allied unit
                // groups.
                if (!_isLowRang)
                    newUnitsList = EmitterUnitsHelper.GetGeneralTroopsCategories(user, location).ToList();
                newUnitsList.AddRange(CreateAllyUnitsContexts(user, location));
                // Returning here skips both the list update and the totals when nothing counts as
                // different; see HasAnyUnitsListsDifferences for what is compared.
                if (!HasAnyUnitsListsDifferences(newUnitsList)) return;
                UnitsList.Set(newUnitsList);
                RefreshParameters(user, _isLowRang ? EmitterUnitsHelper.GetYoursAllyUnits(location) : EmitterUnitsHelper.GetAllAllyUnits(location));
            }
        }

        private IEnumerable<TroopInSectorItemContext> CreateAllyUnitsContexts(UserReadContext user, Location location)
        {
            var unitsContexts = new List<TroopInSectorItemContext>();
            var yoursAllyUnits = EmitterUnitsHelper.GetYoursAllyUnits(location);
            var allyUnits = EmitterUnitsHelper.GetAllyUnits(location);
            // The return button shows only when the player has own allied units here. Those groups
            // come first in the list, followed by the other allied groups for higher ranks.
            var anyYoursAlly = yoursAllyUnits.AotAny();
            ReturnTroopsButtonIsVisible.Set(anyYoursAlly);
            if (anyYoursAlly) unitsContexts.AddRange(EmitterUnitsHelper.CreateAllyUnitsContext(user, yoursAllyUnits, _locationId));
            if (!_isLowRang) unitsContexts.AddRange(EmitterUnitsHelper.CreateAllyUnitsContext(user, allyUnits, _locationId));
            return unitsContexts;
        }

        public void RefreshParameters(UserReadContext user, List<Unit> units)
        {
            var parametres = user.EntityEffects.CalculateTroopsPower(units);
            TotalAttack.Set(parametres[TroopsKindId.Attacking]);
            TotalDefense.Set(parametres[TroopsKindId.Defensive]);
            TotalIntelligence.Set(parametres[TroopsKindId.Recon]);
            ResourceCapacity.Set(TroopsParametersHelper.GetTotalResCapacityByUnitsList(user, units));
        }

        /// <summary>
        /// Compares by position, first the count and then each item's TroopsAmount. Example: old
        /// [10, 5] against new [10, 6] differs at index 1. New [10, 5] with other unit kinds counts
        /// as equal, so the list and totals stay as they are.
        /// </summary>
        private bool HasAnyUnitsListsDifferences(IList<TroopInSectorItemContext> newUnitsList)
        {
            if (UnitsList.Count != newUnitsList.Count) return true;
            for (var i = 0; i < UnitsList.Count; i++)
                if (!UnitsList[i].TroopsAmount.Value.Equals(newUnitsList[i].TroopsAmount.Value)) return true;
            return false;
        }

        public void OnReinforsmentClick()
        {
            // Passes the negated absolute location id, so the argument is never positive whatever
            // the sign of the stored id.
            Assets.Views.Base.Forms.SendTroopsForm.ForwardSending(-System.Math.Abs(_locationId), TroopsOrderId.Reinforcement, null);
        }

        public void OnReturnClick()
        {
            Assets.Views.Base.Forms.SendTroopsForm.ReturnFromTarget(-System.Math.Abs(_locationId));
        }
    }
}
