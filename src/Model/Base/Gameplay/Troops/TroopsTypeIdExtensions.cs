using System.Collections.Generic;
using Assets.Model.Base.Gameplay.Static;

namespace Assets.Model.Base.Gameplay.Troops
{
    /// <summary>
    /// Families of troop type ids: the regular units, their Gold and Mutant variants, and the
    /// special families. The mappings follow the id layout of TroopsTypeId.
    /// </summary>
    public static class TroopsTypeIdExtensions
    {
        private static readonly Dictionary<TroopsTypeId, TroopsTypeId> GoldByRegular = new Dictionary<TroopsTypeId, TroopsTypeId>();
        private static readonly Dictionary<TroopsTypeId, TroopsTypeId> MutantByRegular = new Dictionary<TroopsTypeId, TroopsTypeId>();
        private static readonly Dictionary<TroopsTypeId, TroopsTypeId> RegularByVariant = new Dictionary<TroopsTypeId, TroopsTypeId>();

        static TroopsTypeIdExtensions()
        {
            // The sixteen first units: Gold is +16, Mutant is +63.
            for (int id = (int)TroopsTypeId.InfantryUnit1; id <= (int)TroopsTypeId.AirUnit4; id++)
            {
                AddGold(id, id + 16);
                AddMutant(id, id + 63);
            }
            // Defensive and special forces infantry: the four Gold variants follow the four units.
            for (int i = 0; i < 4; i++)
            {
                AddGold((int)TroopsTypeId.DefensiveInfantryUnit1 + i, (int)TroopsTypeId.DefensiveInfantryUnit1Gold + i);
                AddMutant((int)TroopsTypeId.DefensiveInfantryUnit1 + i, (int)TroopsTypeId.DefensiveInfantryUnit1Mutant + i);
                AddGold((int)TroopsTypeId.SpecialForcesInfantryUnit1 + i, (int)TroopsTypeId.SpecialForcesInfantryUnit1Gold + i);
                AddMutant((int)TroopsTypeId.SpecialForcesInfantryUnit1 + i, (int)TroopsTypeId.SpecialForcesInfantryUnit1Mutant + i);
                AddGold((int)TroopsTypeId.EarlyIncubatorUnit1 + i, (int)TroopsTypeId.EarlyIncubatorUnit1Gold + i);
            }
            AddGold((int)TroopsTypeId.IncubatorUnit1, (int)TroopsTypeId.IncubatorUnit1Gold);
            AddMutant((int)TroopsTypeId.IncubatorUnit1, (int)TroopsTypeId.IncubatorUnit1Mutant);
            AddGold((int)TroopsTypeId.IncubatorUnit2, (int)TroopsTypeId.IncubatorUnit2Gold);
            AddMutant((int)TroopsTypeId.IncubatorUnit2, (int)TroopsTypeId.IncubatorUnit2Mutant);
            AddGold((int)TroopsTypeId.IncubatorUnit3, (int)TroopsTypeId.IncubatorUnit3Gold);
            AddMutant((int)TroopsTypeId.IncubatorUnit3, (int)TroopsTypeId.IncubatorUnit3Mutant);
            AddGold((int)TroopsTypeId.IncubatorUnit4, (int)TroopsTypeId.IncubatorUnit4Gold);
        }

        private static void AddGold(int regular, int gold)
        {
            GoldByRegular[(TroopsTypeId)regular] = (TroopsTypeId)gold;
            RegularByVariant[(TroopsTypeId)gold] = (TroopsTypeId)regular;
        }

        private static void AddMutant(int regular, int mutant)
        {
            MutantByRegular[(TroopsTypeId)regular] = (TroopsTypeId)mutant;
            RegularByVariant[(TroopsTypeId)mutant] = (TroopsTypeId)regular;
        }

        /// <summary>
        /// The regular unit of a Gold or Mutant variant; any other id is returned as it is.
        /// </summary>
        public static TroopsTypeId ToRegular(this TroopsTypeId id)
        {
            TroopsTypeId regular;
            return RegularByVariant.TryGetValue(id, out regular) ? regular : id;
        }

        /// <summary>
        /// The Gold variant of the unit's regular type, or the id itself when it has none.
        /// </summary>
        public static TroopsTypeId ToGold(this TroopsTypeId id)
        {
            TroopsTypeId gold;
            return GoldByRegular.TryGetValue(id.ToRegular(), out gold) ? gold : id;
        }

        /// <summary>
        /// The Mutant variant of the unit's regular type, or the id itself when it has none.
        /// </summary>
        public static TroopsTypeId ToMutant(this TroopsTypeId id)
        {
            TroopsTypeId mutant;
            return MutantByRegular.TryGetValue(id.ToRegular(), out mutant) ? mutant : id;
        }

        public static bool IsGold(this TroopsTypeId id)
        {
            TroopsTypeId gold;
            return GoldByRegular.TryGetValue(id.ToRegular(), out gold) && gold == id;
        }

        public static bool IsMutant(this TroopsTypeId id)
        {
            TroopsTypeId mutant;
            return MutantByRegular.TryGetValue(id.ToRegular(), out mutant) && mutant == id;
        }

        /// <summary>
        /// The defensive (imperial guard) infantry with its Gold and Mutant variants.
        /// </summary>
        public static bool IsImperial(this TroopsTypeId id)
        {
            var regular = id.ToRegular();
            return regular >= TroopsTypeId.DefensiveInfantryUnit1 && regular <= TroopsTypeId.DefensiveInfantryUnit4;
        }

        public static bool IsSpecialForce(this TroopsTypeId id)
        {
            var regular = id.ToRegular();
            return regular >= TroopsTypeId.SpecialForcesInfantryUnit1 && regular <= TroopsTypeId.SpecialForcesInfantryUnit4
                   || regular == TroopsTypeId.SpecialForcesInfantryUnit5;
        }

        public static bool IsStrategyUnit(this TroopsTypeId id)
        {
            return id >= TroopsTypeId.StrategyUnit1 && id <= TroopsTypeId.StrategyUnit8 || id == TroopsTypeId.StrategyUnit9;
        }

        public static bool IsUpgradableUnit(this TroopsTypeId id)
        {
            return id >= TroopsTypeId.UpgradeableUnit11 && id <= TroopsTypeId.UpgradeableUnit14;
        }

        /// <summary>
        /// Level of an upgradeable unit, from 1 for UpgradeableUnit11 to 4 for UpgradeableUnit14;
        /// 0 for any other unit.
        /// </summary>
        public static int GetUpgradableUnitLevel(this TroopsTypeId id)
        {
            return id.IsUpgradableUnit() ? id - TroopsTypeId.UpgradeableUnit11 + 1 : 0;
        }

        /// <summary>
        /// Shadow units are marked so in the static data.
        /// </summary>
        public static bool IsShadowUnit(this TroopsTypeId id)
        {
            var sot = StaticData.GetObjectType((int)id);
            return sot != null && sot.TroopsInfo != null && sot.TroopsInfo.IsShadow;
        }

        /// <summary>
        /// Mutant, imperial and special force troops take their images from bundles.
        /// </summary>
        public static bool HasBundleImage(this TroopsTypeId id)
        {
            return id.IsMutant() || id.IsImperial() || id.IsSpecialForce();
        }
    }
}
