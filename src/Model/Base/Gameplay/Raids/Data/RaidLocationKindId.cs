namespace Assets.Model.Base.Gameplay.Raids.Data {
    public enum RaidLocationKindId {
        Attacking = 0,
        Defensive = 1,
        /// <summary>
        /// Other names the callers give the attacking kind.
        /// </summary>
        Attack = Attacking,
        AlwaysNeutral = Attacking,
    }
}
