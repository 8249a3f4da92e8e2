/*
 * License scopes, each carrying matching text in a Description attribute.
 */
using System.ComponentModel;

namespace Dalberex.Modules.Identity.Enums
{
    public enum LicenseType
    {
        [Description("Local")] Local,
        [Description("International")] International,
    }
}
