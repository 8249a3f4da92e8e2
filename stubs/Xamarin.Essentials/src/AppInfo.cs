// Stand-in for Xamarin.Essentials 1.8 (AppInfo, DeviceInfo): read from the running program and this machine.
using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Reads the entry assembly and host OS, not an installed app.
    /// </summary>
    public static class AppInfo
    {
        private static AssemblyName EntryName => (Assembly.GetEntryAssembly() ?? typeof(AppInfo).Assembly).GetName();

        public static string PackageName => EntryName.Name;

        public static string VersionString => EntryName.Version.ToString(3);

        public static string BuildString => EntryName.Version.Build.ToString();
    }

    public static class DeviceInfo
    {
        public static string Model => RuntimeInformation.OSDescription;

        public static string VersionString => Environment.OSVersion.Version.ToString();
    }
}
