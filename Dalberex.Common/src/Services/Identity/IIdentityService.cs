/*
 * Extends IBaseService with profile fetches by user id, wrapped in BaseResponse. The driver
 * profile and extra-info calls default the id to an empty string, while the owner profile call
 * requires one.
 */
using Core.FE.XAM.Models;
using Core.FE.XAM.Services.Abstractions.Interfaces;
using Dalberex.Common.Enums;
using Dalberex.Common.Models;
using Dalberex.Common.Models.Profile;
using System.Threading.Tasks;

namespace Dalberex.Common.Services.Identity
{
    public interface IIdentityService : IBaseService
    {
        Task<BaseResponse<OwnerProfile>> GetOwnerProfile(string userId);
        Task<BaseResponse<DriverProfile>> GetDriverProfile(string userId = "");

        Task<BaseResponse<ExtraInfo>> GetExtraInfo(string userId = "");
    }
}
