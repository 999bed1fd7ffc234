namespace Assets.Model.Base.Gameplay.Raids.Data {
    public enum RaidLocationKindId {
        Attacking = 0,
        Defensive = 1,
    }
}
