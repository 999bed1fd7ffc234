/*
 * Bit flags, each a distinct power of two, so parts combine: Left | Top gives 3, Square | Long
 * gives 144.
 */
using System;

namespace Assets.Model.Base.Gameplay.Static.Data {
    [Flags]
    public enum Part {
        Left = 1,
        Top = 2,
        Right = 4,
        Bottom = 8,
        Square = 16,
        ShortSimple = 32,
        ShortExtended = 64,
        Long = 128,
        IsLongExtended = 256,
    }
}
