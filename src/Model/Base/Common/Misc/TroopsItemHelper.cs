/*
 * Formats troop counts, capacity labels and strategy bonus values for troop item cells, using the
 * localizer for suffixes and labels.
 */
namespace Assets.Model.Base.Common.Misc
{
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using Assets.Model.Base.Common.Localization;
    using Assets.Model.Base.Gameplay;
    using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
    using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
    using Assets.Model.Base.Gameplay.Troops;
    using Assets.ViewModel.Base.Controls;

    public static class TroopsItemHelper
    {
        /// <summary>
        /// Both values unknown gives "???". Only a total gives that number plainly. A loss count
        /// gives "loss/total", with "??" when the total is unknown and each part shortened by
        /// GetTroopsCount.
        /// </summary>
        public static string GetCountString(TroopsCount count)
        {
            if (count.TotalCount == null && count.LooseCount == null)
            {
                return "???";
            }

            if (count.TotalCount != null && count.LooseCount == null)
            {
                return count.TotalCount.Value.ToString(CultureInfo.InvariantCulture);
            }

            return string.Format("{0}/{1}", GetTroopsCount(count.LooseCount.Value), count.TotalCount != null ? GetTroopsCount(count.TotalCount.Value) : "??");
        }

        /// <summary>
        /// Values of 10000 or more are divided by 1000 and given the localized thousand suffix. For
        /// example, 12345 becomes "12.3" plus the suffix and 10000 becomes "10". Smaller values are
        /// printed with the invariant culture.
        /// </summary>
        private static string GetTroopsCount(double count)
        {
            return count >= 10000
                ? string.Format("{0:#.#}{1}", count / 1000, Localizer.Instance.Localize("command-shortening-thousand"))
                : count.ToString(CultureInfo.InvariantCulture);
        }

        public static string GetCapacityText(long currSupportTroopsCount, long maxCapacity)
        {
            var capacityText = Localizer.Instance.Localize("forms-troopsSending-strategyTroop-group");
            return string.Format("[FFF6D4]{0} {1}[-]/{2}", capacityText, currSupportTroopsCount, maxCapacity);
        }

        /// <summary>
        /// Sums the counts of all types, starting from 0. The running total is cast to int after
        /// each addition. An empty group gives 0.
        /// </summary>
        public static long GetSupportGroupCount(Dictionary<int, long> realSupportGroup)
        {
            return System.Linq.Enumerable.Aggregate(realSupportGroup, 0, (current, troop) => (int) (current + troop.Value));
        }

        /// <summary>
        /// A maximum bonus within 0.0001 of zero returns 0 without asking the user's troops for the
        /// current bonus.
        /// </summary>
        public static double GetStrategyBonus(UserReadContext user, Dictionary<int, long> realSupportGroup, SceneObjectType sot, double maxBonus)
        {
            return System.Math.Abs(maxBonus) < 0.0001 ? 0 : user.Troops.GetStrategyCurrentBonus(sot, realSupportGroup);
        }

        public enum TroopType
        {
            Empty,
            Regular,
            Strategy,
            SupportGroup
        }
    }
}
