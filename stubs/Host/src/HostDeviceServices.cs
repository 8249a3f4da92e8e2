// Stand-in for the Android head's SDK bindings (Intercom, in-app review, downloads, app data, Facebook/Firebase/Adjust trackers): each call is recorded as a device call.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Services.Abstractions.Interfaces;
using Dalberex.Common.Services.Abstractions.Interfaces;

namespace Dalberex.Host
{
    internal sealed class HostIntercomService : IIntercomService
    {
        public void SetLauncherVisibility(bool visible) => HeadlessPlatform.Record($"Intercom.SetLauncherVisibility {visible}");

        public void TryAndFixWindow()
        {
        }

        public void Logout() => HeadlessPlatform.Record("Intercom.Logout");

        public void RegisterIdentifiedUser(string userId) => HeadlessPlatform.Record($"Intercom.RegisterIdentifiedUser {userId}");
    }

    internal sealed class HostInAppReview : IInAppReview
    {
        public void LaunchReview() => HeadlessPlatform.Record("InAppReview.LaunchReview");
    }

    internal sealed class HostFileManager : IFileManager, IFileManager2
    {
        private readonly string _dataDirectory;

        public HostFileManager(string dataDirectory)
        {
            _dataDirectory = dataDirectory;
        }

        public Task Save(string url, FileType type)
        {
            HeadlessPlatform.Record($"FileManager.Save {type} {url}");
            return Task.CompletedTask;
        }

        public void ClearApplicationDataAndCache()
        {
            foreach (var file in Directory.GetFiles(_dataDirectory).Where(f => Path.GetFileName(f) != "device-id"))
            {
                File.Delete(file);
            }

            foreach (var directory in Directory.GetDirectories(_dataDirectory))
            {
                Directory.Delete(directory, true);
            }

            HeadlessPlatform.Record("FileManager2.ClearApplicationDataAndCache");
        }
    }

    internal abstract class HostTracker
    {
        private readonly string _name;

        protected HostTracker(string name)
        {
            _name = name;
        }

        public void Identify(string userId, string email, string firstName, string lastName, string phone) =>
            HeadlessPlatform.Record($"{_name}.Identify {userId}");

        public void Logout() => HeadlessPlatform.Record($"{_name}.Logout");

        public void Track(string userId, string eventName, IDictionary<string, object> properties, IDictionary<string, object> options = null) =>
            HeadlessPlatform.Record($"{_name}.Track {eventName} {userId}".TrimEnd());
    }

    internal sealed class HostFacebookTracker : HostTracker, IFacebookTracker
    {
        public HostFacebookTracker() : base("Facebook")
        {
        }
    }

    internal sealed class HostFirebaseTracker : HostTracker, IFirebaseTracker
    {
        public HostFirebaseTracker() : base("Firebase")
        {
        }
    }

    internal sealed class HostAdjustEventTracker : HostTracker, IAdjustEventTracker
    {
        public HostAdjustEventTracker() : base("Adjust")
        {
        }
    }
}
