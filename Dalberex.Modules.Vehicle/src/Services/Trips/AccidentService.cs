/*
 * Wraps the vehicle/trip/accident endpoints: looking up service centers, their branches and
 * contacts, linking a vehicle to service centers, and filing or reading trip accident reports.
 * Each method is a single DataService call whose arguments are packed into an anonymous object,
 * except the report, whose model is sent whole. The lookups take codes at each level: a make and
 * year for centers, a center code for branches and a branch code for contacts.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.FE.XAM.Models;
using Core.FE.XAM.Services;
using Core.FE.XAM.Services.Abstractions.Interfaces;

namespace Dalberex.Modules.Vehicle.Services.Trips
{
    public class AccidentService : BaseService, Dalberex.Modules.Vehicle.Services.Trips.Accident.IAccidentService
    {
        /// <summary>
        /// Every method reads from or posts to paths under vehicle/trip/accident.
        /// </summary>
        public AccidentService(IDataService dataService) :base(dataService, "vehicle/trip/accident")
        {
        }

        /// <summary>
        /// Filters service centers by make code and manufacture year, sent as makeCode and
        /// vehicleManufactureYear.
        /// </summary>
        public Task<BaseResponse<List<Dalberex.Modules.Vehicle.Models.IXNEZOFlow.ServiceCenters>>> GetServiceCenters(string makeCode, int vehicleManufactureYear)
            => DataService.Get<List<Dalberex.Modules.Vehicle.Models.IXNEZOFlow.ServiceCenters>>(BaseServiceName,
                "service_centers", new { makeCode, vehicleManufactureYear });


        public Task<BaseResponse<List<Dalberex.Modules.Vehicle.Models.IXNEZOFlow.ServiceCenterBranches>>> GetServiceCentersBranches(string serviceCenterCode)
            => DataService.Get<List<Dalberex.Modules.Vehicle.Models.IXNEZOFlow.ServiceCenterBranches>>(BaseServiceName,
                "service_center_branches", new { serviceCenterCode });


        /// <summary>
        /// The owner and driver contact lookups hit the same service_center_contacts endpoint with
        /// the same branch code; only the type the response is read into differs.
        /// </summary>
        public Task<BaseResponse<List<Dalberex.Modules.Vehicle.Models.IXNEZOFlow.OwnerServiceCenterContacts>>> GetOwnerServiceCenterContacts(string serviceCenterBranchCode)
            => DataService.Get<List<Dalberex.Modules.Vehicle.Models.IXNEZOFlow.OwnerServiceCenterContacts>>(BaseServiceName,
                "service_center_contacts", new { serviceCenterBranchCode });

        public Task<BaseResponse<List<Dalberex.Modules.Vehicle.Models.IXNEZOFlow.DriverServiceCenterContacts>>> GetDriverServiceCenterContacts(string serviceCenterBranchCode)
            => DataService.Get<List<Dalberex.Modules.Vehicle.Models.IXNEZOFlow.DriverServiceCenterContacts>>(BaseServiceName,
                "service_center_contacts", new { serviceCenterBranchCode });


        /// <summary>
        /// Uses a separate service_center_branch_contacts endpoint but reads the result with the
        /// owner contact type.
        /// </summary>
        public Task<BaseResponse<List<Dalberex.Modules.Vehicle.Models.IXNEZOFlow.OwnerServiceCenterContacts>>> GetServiceCenterBranchContacts(string serviceCenterBranchCode)
            => DataService.Get<List<Dalberex.Modules.Vehicle.Models.IXNEZOFlow.OwnerServiceCenterContacts>>(BaseServiceName,
                "service_center_branch_contacts", new { serviceCenterBranchCode });

        /// <summary>
        /// Looks up centers by vehicle code rather than by make and year, and reads the result into
        /// the same ServiceCenters type as GetServiceCenters.
        /// </summary>
        public Task<BaseResponse<List<Dalberex.Modules.Vehicle.Models.IXNEZOFlow.ServiceCenters>>> GetVehicleServiceCenters(string vehicleCode)
            => DataService.Get<List<Dalberex.Modules.Vehicle.Models.IXNEZOFlow.ServiceCenters>>(BaseServiceName,
                "get_vehicle_service_centers", new { vehicleCode });

        /// <summary>
        /// Sends the whole list of center codes in one post and reads back a bool.
        /// </summary>
        public Task<BaseResponse<bool>> UpdateVehicleServiceCenters(string vehicleCode, List<string> serviceCentersCodes)
            => DataService.Post<bool>(BaseServiceName,
                "update_vehicle_service_centers", new { vehicleCode, serviceCentersCodes });

        /// <summary>
        /// Posts the report model itself as the body, not wrapped in an anonymous object, and reads
        /// back a ReportResponse.
        /// </summary>
        public Task<BaseResponse<Dalberex.Modules.Vehicle.Models.AccidentFlow.ReportResponse>> ReportTripAccident(Dalberex.Modules.Vehicle.Models.AccidentFlow.ReportTripAccident reportTripAccident)
            => DataService.Post<Dalberex.Modules.Vehicle.Models.AccidentFlow.ReportResponse>(BaseServiceName,
                "report_trip_accident", reportTripAccident);

        /// <summary>
        /// Reads a single accident report by its trip accident code.
        /// </summary>
        public Task<BaseResponse<Dalberex.Modules.Vehicle.Models.AccidentFlow.AccidentReport>> GetAccidentDetails(string tripAccidentCode)
            => DataService.Get<Dalberex.Modules.Vehicle.Models.AccidentFlow.AccidentReport>(BaseServiceName,
                "accident_details", new { tripAccidentCode });
    }
}
