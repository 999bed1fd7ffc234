/*
 * Holds the four parameter kinds as single bits; All is their union, 1+2+4+8 = 15.
 */
using System;

namespace Vexe.Runtime.Types
{
    [Flags]
    public enum ParameterType
    {
        Float = 1    << 0,
        Int = 1      << 1,
        Bool = 1     << 2,
        Trigger = 1  << 3,

        All = Float | Int | Bool | Trigger,
    }

}
