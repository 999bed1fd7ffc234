/*
 * Maps troop-form filter categories, order types, form modes and troop group ids to localization
 * key strings, and does arithmetic on troop dictionaries keyed by troop type id and holding unit
 * counts. The title and button methods are pure switches that fall back to a default key.
 * MergeTroops and CalculateCount feed each other: callers merge the sector and bunker squads
 * first, then count the merged result.
 */
using System.Collections.Generic;
using System.Linq;

using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
using Assets.Model.Base.Gameplay.Hero;
using Assets.Model.Base.Gameplay.Troops;
using Assets.Model.Base.Gameplay.Units;
using Assets.ViewModel.Base.Common.Localization;

namespace Assets.ViewModel.Base.Forms.SendTroops
{
    public static class SendTroopsHelper
    {
        /// <summary>
        /// Both "review all" and "review user" categories share one key, as do the two squad and
        /// the two emitter categories; any other category falls to the friendly-troops key.
        /// </summary>
        public static string GetSectorTroopsFrameTitle(TroopsFilterCategories filterCategories)
        {
            switch (filterCategories)
            {
                case TroopsFilterCategories.TroopsReviewAllUnits:
                case TroopsFilterCategories.TroopsReviewUserUnits: 
                    return "forms-sendTroopsForm_blue_frameTitle";
                case TroopsFilterCategories.HeroSquadReview:
                case TroopsFilterCategories.HeroSquadLosses: 
                    return "forms-BattleResultReport_squadLossesTroopsInSquad";
                case TroopsFilterCategories.AllyUnitInEmitter:
                case TroopsFilterCategories.AllUnitsInEmitter:
                    return "forms-sendTroops_TroopsOnEmitter";
                default: 
                    return "form-formCommandCenter_containers_containerMySectorTroops_friendly_troops";
            }
        }

        /// <summary>
        /// The squad review category is grouped with the emitter categories here, not with squad
        /// losses as in the frame title above, so the two methods can't be assumed to pair
        /// one-to-one.
        /// </summary>
        public static string GetSectorTroopsFrameSelectedTitle(TroopsFilterCategories filterCategories)
        {
            switch (filterCategories)
            {
                case TroopsFilterCategories.TroopsReviewAllUnits:
                case TroopsFilterCategories.TroopsReviewUserUnits:
                    return "forms-sendTroopsForm_blue_selectedTitle";
                case TroopsFilterCategories.HeroSquadLosses:
                    return "forms-battleResultForm-losses";
                case TroopsFilterCategories.AllyUnitInEmitter:
                case TroopsFilterCategories.AllUnitsInEmitter:
                case TroopsFilterCategories.HeroSquadReview:
                    return "forms-sendTroops_HeroReview_Totally";
                default:
                    return "forms-formSendTroops-selectedUnits";
            }
        }

        /// <summary>
        /// Squad creation mode overrides the order entirely; otherwise orders not listed, including
        /// a null mode with an unlisted order, yield an empty string rather than a key.
        /// </summary>
        public static string GetOrderTitle(TroopsOrderId orderId, MapObjectTypeId mapObjectType, BaseSTModeConfigurator.ModeType? modeType = null)
        {
            if (modeType.HasValue && modeType == BaseSTModeConfigurator.ModeType.SquadCreation && modeType.HasValue)
                return "form-sendTroops_squadFilling_openingPurposeTitle";

            switch (orderId)
            {
                case TroopsOrderId.Robbery: return "control-chooseTroopsHeader-robbery";
                // Occupation of a raid location is titled as a capture; any other map object type
                // gets the occupation title.
                case TroopsOrderId.Occupation: return mapObjectType == MapObjectTypeId.RaidLocation ? "control-chooseTroopsHeader-capture" : "control-chooseTroopsHeader-occupation";
                case TroopsOrderId.Intelligence: return "control-chooseTroopsHeader-intelligence";
                case TroopsOrderId.Reinforcement: return "control-chooseTroopsHeader-reinforcement";
                case TroopsOrderId.Return: return "forms-formChooseTroops_action_troops_comeback";
                case TroopsOrderId.Liberation: return "controls-occupation-occupationControl_free";
                case TroopsOrderId.MissileStrike1: return "control-chooseTroopsHeader-missileStrike";
                case TroopsOrderId.MonsterAttack: return "control-chooseTroopsHeader-monsterAttack";
            }

            return string.Empty;
        }

