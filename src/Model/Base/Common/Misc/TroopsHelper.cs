/*
 * Counts a user's troops and looks up troop power and upgrade technologies, reading shared static
 * type data through StaticData and per-user state through UserReadContext. The counting overloads
 * add the bunker figures from TroopsFilterHelper to a second troop total. The technology lookups
 * first map a mutant troop type to its regular type with GetRegularTroopIfCurrentMuntant. They
 * then use the regular type's id as the key into StaticData.Current.TroopsUpgradeTechnologiesIds.
 * A mutant and its regular form therefore share one upgrade technology and one level.
 */
namespace Assets.Model.Base.Common.Misc
{
    using System;
    using System.Collections.Generic;
    using Assets.Model.Base.Common.Localization;
    using Assets.Model.Base.Gameplay;
    using Assets.Model.Base.Gameplay.Alliances;
    using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
    using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
    using Assets.Model.Base.Gameplay.Common.SceneObjects;
    using Assets.Model.Base.Gameplay.Map;
    using Assets.Model.Base.Gameplay.Static;
    using Assets.Model.Base.Gameplay.Troops;
    using Assets.Model.Base.Gameplay.Units;

    public static class TroopsHelper
    {
        /// <summary>
        /// Adds the user's own CountByType entry for this type id to the ThisUserInBunker filter
        /// entry for the same id. A missing key counts as 0, so an unknown id returns 0. The long
        /// sum is cast to int on return.
        /// </summary>
        public static int GetUserTroopsCountByKindId(UserReadContext user, int id)
        {
            Dictionary<int, long> countByMyOtherTroopsTypes = user.Troops.Get().CountByType;
            Dictionary<int, long> troopsInBunker = TroopsFilterHelper.GetFilteredTroops(user, TroopsFilterCategories.ThisUserInBunker);

            long count = countByMyOtherTroopsTypes.ContainsKey(id)
                ? countByMyOtherTroopsTypes[id]
                : 0;

            count += troopsInBunker.ContainsKey(id)
                ? troopsInBunker[id]
                : 0;

            return (int) count;
        }

        /// <summary>
        /// Sums counts over every troop type whose TroopsInfo.KindId matches kindId. It adds the
        /// ThisUserAll filter result and then the ThisUserInBunker filter result, so a type present
        /// in both is added once from each.
        /// </summary>
        public static long GetUserTroopsCountByKindId(UserReadContext user, TroopsKindId kindId)
        {
            long count = 0;
            Dictionary<int, long> totalTroopsCount = TroopsFilterHelper.GetFilteredTroops(user, TroopsFilterCategories.ThisUserAll);
            Dictionary<int, long> troopInBunker = TroopsFilterHelper.GetFilteredTroops(user, TroopsFilterCategories.ThisUserInBunker);

            foreach (var troopsKeyValuePair in totalTroopsCount)
            {
                int typeId = troopsKeyValuePair.Key;
                SceneObjectType type = StaticData.GetObjectType(typeId);

                // Type ids that static data cannot resolve are skipped, not treated as an error.
                if (type == null || type.TroopsInfo.KindId != kindId)
                {
                    continue;
                }

                count += troopsKeyValuePair.Value;
            }

            foreach (var troopsKeyValuePair in troopInBunker)
            {
                int typeId = troopsKeyValuePair.Key;
                SceneObjectType type = StaticData.GetObjectType(typeId);

                if (type == null || type.TroopsInfo.KindId != kindId)
                {
                    continue;
                }

                count += troopsKeyValuePair.Value;
            }

            return count;
        }

        /// <summary>
        /// Recon kind always scores 1 and ignores the group. The Power kind adds 1 before the group
        /// value. The group then adds 2 for infantry, 4 for armoured, 6 for artillery or 8 for
        /// aerospace, and each "2" group variant scores the same as its base group. For example, a
        /// Power-kind artillery type gives 1 + 6 = 7, and an infantry type of any other non-Recon
        /// kind gives 2.
        /// </summary>
        public static int CalculatePower(SceneObjectType type)
        {
            int power = 0;
            var info = type.TroopsInfo;

            if (info.KindId == TroopsKindId.Recon)
            {
                return 1;
            }

            if (info.KindId == TroopsKindId.Power)
            {
                power++;
            }

            switch (info.GroupId)
            {
                case TroopsGroupId.Infantry:
                case TroopsGroupId.Infantry2:
                    power += 2;
                    break;
                case TroopsGroupId.Artillery:
                case TroopsGroupId.Artillery2:
                    power += 6;
                    break;
                case TroopsGroupId.Armoured:
                case TroopsGroupId.Armoured2:
                    power += 4;
                    break;
                case TroopsGroupId.Aerospace:
                case TroopsGroupId.Aerospace2:
                    power += 8;
                    break;
                default:
                    // Any group not listed here, such as Robots, throws unless the type is Recon
                    // kind.
                    throw new ArgumentOutOfRangeException();
            }

            return power;
        }

        /// <summary>
        /// Returns the static type of the upgrade technology for a troop type, or null when no
        /// technology id is mapped. A mutant type is looked up under its regular type's id.
        /// </summary>
        public static SceneObjectType GetTroopTechType(SceneObjectType unitType)
        {
            int typeId;
            int unitId = unitType.Id;

            SceneObjectType regTroopInfo = GetRegularTroopIfCurrentMuntant(unitType);

            if (regTroopInfo != null)
            {
                unitId = regTroopInfo.Id;
            }

            return StaticData.Current.TroopsUpgradeTechnologiesIds.TryGetValue(unitId, out typeId)
                ? StaticData.GetObjectType(typeId)
                : null;
        }

        /// <summary>
        /// Returns null when ToRegular leaves the id unchanged, meaning the type is already
        /// regular. Otherwise it returns the regular counterpart's static type.
        /// </summary>
        public static SceneObjectType GetRegularTroopIfCurrentMuntant(SceneObjectType unitType)
        {
            SceneObjectType result = null;

            TroopsTypeId unitId = (TroopsTypeId) unitType.Id;
            TroopsTypeId regUnitId = unitId.ToRegular();
            
            if (regUnitId != unitId)
            {
                result = StaticData.GetObjectType((int) regUnitId);
            }
            
            return result;
        }

        public static int? GetTroopTechLevel(UserReadContext user, SceneObjectType unitType)
        {
            var result = GetTroopTech(user, unitType);

            if (result != null)
            {
                return result.Level;
            }

            return null;
        }

        /// <summary>
        /// Resolves the user's own technology object for the troop, again keyed by the regular
        /// type. It returns null when no technology id is mapped, which GetTroopTechLevel passes on
        /// as a null level.
        /// </summary>
        private static SceneObject GetTroopTech(UserReadContext user, SceneObjectType unitType)
        {
            var holder = GetRegularTroopIfCurrentMuntant(unitType) ?? unitType;

            return StaticData.Current.TroopsUpgradeTechnologiesIds.ContainsKey(holder.Id)
                ? user.Technologies[StaticData.Current.TroopsUpgradeTechnologiesIds[holder.Id]]
                : null;
        }
    }
}
