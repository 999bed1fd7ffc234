/*
 * Collects the display options for a dictionary as bit flags. Each option takes its own bit from 1
 * to 256, and None (0) means no option, so several options combine with | and are tested with &.
 */
using System;
using UnityEngine;

namespace Vexe.Runtime.Types
{
    [Flags]
    public enum Dict
    {
        None            = 0,
        Readonly        = 1 << 0,
        ForceExpand     = 1 << 1,
        HideHeader      = 1 << 2,
        HorizontalPairs = 1 << 3,
        Filter          = 1 << 4,
        AddToLast       = 1 << 5,
        TempKey         = 1 << 6,
        HideButtons     = 1 << 7,
        ManualAlloc     = 1 << 8,
    }
}
