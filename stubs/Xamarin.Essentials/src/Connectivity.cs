// Stand-in for Xamarin.Essentials 1.8 (Connectivity): the network state the host sets, connected by default.
using System;

namespace Xamarin.Essentials
{
    /// <summary>
    /// ConnectivityChanged fires only when DeviceHost.NetworkAccess changes, never from the real
    /// network.
    /// </summary>
    public enum NetworkAccess
    {
        Unknown = 0,
        None = 1,
        Local = 2,
        ConstrainedInternet = 3,
        Internet = 4
    }

    public sealed class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access)
        {
            NetworkAccess = access;
        }

        public NetworkAccess NetworkAccess { get; }
    }

    public static class Connectivity
    {
        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        public static NetworkAccess NetworkAccess => DeviceHost.NetworkAccess;

        internal static void OnChanged(NetworkAccess access) =>
            ConnectivityChanged?.Invoke(null, new ConnectivityChangedEventArgs(access));
    }
}
