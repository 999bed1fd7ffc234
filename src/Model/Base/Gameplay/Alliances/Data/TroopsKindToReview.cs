using System;

namespace Assets.Model.Base.Gameplay.Alliances.Data
{
    /// <summary>
    /// Описывает тип войск, подлежащих оценке
    /// </summary>
    [Flags]
    public enum TroopsKindToReview
    {
        /// <summary>
        /// Bit values combine into a set of troop kinds; None is 0, the empty set.
        /// </summary>
        None,
        Attacking = 0x1,
        Defensive = 0x4,
        Recon = 0x8,
    }
}
