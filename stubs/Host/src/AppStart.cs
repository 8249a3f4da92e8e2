// Stand-in for the phone's Android head: creates the application it would load, with the head's platform registrations and push hand-off.
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Dalberex.Host
{
    internal static class AppStart
    {
        private static HostSession _session;

        public static Application Create(HostSession session)
        {
            if (_session == null)
            {
                DeviceCalls.Recorded += call => _session?.Note("* " + call);
            }

            _session = session;
            DeviceHost.AppDataFolder = session.DataDirectory;
            var app = new App(new HostPlatformInitializer(session.DataDirectory));
            session.PushHandler = json => PushReceiver.Receive(app, json);
            return app;
        }
    }
}
