/*
 * NotMentioned is declared first but equals 3; the default value 0 is Single.
 */
using System;

namespace Dalberex.Common.Enums
{
    public enum MaritalStatusType
    {
        NotMentioned = 3,
        Single = 0,
        MarriedNoKids = 1,      
        MarriedWithKids = 2,
    }
}
