/*
 * Handles Android file work in two ways. Save passes a URL to the system DownloadManager, which
 * puts the file in the public Pictures folder. ClearApplicationDataAndCache empties Preferences
 * and SecureStorage, then deletes the contents of the app's private data directory.
 */
using System.IO;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.Utilities.Abstractions.Models;
using Xamarin.Essentials;

namespace Dalberex.Droid.Services
{
    public sealed class FileManager : IFileManager, IFileManager2
    {
        private readonly IPermissionHandler _permissionHandler;

        public FileManager(IPermissionHandler permissionHandler)
        {
            _permissionHandler = permissionHandler;
        }

        public async Task Save(string url, FileType type)
        {
            // Below Android 10 (Q), writing to public storage needs WriteExternalStorage; without
            // that permission the method returns silently and reports no error.
            if (Build.VERSION.SdkInt < BuildVersionCodes.Q && !await _permissionHandler.CheckPermission(Permission.WriteExternalStorage))
            {
                return;
            }

            var uri = Android.Net.Uri.Parse(url);
            // The file name comes from the URL's last path segment, so .../img/a.jpg is saved as
            // Pictures/a.jpg.
            var request = new DownloadManager.Request(uri)
                .SetDestinationInExternalPublicDir(Environment.DirectoryPictures, uri.LastPathSegment)
                .SetNotificationVisibility(DownloadVisibility.VisibleNotifyCompleted);
            request.AllowScanningByMediaScanner();
            ((DownloadManager)Application.Context.GetSystemService(Context.DownloadService)).Enqueue(request);
        }

        public void ClearApplicationDataAndCache()
        {
            Preferences.Clear();
            SecureStorage.RemoveAll();

            foreach (var entry in new DirectoryInfo(Application.Context.ApplicationInfo.DataDir).GetFileSystemInfos())
            {
                // A directory named "lib" is kept, but a plain file named lib is still deleted by
                // the next branch.
                if (entry is DirectoryInfo directory && entry.Name != "lib")
                {
                    directory.Delete(true);
                }
                else if (entry is FileInfo)
                {
                    entry.Delete();
                }
            }
        }
    }
}
