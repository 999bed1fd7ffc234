/*
 * Holds the display rules for troop info and troop sending screens: visibility flags, owner labels
 * and the texts shown when a troop list or battle report is empty. The answers come from the
 * active filter category, the unit owner or target id and the current user id in AppModel. Methods
 * are independent, except that the empty-list text may delegate to TroopsLocalizationHelper.
 * Results are either localized strings or, in GetTroopslistEmptyText, raw localization keys.
 */
namespace Assets.Model.Base.Common.Misc
{
    using System.Collections.Generic;
    using Assets.Model.Base.Common.Localization;
    using Assets.Model.Base.Gameplay;
    using Assets.Model.Base.Gameplay.Common.SceneObjectTypes;
    using Assets.Model.Base.Gameplay.Common.SceneObjectTypes.Info;
    using Assets.Model.Base.Gameplay.Map;
    using Assets.Model.Base.Gameplay.Static;
    using Assets.Model.Base.Gameplay.Troops;
    using Assets.ViewModel.Base.Controls;
    using Assets.ViewModel.Base.Forms.TroopsInfo.TroopsClassification;

    public static class TroopsInfoHelper
    {
        /// <summary>
        /// True for the None, ThisUserAll, Moving and AllUnitsInEmitter categories whatever the
        /// owner. For other categories it is true when the owner is null, is 0 or is the current
        /// user. AllyUnit with any other owner is also allowed, so among the listed categories only
        /// a foreign owner under some other category yields false.
        /// </summary>
        public static bool CheckIfUnitCompoundCanBeChanged(TroopsFilterCategories filterCategory, long? unitOwnerId)
        {
            return filterCategory == TroopsFilterCategories.None || filterCategory == TroopsFilterCategories.ThisUserAll || filterCategory == TroopsFilterCategories.Moving ||
                   unitOwnerId == null || (unitOwnerId == 0 && unitOwnerId != null) || (unitOwnerId == AppModel.UserId && unitOwnerId != null) ||
                   filterCategory == TroopsFilterCategories.AllUnitsInEmitter || (filterCategory == TroopsFilterCategories.AllyUnit && unitOwnerId != null && unitOwnerId != 0);
        }

        /// <summary>
        /// Shown for the bunker category, or for any unit whose target id is negative, which is the
        /// location form used for emitter targets.
        /// </summary>
        public static bool GetSendButtonVisibility(TroopsFilterCategories filterCategory, long? unitTargetId)
        {
            return filterCategory == TroopsFilterCategories.ThisUserInBunker || (unitTargetId != null && unitTargetId.Value < 0);
        }

        public static bool CheckTroopsFilterEqualityToBunker(TroopsFilterCategories filterCategory, TroopsOrderId orderId)
        {
            return orderId == TroopsOrderId.Bunker || filterCategory == TroopsFilterCategories.ThisUserInBunker;
        }

        /// <summary>
        /// Returns false only when the category is ThisUserInBunker and the user has no troops in
        /// this sector under the Bunker order. Every other category returns true. The bunker query
        /// runs whatever the category.
        /// </summary>
        public static bool CheckIfBunkerIsEmpty(UserReadContext user, TroopsFilterCategories filterCategory)
        {
            var bunkerCount = user.Units.GetUnits(UnitFilterTypeId.Troops, UnitFilterStateId.InThisSector, UnitFilterOwnerId.ThisUser, TroopsOrderId.Bunker).Count;
            return filterCategory != TroopsFilterCategories.ThisUserInBunker || bunkerCount != 0;
        }

        public static bool GetTroopsInfoHeaderVisibility(TroopsFilterCategories filterCategory)
        {
            return filterCategory == TroopsFilterCategories.ThisUserInBunker || filterCategory == TroopsFilterCategories.AllyUnit ||
                   filterCategory == TroopsFilterCategories.AllyUnitInEmitter || filterCategory == TroopsFilterCategories.ThisUserInOtherSector ||
                   filterCategory == TroopsFilterCategories.Moving;
        }

        public static string SetOwnerText(long? userId)
        {
            if (userId == null)
            {
                return string.Empty;
            }

            // A null id never reaches this point. Any id other than the current user's is labelled
            // as an alien unit.
            var ownerTextKey = userId == AppModel.UserId && userId != null ? "forms-troopsInfo-yoursUnit" : "forms-troopsInfo-alienUnit";
            return string.Format("({0})", Localizer.Instance.Localize(ownerTextKey));
        }

