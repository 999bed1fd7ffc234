namespace Assets.Model.Base.Gameplay.Alliances.Data
{
    /// <summary>
    ///     Описывает типы звания члена альянса
    /// </summary>
    public enum AllianceMemberRankId
    {
        /// <summary>
        /// Values grow as rank falls, from Leader at 10 to Trainee at 90; Invited at 1000 sits
        /// apart from the real ranks.
        /// </summary>
        Leader = 10,
        Deputy = 20,
        Procurator = 30,
        Elite = 40,
        Diplomat = 45,
        Attacker = 50,
        Intelligence = 55,
        Defender = 60,
        Staff = 70,
        Recruit = 80,
        Trainee = 90,
        Invited = 1000,

        /// <summary>
        /// Other names the callers give the same ranks: None and Nobody stand for no rank, Unknown
        /// and NonRegisteredRank for the first value past the members' ranks.
        /// </summary>
        None = 0,
        Nobody = None,
        ViceLeader = Deputy,
        Master = Procurator,
        MangamentMaster = Elite,
        Elder = Attacker,
        Guardian = Defender,
        Newbie = Trainee,
        Unknown = Invited,
        NonRegisteredRank = Invited
    }
}
