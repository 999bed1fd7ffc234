namespace Assets.Model.Base.Gameplay.Units {
    /// <summary>
    /// Defines all possible object types.
    /// </summary>
    public enum MapObjectTypeId {
        /// <summary>
        /// UserOrLocation is 0, so a default-initialised field reads as a user or location.
        /// </summary>
        UserOrLocation = 0,
        RaidLocation = 1,
        Emitter = 2,
        Alliance = 3,
        Wonder = 4,

        /// <summary>
        /// Other names: a user's sector is a user or location target, a tower is an emitter.
        /// </summary>
        User = UserOrLocation,
        UserBase = UserOrLocation,
        Village = UserOrLocation,
        UnitLocation = Emitter
    }
}
