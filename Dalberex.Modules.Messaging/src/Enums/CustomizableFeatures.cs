/*
 * Names features that ApplicationStateViewModel reports as visible or hidden.
 */
namespace Dalberex.Modules.Messaging.Enums
{
    public enum CustomizableFeatures
    {
        FeAndAccEstimatePrice
    }
}
