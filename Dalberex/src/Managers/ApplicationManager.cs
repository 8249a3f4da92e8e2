/*
 * Gives core libraries the app identity: tenant id and name both use the module name, and the
 * version comes from the installed app.
 */
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Xamarin.Essentials;

namespace Dalberex.Managers
{
    public sealed class ApplicationManager : IApplicationManager
    {
        public string TenantId => DalberexModule.ModuleName;

        public string Version => AppInfo.VersionString;

        public string Name => DalberexModule.ModuleName;
    }
}
