/*
 * Holds two bit-flag options; neither is zero, so default(Obj) matches neither option.
 */
using System;
using UnityEngine;

namespace Vexe.Runtime.Types
{
    [Flags]
    public enum Obj
    {
        AutoAlloc = 1 << 0,
        DisablePicker = 1 << 1,
    }
}