        /// <summary>
        /// Checks run in order. All four inputs null gives "no army data". An empty total together
        /// with an empty initial hero squad gives "no intelligence" or "no army". "No loss"
        /// requires both loss sets to be non-null and empty. With no loss and no total or initial
        /// hero squad, the text is the peace-shield sector message if the shield is on, otherwise
        /// "no losses". With no loss, known totals and the shield on, the text is "you were under
        /// peace shield". Everything else falls through to "no army".
        /// </summary>
        public static string GetBattleResultEmptyText(Troops total, Troops looses, bool isIntelligence, bool? isProtectiveShieldActive, Troops heroSquadTroopsInitial, Troops heroSquadTroopsLosses)
        {
            if (total == null && looses == null && heroSquadTroopsInitial == null && heroSquadTroopsLosses == null)
            {
                return Localizer.Instance.Localize("forms-formAdvisers_messages_messageUserTroopsInfo_no_army_data");
            }

            if (total != null && total.IsEmpty && heroSquadTroopsInitial != null && heroSquadTroopsInitial.IsEmpty)
            {
                return Localizer.Instance.Localize(isIntelligence ? "forms-formAdvisers_messages_messageUserTroopsInfo_no_intelligence" : "forms-formAdvisers_messages_messageUserTroopsInfo_no_army");
            }

            var isEmptyLoss = (looses != null && looses.IsEmpty);
            var isEmptyHeroLoss = (heroSquadTroopsLosses != null && heroSquadTroopsLosses.IsEmpty);
            var isNoLoss = isEmptyLoss && isEmptyHeroLoss;

            if (isNoLoss)
            {
                if (total == null && heroSquadTroopsInitial == null)
                {
                    return isProtectiveShieldActive != null && isProtectiveShieldActive.Value
                               ? Localizer.Instance.Localize("forms-formAdvisers_messages_messageUserTroopsInfo_sectorUnderPeaceShield")
                               : Localizer.Instance.Localize("forms-formAdvisers_messages_messageUserTroopsInfo_no_losses");
                }
            }

            if (isProtectiveShieldActive != null && isProtectiveShieldActive.Value && isNoLoss)
            {
                return Localizer.Instance.Localize("forms-formAdvisers_messages_messageUserTroopsInfo_youWasUnderPeaceShield");
            }

            return Localizer.Instance.Localize("forms-formAdvisers_messages_messageUserTroopsInfo_no_army");
        }

        /// <summary>
        /// Non-selectable lists, or a null filter, use the shared empty-list text. Selectable lists
        /// return a localization key, not localized text, chosen by whether the filter is the
        /// bunker and whether the list is for intelligence troops.
        /// </summary>
        public static string GetTroopslistEmptyText(TroopsUsageType troopsUsageType, TroopsFilterCategories? filter, bool isIntelligence)
        {
            if (troopsUsageType != TroopsUsageType.Selectable || filter == null)
            {
                return TroopsLocalizationHelper.GetEmptyListText(filter);
            }

            if (filter.Value != TroopsFilterCategories.ThisUserInBunker)
            {
                return isIntelligence ? "forms-commandCenter-no_intelligence" : "forms-troopsSending-empty";
            }

            return isIntelligence ? "forms-troopsSending-noIntelligenceTroopsInBunkerToSend" : "forms-troopsSending-noTroopsInBunkerToSend";
        }

        public static string GetBunkerTroopslistEmptyText(bool isIntelligence)
        {
            return isIntelligence ? Localizer.Instance.Localize("forms-troopsSending-noIntelligenceTroopsInBunkerToSend") : Localizer.Instance.Localize("forms-troopsSending-noTroopsInBunkerToSend");
        }

        /// <summary>
        /// Null or empty troops give false. Non-troop types in the set are ignored, so the result
        /// is true only when every troop type present belongs to the Robots group.
        /// </summary>
        public static bool CheckTroopsIsOnlyRobots(Troops troops)
        {
            if (troops == null || troops.IsEmpty)
            {
                return false;
            }

            foreach (var typeId in troops.CountByType.Keys)
            {
                var type = StaticData.GetObjectType(typeId);

                if (type.IsTroop && type.TroopsInfo.GroupId != TroopsGroupId.Robots)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Copies the group-level parameters from data and adds the given troops and kind, so a
        /// kind context inherits the group's usage, owner type and bunker troops.
        /// </summary>
        public static TroopsKindIdContext.Params GetTroopKindIdParams(Dictionary<SceneObjectType, TroopsCount> troops, TroopsKindId kindId, TroopsGroupIdContext.Params data)
        {
            return new TroopsKindIdContext.Params()
                   {
                       Troops = troops,
                       KindId = kindId,
                       GroupId = data.GroupId,
                       TroopsUsageType = data.TroopsUsageType,
                       TroopsOwnerType = data.TroopsOwnerType,
                       BunkerTroops = data.BunkerTroops,
                    };
        }
    }
}
