/*
 * Flags for flexible dates; FlexAll is 3, the same as FlexBefore combined with FlexAfter.
 */
using System;

namespace Dalberex.Modules.Vehicle.Models.Specs.Vehicle
{
    [Flags]
    public enum FlexSearchOptions
    {
        FlexNone   = 0b_0000,
        FlexBefore = 0b_0001,
        FlexAfter  = 0b_0010,
        FlexAll    = 0b_0011
    }   
}
