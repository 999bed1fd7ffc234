namespace Assets.Model.Base.Gameplay.Troops {
    /// <summary>
    /// Success is the only member and equals 0, so a default-initialised field already reads as
    /// Success.
    /// </summary>
    public enum RobberyStatus /* These are robbery statuses. */ {
        Success = 0
    }
}
