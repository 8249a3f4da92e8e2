// Stand-in for the Android head's native service: device id, closing the app, the keyboard and the store.
using System;
using System.IO;
using System.Threading.Tasks;
using Core.FE.XAM.Services.Abstractions.Interfaces;

namespace Dalberex.Host
{
    internal sealed class HostNativeService : INativeService
    {
        private readonly string _idFile;
        private string _deviceId;

        public HostNativeService(string dataDirectory)
        {
            _idFile = Path.Combine(dataDirectory, "device-id");
        }

        public string DeviceId
        {
            get
            {
                if (_deviceId == null)
                {
                    if (!File.Exists(_idFile))
                    {
                        File.WriteAllText(_idFile, Guid.NewGuid().ToString("N"));
                    }

                    _deviceId = File.ReadAllText(_idFile).Trim();
                }

                return _deviceId;
            }
        }

        public void CloseApp()
        {
            HeadlessPlatform.Record("NativeService.CloseApp");
        }

        public void HideKeyboard()
        {
        }

        public Task OpenStore()
        {
            HeadlessPlatform.Record("NativeService.OpenStore");
            return Task.CompletedTask;
        }
    }
}
