using System;

namespace Assets.Model.Base.Gameplay.Map
{
    /// <summary>
    /// Фильтр отрядов по владельцу
    /// </summary>
    [Flags]
    public enum UnitFilterOwnerId
    {
        /// <summary>
        /// Any is -1, all bits set, so it matches every owner in a HasFlag test.
        /// </summary>
        Any = -1,
        ThisUser = 0x1,
        Ally = 0x2,
        Enemy = 0x4,
    }

    /// <summary>
    /// Фильтр отрядов по состоянию
    /// </summary>
    [Flags]
    public enum UnitFilterStateId
    {
        /// <summary>
        /// Any is -1, all bits set; Moving is the union of incoming and outgoing.
        /// </summary>
        Any = -1,
        Incoming = 0x1,
        Outgoing = 0x2,
        InThisSector = 0x4,
        InOtherSector = 0x8,
        Moving = Incoming | Outgoing,
    }

    /// <summary>
    /// Фильтр отрядов по типу
    /// </summary>
    [Flags]
    public enum UnitFilterTypeId
    {
        /// <summary>
        /// Any and None share the value -1, so they cannot be told apart at run time.
        /// </summary>
        Any = -1,
        None = -1,
        Troops = 0x1,
        Trading = 0x2,
    }
}
