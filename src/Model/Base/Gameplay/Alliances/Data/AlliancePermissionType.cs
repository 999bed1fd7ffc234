using System;

namespace Assets.Model.Base.Gameplay.Alliances.Data
{
    /// <summary>
    /// Описывает уровень доступа к общественной работе
    /// </summary>
    [Flags]
    public enum AlliancePermissionType
    {
        /// <summary>
        /// Each permission is its own bit, so a member's rights combine with bitwise OR and are
        /// tested with HasFlag.
        /// </summary>
        None = 0,
        Diplomatic = 1,
        Statistics = 2,
        Antigen = 4,
        AllianceBoard = 8,
        
        /// <summary>
        /// All has to be widened whenever a new permission bit is added.
        /// </summary>
        All = Diplomatic | Statistics | Antigen | AllianceBoard,
    }
}
