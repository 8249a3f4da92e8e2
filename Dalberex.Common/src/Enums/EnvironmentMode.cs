/*
 * Deployment environments with explicit values, each Description spelled as its member. Production
 * is 0, so an unset EnvironmentMode reads as Production.
 */
using System.ComponentModel;

namespace Dalberex.Common.Enums
{
    public enum EnvironmentMode
    {
        [Description("Production")]
        Production = 0,
        [Description("PreProduction")]
        PreProduction = 1,
        [Description("Local")]
        Local = 2,
        [Description("Development")]
        Development = 3,
        [Description("Production2")]
        Production2 = 4
    }
}
