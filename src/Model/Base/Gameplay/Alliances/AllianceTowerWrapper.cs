/*
 * Exposes an alliance's tower data: troop stats per tower and user, occupied territory, occupied
 * tower ids and members allowed to return tower troops. Read-only accessors return zero, empty
 * collections or read-only wrappers when data is absent. The writable subclass hides two members
 * with setters that store into the tower data. InitImpl must bind GameData before use, and
 * ResetImpl unbinds it.
 */
namespace Assets.Model.Base.Gameplay.Alliances
{
    using System.Collections.Generic;
    using System.Linq;

    using Assets.Model.Base.Gameplay.Alliances.Data;

    public abstract class AllianceTowerWrapperReadOnly : IAllianceWrapper
    {
        protected AllianceGameData GameData;

        public void InitImpl(UserAllianceData userAlliance, Alliance alliance)
        {
            GameData = alliance.GameData.MustBeUpdatable();
        }

        /// <summary>
        /// Properties read GameData, so they need InitImpl again after this.
        /// </summary>
        public void ResetImpl()
        {
            GameData = null;
        }

        #region TowerData

        public Dictionary<long, Dictionary<long, AllianceUserTroopsStats>> TowerUserTroopsStats
        {
            // Returns a new empty dictionary when there is no data; changes made to that instance
            // are not stored anywhere.
            get { return GameData.TowerData != null && GameData.TowerData.TowerUserTroopsStats != null ? GameData.TowerData.TowerUserTroopsStats : new Dictionary<long, Dictionary<long, AllianceUserTroopsStats>>(); }
        }

        public double OccupiedTeritory
        {
            get { return GameData.TowerData == null ? 0d : GameData.TowerData.OccupiedTeritory; }
        }

        public double OccupiedTeritoryPure
        {
            get { return GameData.TowerData == null ? 0d : GameData.TowerData.OccupiedTeritoryPure; }
        }

        public IEnumerable<long> MembersPermittedToReturnTowerTroops
        {
            get
            {
                return GameData.TowerData == null ? Enumerable.Empty<long>() : GetCollection(GameData.TowerData.MembersPermittedToReturnTowerTroops);
            }
        }

        public IEnumerable<long> OccupiedTowerIds
        {
            get
            {
                return GameData.TowerData == null ? Enumerable.Empty<long>() : GetCollection(GameData.TowerData.OccupiedTowerIds);
            }
        }

        private IEnumerable<T> GetCollection<T>(List<T> collection)
        {
            // AsReadOnly wraps the live list, so later changes to it show through, but callers
            // cannot modify it through the wrapper.
            return collection != null ? collection.AsReadOnly() : Enumerable.Empty<T>();
        }

        #endregion
    }

    public class AllianceTowerWrapper : AllianceTowerWrapperReadOnly
    {
        /// <summary>
        /// 'new' hides the read-only member, so code holding an AllianceTowerWrapperReadOnly
        /// reference still gets the read-only version.
        /// </summary>
        public new List<long> MembersPermittedToReturnTowerTroops
        {
            // Returns the stored list itself, which callers can modify in place.
            get { return GameData.TowerData.MembersPermittedToReturnTowerTroops; }
            set
            {
                // Creates the tower data on the first write.
                if (GameData.TowerData == null)
                {
                    GameData.TowerData = new AllianceTowerData();
                }

                GameData.TowerData.MembersPermittedToReturnTowerTroops = value;
            }
        }

        public new Dictionary<long, Dictionary<long, AllianceUserTroopsStats>> TowerUserTroopsStats
        {
            get { return base.TowerUserTroopsStats; }
            set
            {
                // Unlike the member list setter, this one doesn't create tower data; with none
                // present the value is discarded.
                if (GameData.TowerData == null)
                {
                    return;
                }

                GameData.TowerData.TowerUserTroopsStats = value;
            }
        }
    }
}
