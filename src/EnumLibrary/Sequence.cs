/*
 * Two-value ordering flag stored in a byte; First is 0, the same value as no flag set.
 */
using System;

namespace OBNOREX.CADNETCommon.EnumLibrary
{
    [Flags]
    public enum Sequence : byte
    {
        First = 0,
        Last = 1
    }
}
