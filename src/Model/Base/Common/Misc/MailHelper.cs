/*
 * Pulls adviser reports from the user's messages and narrows them by a report-type filter. Each
 * filter enum is paired with a string array of localization keys whose entries line up with the
 * enum values by position. Military and scientific reports are narrowed by battle result or
 * message body, while trade and diplomacy reports come back whole whatever filter is passed.
 * ContainsReinforcementReport scans all messages, not just adviser reports.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Model.Base.Common.Localization;
using Assets.Model.Base.Gameplay;
using Assets.Model.Base.Gameplay.Messages.Data;
using Assets.Model.Base.Gameplay.Static;
using Assets.ViewModel.Base.Forms.Advisers.AdvisersReportsItems;
namespace Assets.Model.Base.Common.Misc
{
    public static class MailHelper
    {
        public enum MilitaryReportsTypes
        {
            All,
            Robbery,
            Intelligence,
            Reinforcement,
            InSector,
            InLocation,
            InRaidLocation,
            InEmmiter
        }

        /// <summary>
        /// Holds eight keys, one per MilitaryReportsTypes value in the same order, so index 2 is
        /// the intelligence key for Intelligence.
        /// </summary>
        public static string[] MilitaryFilters = new[]
        {
            "forms-mailForm-militaryFilter-all",
            "forms-mailForm-militaryFilter-robbery",
            "forms-mailForm-militaryFilter-intelligence",
            "forms-mailForm-militaryFilter-reinforcement",
            "forms-mailForm-militaryFilter-inSector",
            "forms-mailForm-militaryFilter-inLocation",
            "forms-mailForm-militaryFilter-inRaidLocation",
            "forms-mailForm-militaryFilter-inEmmiter"
        };

        public enum ScientificReportsTypes
        {
            All,
            Drawings,
            Technologies,
            RaidLocations
        }

        /// <summary>
        /// The All entry reuses the military all key, as do the All entries of DiplomacyFilters and
        /// TradeFilters.
        /// </summary>
        public static string[] ScientificFilters = new[]
        {
            "forms-mailForm-militaryFilter-all",
            "forms-mailForm-scientificFilter-drawings",
            "forms-mailForm-scientificFilter-technologies",
            "forms-mailForm-scientificFilter-raidLocations"
        };

        public enum DiplomacyReportsTypes
        {
            All,
            Alliance
        }

        public static string[] DiplomacyFilters = new[]
        {
            "forms-mailForm-militaryFilter-all",
            "forms-mailForm-socialFilter-alliance"
        };

        public enum TradeReportsTypes
        {
            All,
            Caravans
        }

        public static string[] TradeFilters = new[]
        {
            "forms-mailForm-militaryFilter-all",
            "forms-mailForm-socialFilter-caravan"
        };

        private const int TargetTechId = 1176;

        public static IEnumerable<Message> GetMilitaryReports(UserReadContext user, MilitaryReportsTypes type)
        {
            var reports = user.Messages.GetAdviserReports(AdviserTypeId.Military);

            // Each case returns a deferred Where over the same report sequence; All, and any value
            // without a case, fall to the default and get every military report.
            switch (type)
            {
                case MilitaryReportsTypes.Robbery:
                    return reports.Where(r => AdvisersReportHelper.IsRobbery(r.Body.BattleResult));
                case MilitaryReportsTypes.Intelligence:
                    return reports.Where(r => AdvisersReportHelper.IsIntelligence(r.Body.BattleResult));
                case MilitaryReportsTypes.Reinforcement:
                    // Reinforcement covers both troops sent back and reinforcements that arrived.
                    return reports.Where(r => r.Body.TypeId == MessageTypeId.TroopsSentBack || r.Body.TypeId == MessageTypeId.ReinforcmentArrived);
                case MilitaryReportsTypes.InSector:
                    return reports.Where(r => AdvisersReportHelper.IsUserSector(r.Body.BattleResult));
                case MilitaryReportsTypes.InLocation:
                    // Unlike the other cases, this check receives the whole body rather than just
                    // its battle result.
                    return reports.Where(r => AdvisersReportHelper.IsMineLocation(r.Body));
                case MilitaryReportsTypes.InRaidLocation:
                    return reports.Where(r => AdvisersReportHelper.IsRaidLocation(r.Body.BattleResult));
                case MilitaryReportsTypes.InEmmiter:
                    return reports.Where(r => AdvisersReportHelper.IsTowerLocation(r.Body.BattleResult));
                default:
                    return reports;
            }
        }

        public static IEnumerable<Message> GetTradeReports(UserReadContext user, TradeReportsTypes type)
        {
            // The type argument does not affect the result.
            return user.Messages.GetAdviserReports(AdviserTypeId.Trade);
        }

        public static IEnumerable<Message> GetDiplomacyReports(UserReadContext user, DiplomacyReportsTypes type)
        {
            return user.Messages.GetAdviserReports(AdviserTypeId.Diplomatic);
        }

        public static IEnumerable<Message> GetScientificReports(UserReadContext user, ScientificReportsTypes type)
        {
            // ToList takes a snapshot, so later additions or removals in the underlying messages
            // do not show in the filtered result.
            var messages = user.Messages.GetAdviserReports(AdviserTypeId.Scientific).ToList();
            switch (type)
            {
                // Messages without a body are dropped by every narrowing case but kept by the
                // default.
                case ScientificReportsTypes.Drawings:
                    return messages.Where(r => r.Body != null && r.Body.DrawingPart != null);
                case ScientificReportsTypes.Technologies:
                    return messages.Where(r => r.Body != null && r.Body.TechnologyId != null);
                case ScientificReportsTypes.RaidLocations:
                    return messages.Where(r => r.Body != null && r.Body.RaidLocationId != null);
                default:
                    return messages;
            }
        }

        public static bool ContainsReinforcementReport(UserReadContext user)
        {
            // FirstOrDefault gives default(Message) when nothing matches, so the comparison
            // answers whether any arrived-reinforcement message has a sender id of 0.
            return user.Messages.Messages.FirstOrDefault(m => m.Body.TypeId == MessageTypeId.ReinforcmentArrived
                                                              && m.Body.UserIdFrom == 0 && m.Body.UserIdFrom != null) != default(Message);
        }
    }
}
