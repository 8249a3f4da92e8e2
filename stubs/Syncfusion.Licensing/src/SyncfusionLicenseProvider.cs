// Stand-in for Syncfusion.Licensing: records the registered key and never treats any key as valid.
namespace Syncfusion.Licensing
{
    public static class SyncfusionLicenseProvider
    {
        public static string RegisteredKey { get; private set; }

        public static void RegisterLicense(string licenseKey) => RegisteredKey = licenseKey;
    }
}
