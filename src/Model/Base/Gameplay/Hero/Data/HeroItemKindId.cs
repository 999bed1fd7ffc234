using System;
namespace Assets.Model.Base.Gameplay.Hero.Data
{
    /// <summary>
    /// Описывает типы костюмов героя.
    /// </summary>
    [Flags]
    public enum HeroItemKindId
    {
        /// <summary>
        /// Each item kind is its own bit, so sets of slots combine with bitwise OR.
        /// </summary>
        Helmet  = 0x01,
        Bag     = 0x02,
        Armor   = 0x04,
        Gloves  = 0x08,

        //не показываемы в локере
        Ammunition  = 0x10,
        /// <summary>
        /// Ammunition and Weapon are listed apart from the four slots above.
        /// </summary>
        Weapon      = 0x20,
    }
}
