namespace Assets.Model.Base.Gameplay.Locations.Wonder
{
    /// <summary>
    /// Состояния чуда света
    /// </summary>
    public enum WonderState
    {
        /// <summary>
        /// Normal is 0, the default of an unset state.
        /// </summary>
        Normal = 0, //обычное чудо
        Siege = 1, //осаждаемое чудо
        Tournament = 2
    }
}
