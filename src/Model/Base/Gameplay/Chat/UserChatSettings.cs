/*
 * Per-user on/off switches for which kinds of events appear in the radio and alliance chats,
 * stored under two-letter JSON keys, with a typed Clone that copies them.
 */
using System;
using Json;

namespace Assets.Model.Base.Gameplay.Chat {
    public class UserChatSettings : ICloneable
    {
        /// <summary>
        /// Radio switches default to off except RadioMinesAdded; every alliance switch defaults to
        /// on, so a fresh object starts that way.
        /// </summary>
        [Json("rd")]
        public bool RadioDiplomaticRelations;
        [Json("rt")]
        public bool RadioTowerActions;
        [Json("rc")]
        public bool RadioAchievements;
        [Json("rr")]
        public bool RadioWeeklyRatings;
        [Json("ra")]
        public bool RadioTowersAdded;

        [Json("ad")]
        public bool AllianceDiplomaticRelations = true;
        [Json("at")]
        public bool AllianceTowerActions = true;
        [Json("ac")]
        public bool AllianceAchievements = true;
        [Json("ar")]
        public bool AllianceWeeklyRatings = true;
        [Json("am")]
        public bool AllianceMinesAdded = true;
        [Json("aa")]
        public bool AllianceTowersAdded = true;
        [Json("rm")]
        public bool RadioMinesAdded = true;

        /// <summary>
        /// The interface method forwards to the typed Clone, so both give the same copy.
        /// </summary>
        object ICloneable.Clone()
        {
            return Clone();
        }

        public UserChatSettings Clone()
        {
            // Copies all twelve switches by hand; a new switch must be added here too, or clones
            // reset it to its default.
            return new UserChatSettings
            {
                AllianceDiplomaticRelations = AllianceDiplomaticRelations,
                AllianceTowerActions = AllianceTowerActions,
                AllianceAchievements = AllianceAchievements,
                AllianceWeeklyRatings = AllianceWeeklyRatings,
                AllianceMinesAdded = AllianceMinesAdded,
                AllianceTowersAdded = AllianceTowersAdded,

                RadioDiplomaticRelations = RadioDiplomaticRelations,
                RadioTowerActions = RadioTowerActions,
                RadioAchievements = RadioAchievements,
                RadioWeeklyRatings = RadioWeeklyRatings,
                RadioMinesAdded = RadioMinesAdded,
                RadioTowersAdded = RadioTowersAdded
            };
        }
    }
}