        /// <summary>
        /// Unlike GetOrderTitle the mode is required here, and unlisted orders such as
        /// Reinforcement get the generic send key instead of an empty string.
        /// </summary>
        public static string GetSendButtonText(TroopsOrderId orderId, MapObjectTypeId mapObjectType, BaseSTModeConfigurator.ModeType modeType)
        {
            if (modeType == BaseSTModeConfigurator.ModeType.SquadCreation)
                return "form-sendTroops_squadFilling_finishButtonCaption";

            switch (orderId)
            {
                case TroopsOrderId.Robbery: return "forms-formChoseTroops_send_robbery";
                case TroopsOrderId.Occupation: return mapObjectType == MapObjectTypeId.RaidLocation ? "forms-formChoseTroops_send_capture" : "forms-formChoseTroops_send_occupation";
                case TroopsOrderId.Intelligence: return "forms-formChoseTroops_send_intelligence";
                case TroopsOrderId.Return: return "forms-formChoseTroops_send_back";
                case TroopsOrderId.TroopsReview: return "forms-formChoseTroops_troopsReview_btn";
            }

            return "forms-common_send";
        }

        /// <summary>
        /// Each paired group id shares the key of its base group, and any unlisted group falls back
        /// to the infantry key.
        /// </summary>
        public static string GetTroopsGroupTitle(TroopsGroupId groupId)
        {
            switch (groupId)
            {
                case TroopsGroupId.Infantry:
                case TroopsGroupId.Infantry2:
                    return "forms-formChoseTroops_infantry";

                case TroopsGroupId.Artillery:
                case TroopsGroupId.Artillery2:
                    return "forms-formChoseTroops_artillery";

                case TroopsGroupId.Armoured:
                case TroopsGroupId.Armoured2:
                    return "forms-formChoseTroops_armoured";

                case TroopsGroupId.Aerospace:
                case TroopsGroupId.Aerospace2:
                    return "forms-formChoseTroops_aviation";

                case TroopsGroupId.Robots:
                    return "controls-common-troopsList-troopsListControl_eliteDef";

                case TroopsGroupId.Bugs:
                    return "controls-common-troopsList-troopsListControl_bugs";

                case TroopsGroupId.Missile:
                    return "forms-formChoseTroops_missiles";

                case TroopsGroupId.Hero:
                    return "forms-hero_troopGroupId_caption";

                default:
                    return "forms-formChoseTroops_infantry";
            }
        }

        /// <summary>
        /// Returns a new dictionary, so neither input is modified; first must not be null because
        /// ToDictionary is called on it, while a null second just yields a copy of first.
        /// </summary>
        public static Dictionary<int, long> MergeTroops(Dictionary<int, long> first, IDictionary<int, long> second)
        {
            var result = first.ToDictionary(s => s.Key, s => s.Value);
            if (second == null)
                return result;
            
            foreach (var troop in second)
            {
                // Counts for a troop id present in both inputs are added, e.g. first {5:10} and
                // second {5:3, 7:2} give {5:13, 7:2}.
                if (result.ContainsKey(troop.Key))
                    result[troop.Key] += troop.Value;
                else
                    result.Add(troop.Key, troop.Value);
            }

            return result;
        }

        /// <summary>
        /// Sums every count and optionally takes out the entry for the hero troop id, e.g. {100:5,
        /// 9300:1} gives 6, or 5 when excludeHeroTroop is true; a null source counts as 0.
        /// </summary>
        public static int CalculateCount(Dictionary<int, long> source, bool excludeHeroTroop = false)
        {
            if (source == null)
                return 0;

            long sum = 0;
            for (var i = 0; i < source.Count; i++)
                sum += source.ElementAt(i).Value;

            const int heroTroopId = 9300;
            if (excludeHeroTroop && source.ContainsKey(heroTroopId))
                sum -= source[heroTroopId];

            return (int)sum;
        }
    }
}
