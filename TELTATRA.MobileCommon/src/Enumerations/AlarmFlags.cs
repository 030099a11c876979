/*
 * Bit flags for an alarm's state and for what changed. Values combine, so Active | Acked is 3.
 */
using System;

namespace TELTATRA.MobileCommon.Enumerations
{
    [Flags]
    public enum StateFlags
    {
        None = 0,
        Active = 1,
        Acked = 2
    }

    [Flags]
    public enum ChangeFlags
    {
        None = 0,
        State = 1,
        Comment = 2
    }
}
