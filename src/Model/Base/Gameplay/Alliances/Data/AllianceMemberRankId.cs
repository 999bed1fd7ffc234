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
        Invited = 1000
    }
}
