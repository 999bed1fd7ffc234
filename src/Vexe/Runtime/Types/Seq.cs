/*
 * Collects the display options for a sequence as bit flags. Each option has its own bit from 1 to
 * 256, and None is 0, so options combine freely with | and are tested with &.
 */
using System;
using UnityEngine;

namespace Vexe.Runtime.Types
{
    [Flags]
    public enum Seq
    {
        None           = 0,
        Advanced       = 1 << 0,
        LineNumbers    = 1 << 1,
        Readonly       = 1 << 2,
        PerItemRemove  = 1 << 3,
        GuiBox         = 1 << 4,
        UniqueItems    = 1 << 5,
        Filter         = 1 << 6,
        HideButtons    = 1 << 7,
        PerItemDuplicate = 1 << 8,
    }
}
