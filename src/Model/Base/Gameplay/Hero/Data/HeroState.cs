namespace Assets.Model.Base.Gameplay.Hero.Data
{
    /// <summary>
    /// InSector is 0, so an unset state reads as InSector.
    /// </summary>
    public enum HeroState
    {
        /// <summary>
        /// В секторе.
        /// </summary>
        InSector = 0,

        /// <summary>
        /// В бункере.
        /// </summary>
        InBunker,

        /// <summary>
        /// Не в секторе.
        /// </summary>
        OutOfSector,

        /// <summary>
        /// Герой умер.
        /// </summary>
        Dead,

        /// <summary>
        /// Other names: an idle hero is in the sector, a hero in the space office is in the
        /// bunker.
        /// </summary>
        Idle = InSector,
        InSpaceOffice = InBunker
    }
}
