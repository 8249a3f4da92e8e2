/*
 * Contract for signing in, either with credentials and an optional role or from an access token
 * with no arguments, each pairing a LoginStatus with the response or resolved role.
 */
using System.Threading.Tasks;
using Core.FE.XAM.Models;
using Dalberex.Common.Enums;
using Dalberex.Modules.Identity.Services.Identity;
using static Dalberex.Modules.Identity.Managers.LoginManager;

namespace Dalberex.Modules.Identity.Managers.Abstractions.Interfaces
{
    public interface ILoginManager
    {
        Task<(LoginStatus LoginStatus, BaseResponse<Response> Response)> Login(string username, string userCountry, string password, UserRole? userRole = null);
        Task<(LoginStatus LoginStatus, UserRole? Role)> LoginFromAccessToken();
    }
}
