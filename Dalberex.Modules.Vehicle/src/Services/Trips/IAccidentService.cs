/*
 * Asynchronous accident-flow operations: looking up service centers, their branches and contacts,
 * reading and updating the service centers tied to a vehicle, and reporting and reading trip
 * accidents. The parameters chain the lookups: centers by make code and manufacture year, branches
 * by a service-center code, and contacts by a branch code.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.FE.XAM.Models;
using Dalberex.Modules.Vehicle.Models.AccidentFlow;
using Dalberex.Modules.Vehicle.Models.IXNEZOFlow;

namespace Dalberex.Modules.Vehicle.Services.Trips.Accident
{
    public interface IAccidentService
    {
        Task<BaseResponse<List<ServiceCenters>>> GetServiceCenters(string makeCode, int vehicleManufactureYear);

        Task<BaseResponse<List<ServiceCenterBranches>>> GetServiceCentersBranches(string serviceCenterCode);

        Task<BaseResponse<List<OwnerServiceCenterContacts>>> GetOwnerServiceCenterContacts(string serviceCenterBranchCode);

        Task<BaseResponse<List<DriverServiceCenterContacts>>> GetDriverServiceCenterContacts(string serviceCenterBranchCode);

        Task<BaseResponse<List<OwnerServiceCenterContacts>>> GetServiceCenterBranchContacts(string serviceCenterBranchCode);

        Task<BaseResponse<List<ServiceCenters>>> GetVehicleServiceCenters(string vehicleCode);

        /// <summary>
        /// Sends a list of service center codes for one vehicle in a single call.
        /// </summary>
        Task<BaseResponse<bool>> UpdateVehicleServiceCenters(string vehicleCode, List<string> serviceCentersCodes);

        Task<BaseResponse<ReportResponse>> ReportTripAccident(ReportTripAccident reportTripAccident);

        Task<BaseResponse<AccidentReport>> GetAccidentDetails(string tripAccidentCode);
    }
}
