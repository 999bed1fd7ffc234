/*
 * Maps each warning kind that a user interaction can raise to localized text, in a short form and
 * a full form. The constructor only stores the caller's list, so the result shares that list and
 * does not copy it. Both static lookups read the current localizer and static data on every call
 * instead of caching anything.
 */
using System.Collections.Generic;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay.Static;

namespace Assets.Model.Base.Gameplay.UserInteractions {
    public class UserInteractionsWarningResult {
        public List<WarningType> Warnings;

        /// <summary>
        /// Keeps the given reference as it is; a null list is stored as null.
        /// </summary>
        public UserInteractionsWarningResult(List<WarningType> warnings) {
            Warnings = warnings;
        }

        public enum WarningType {
            RobberiesLimit,
            RobberiesResourcesLimit,
            UsingNoviceShield,
            UsingPeaceShield,
            TargetUsingPeaceShield
        }

        /// <summary>
        /// Each case passes a key to the localizer. The robberies-resources case also passes the
        /// user resources flow limit, read from the current static data when called. A value
        /// outside the declared members, such as a cast integer, falls to default and yields null,
        /// so callers must handle null.
        /// </summary>
        public static string GetWarningTextShort(WarningType warningType) {
            switch (warningType) {
                case WarningType.RobberiesLimit:
                    return Localizer.Instance.Localize("forms-FormChooseTroops-limit_of_robberies_reached_short");
                case WarningType.RobberiesResourcesLimit:
                    return Localizer.Instance.Localize("forms-formChoseTroops_limit_reached_short", StaticData.Current.KnownUsersData.UserResourcesFlowLimit);
                case WarningType.UsingNoviceShield:
                    return Localizer.Instance.Localize("form-formCommandCenter_tabSendTroops_attack_warning_short");
                case WarningType.UsingPeaceShield:
                    return Localizer.Instance.Localize("attackValidator_userUnderPeaceShield_message_short");
                case WarningType.TargetUsingPeaceShield:
                    return Localizer.Instance.Localize("attackValidator_targetUserUnderPeaceShield_message_short");
                default:
                    return null;
            }
        }

        /// <summary>
        /// Mirrors the short lookup case for case, using the keys without the short suffix. Keep
        /// both switches in step when adding a warning kind.
        /// </summary>
        public static string GetWarningTextFull(WarningType warningType) {
            switch (warningType) {
                case WarningType.RobberiesLimit:
                    return Localizer.Instance.Localize("forms-FormChooseTroops-limit_of_robberies_reached");
                case WarningType.RobberiesResourcesLimit:
                    return Localizer.Instance.Localize("forms-formChoseTroops_limit_reached", StaticData.Current.KnownUsersData.UserResourcesFlowLimit);
                case WarningType.UsingNoviceShield:
                    return Localizer.Instance.Localize("form-formCommandCenter_tabSendTroops_attack_warning");
                case WarningType.UsingPeaceShield:
                    return Localizer.Instance.Localize("attackValidator_userUnderPeaceShield_message");
                case WarningType.TargetUsingPeaceShield:
                    return Localizer.Instance.Localize("attackValidator_targetUserUnderPeaceShield_message");
                default:
                    return null;
            }
        }
    }
}
