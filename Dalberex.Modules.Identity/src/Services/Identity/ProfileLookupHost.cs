using System;
using Core.FE.XAM.Services;

namespace Dalberex.Modules.Identity.Services.Identity
{
    public static class ProfileLookupHost
    {
        public static string Resolve(string host) =>
            Environment.GetEnvironmentVariable(DataService.ServerVariable) is { Length: > 0 } server
                ? $"http://{server}"
                : host;
    }
}
