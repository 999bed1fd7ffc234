namespace Assets.Model.Base.Gameplay.Troops {
    /// <summary>
    /// Defines all possible troops orders.
    /// </summary>
    public enum TroopsOrderId {

        /// <summary>
        /// All and None share -1, so they compare equal and a value of -1 gives back whichever name
        /// the runtime picks when turned into text.
        /// </summary>
        All = -1,
        None = -1,

        /// <summary>
        /// Values are explicit and leave gaps at 0, 1, 8 and 12 to 19.
        /// </summary>
        Robbery = 2,

        Occupation = 3,
        Intelligence = 4,
        Reinforcement = 5,
        Liberation = 6,
        Bunker = 7,
        Return = 9,
        TroopsReview = 10,
        HeroSquadReview = 11,

        /// <summary>
        /// Missile and later orders start at 20 and 30, apart from the troop orders below 20.
        /// </summary>
        MissileStrike1 = 20,

        MonsterAttack = 21,
        BattleReportHeroSquadReview = 30,

        /// <summary>
        /// Orders against a raid location: attacking it or defending it.
        /// </summary>
        AttackRaid = 12,
        Defense = 13,

        /// <summary>
        /// Other names of the raid and review orders.
        /// </summary>
        ToRaidLocationAttack = AttackRaid,
        ToRaidLocationDefence = Defense,
        Review = TroopsReview
    }
}
