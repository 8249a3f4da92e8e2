/*
 * Two entry points for an owner's own view: FromSideMenuMode 0 and FromDriverMode 1.
 */
namespace Dalberex.Modules.Vehicle.Enums
{
    public enum OwnerViewSelfMode
    {
        FromSideMenuMode,
        FromDriverMode
    }
}
