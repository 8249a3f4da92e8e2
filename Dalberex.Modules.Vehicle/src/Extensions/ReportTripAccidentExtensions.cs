/*
 * Maps a ReportTripAccident into an AccidentReport, copying the scalar fields, address, police
 * report image code, inspection list and service-center branch. TripCode and WasDamageOtherCar
 * have no matching AccidentReport properties and are not carried over.
 */
using Core.FE.XAM.Models;
using Dalberex.Modules.Vehicle.Models.AccidentFlow;
using System.Linq;
using Dalberex.Modules.Vehicle.Models.IXNEZOFlow;

namespace Dalberex.Modules.Vehicle.Extensions
{
    public static class ReportTripAccidentExtensions
    {
        public static AccidentReport ToAccidentReport(this ReportTripAccident reportTripAccident)
        {
            // Address = { ... } has no new, so it sets properties on the Address object that the
            // AccidentReport constructor creates. It needs reportTripAccident.Address to be
            // non-null, which ReportTripAccident's constructor provides. Only the area, city and
            // details fields are copied, and a PoliceReportImage is created even when
            // PoliceReportImageCode is null.
            var accidentReport = new AccidentReport
            {
                AccidentDate = reportTripAccident.AccidentDate,
                AccidentNature = reportTripAccident.AccidentNature,
                Description = reportTripAccident.Description,
                Address =
                {
                    AreaCode = reportTripAccident.Address!.AreaCode,
                    AreaName = reportTripAccident.Address.AreaName,
                    CityCode = reportTripAccident.Address.CityCode,
                    CityName = reportTripAccident.Address.CityName,
                    Details = reportTripAccident.Address.Details
                },
                ReportedToPolice = reportTripAccident.ReportedToPolice,
                PoliceReportNumber = reportTripAccident.PoliceReportNumber,
                PoliceReportImage = new Image { ImageCode = reportTripAccident.PoliceReportImageCode },
            };
            // Inspections are appended to the list made in the AccidentReport constructor. Each
            // becomes a TripInspectionsStartTrip whose Image holds the inspection's image code and
            // URL.
            accidentReport.AccidentInspections.AddRange(reportTripAccident.AccidentInspections
                .Select(ai => new Models.Trips.TripInspectionsStartTrip
                {
                    VehicleView = ai.VehicleView,
                    Description = ai.Description,
                    Image = new Image
                    {
                        ImageCode = ai.ImageCode,
                        Url = ai.ImageUrl
                    }
                }));
            // When no branch code is given, this replaces the empty branch from the constructor
            // with null, so the report carries no ServiceCenterBranch.
            accidentReport.ServiceCenterBranch = reportTripAccident.ServiceCenterBranchCode is not null ? new ServiceCenterBranches() { BranchCode = reportTripAccident.ServiceCenterBranchCode } : null;
            accidentReport.OtherNatureReason = reportTripAccident.OtherNatureReason;
            return accidentReport;
        }
    }
}
