/*
 * Rating types numbered 1 to 16 with gaps, plus -1.
 */
namespace Assets.Model.Base.Gameplay.Ratings {
    public enum RatingType {
        /// <summary>
        /// Three members share -1, so they are indistinguishable at runtime and ToString on -1 may
        /// give any of their names.
        /// </summary>
        GlobalMissionPersonal = -1,
        UserAttacker = 1,
        UserDefender = 2,
        UserRobber = 3,
        UserOccupant = 4,
        UserRaids = 5,
        UserOccupantResources = 6,
        UserPvPAllTime = 7,
        AllianceLevel = 10,
        AllianceTerritory = 11,
        AllianceChallenges = 12,
        AllianceWars = -1,
        AllianceInfluence = -1,
        AlliancePureTerritory = 15,
        GlobalMission = 13,
        GlobalMissionAlliance = 14,
        GuildHelpPoints = 16,
    }
}
