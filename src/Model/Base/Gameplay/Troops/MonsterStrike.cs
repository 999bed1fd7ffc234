/*
 * Describes one group of strikes in a monster attack: its strike type, how many strikes, the
 * damage, a trophy prize and quest bonuses keyed by prototype id. It also maps a strike type to
 * its localized display name.
 */
using Json;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay.LoyalityProgram;
using Assets.Model.Base.Gameplay.LoyalityProgram.Data;

namespace Assets.Model.Base.Gameplay.Troops
{
    public class MonsterStrike
    {
        /// <summary>
        /// Members take the implicit values 0 to 3 in declared order, so reordering them changes
        /// those values.
        /// </summary>
        public enum StrikeTypeId
        {
            Simple,
            Critical,
            Fatal,
            Empty
        };

        [JsonAttribute("tr")]
        public UserPrize Trophy;
        [JsonAttribute("t")]
        public StrikeTypeId StrikeType;
        [JsonAttribute("c")]
        public int StrikesCount;
        [JsonAttribute("d")]
        public int Damage;
        [JsonAttribute("q")]
        public System.Collections.Generic.Dictionary<int, long> QuestBonusByPrototypeId;



        /// <summary>
        /// Looks up a fixed localization key for each type through the Localizer singleton; any
        /// value outside the four members, such as a cast integer, gives an empty string.
        /// </summary>
        public static string GetStrikeNameByType(StrikeTypeId typeId)
        {
            switch (typeId)
            {
                case StrikeTypeId.Simple:
                    return Localizer.Instance.Localize("forms-monsterReport_SimpleStrike");
                case StrikeTypeId.Critical:
                    return Localizer.Instance.Localize("forms-monsterReport_CriticalStrike");
                case StrikeTypeId.Fatal:
                    return Localizer.Instance.Localize("forms-monsterReport_FatalStrike");
                case StrikeTypeId.Empty:
                    return Localizer.Instance.Localize("forms-monsterReport_EmptyStrike");
                default:
                    return string.Empty;
            }
        }
    }
}
