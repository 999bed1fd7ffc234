namespace Assets.Model.Base.Gameplay.Units {
    /// <summary>
    /// Defines the view/animation types used by units.
    /// </summary>
    public enum UnitDisplayType {
        /// <summary>
        /// Should be mapped as default.
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// Same as Raid.
        /// </summary>
        Robbery = 1,
        /// <summary>
        /// Values are explicit and consecutive from 0 to 8.
        /// </summary>
        Intelligence = 2,
        Reinforcement = 3,
        Caravan = 4,
        Return = 5,
        Missile = 6,
        /// <summary>
        /// Missile is the normal one
        /// </summary>
        BigMissile = 7,
        MonsterSlayer = 8
    }
}
