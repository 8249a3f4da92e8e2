/*
 * Flags for which address parts exist; TextAndLocation (3) equals TextOnly | LocationOnly.
 */
using System;

namespace Dalberex.Common.Enums
{
    [Flags]
    public enum AddressAvailability
    {
        None = 0,
        TextOnly = 1,
        LocationOnly = 2,
        TextAndLocation = 3,
    }
}
