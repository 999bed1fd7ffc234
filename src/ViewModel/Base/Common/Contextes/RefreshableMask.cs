/*
 * Flags mask for refresh events: the low 28 bits hold custom events, with EventA–EventH on bits
 * 0–7, and the top four bits are separate flags.
 */
using System;

namespace Assets.ViewModel.Base.Common.Contextes
{
    [Flags]
    public enum RefreshableMask
    {
        Empty                = 0,
        EventA               = 1 << 0,
        EventB               = 1 << 1,
        EventC               = 1 << 2,
        EventD               = 1 << 3,
        EventE               = 1 << 4,
        EventF               = 1 << 5,
        EventG               = 1 << 6,
        EventH               = 1 << 7,
        /// <summary>
        /// Masking with CustomEvents keeps only bits 0–27, e.g. (EventB | FirstRefresh) &amp;
        /// CustomEvents is EventB.
        /// </summary>
        CustomEvents         = 0x0FFFFFFF,
        EventOnNormalized    = 0x10000000,
        EventDefault         = 0x20000000,
        MarkAsDirty          = 0x40000000,
        /// <summary>
        /// Bit 31 exceeds int.MaxValue, so the unchecked cast makes FirstRefresh int.MinValue.
        /// </summary>
        FirstRefresh         = unchecked((int)0x80000000),
    }
}
