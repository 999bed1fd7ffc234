namespace Assets.Model.Base.Gameplay.Troops {
    /// <summary>
    /// Defines all possible troops groups.
    /// </summary>
    public enum TroopsQueueTypeId {
        /// <summary>
        /// None is 0 and the groups after it follow implicitly, so Infantry is 1 and Biochips is 5.
        /// </summary>
        None = 0,

        Infantry,

        Artillery,

        Armoured,

        Aerospace,

        Biochips
    }
}
