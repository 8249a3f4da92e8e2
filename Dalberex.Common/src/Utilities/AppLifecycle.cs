/*
 * Holds a lifecycle event key, a static page flag shared across the app and a per-instance
 * deeplink flag.
 */
namespace Dalberex.Common.Utilities
{
    public sealed class AppLifecycle
    {
        public const string LifeCycleEventKey = "AppLifeCycle";

        public static bool IsOnVehiclePage { get; set; }

        public bool IsOpenFromDeeplink { get; set; }
    }
}
