// Stand-in for the phone's Android head: creates the application it would load.
using System;
using Xamarin.Forms;

namespace Dalberex.Host
{
    internal static class AppStart
    {
        public static Application Create(HostSession session)
        {
            throw new NotSupportedException("App is not wired into the host yet: start it with --app PATH.dll:TYPE");
        }
    }
}
