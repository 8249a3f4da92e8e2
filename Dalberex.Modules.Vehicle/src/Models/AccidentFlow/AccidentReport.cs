/*
 * Holds an accident report: date, address, nature, police details, inspections with images and an
 * optional service-center branch. ToAccidentReport fills it from a ReportTripAccident.
 */
using Core.FE.XAM.Models;
using Dalberex.Modules.Vehicle.Models.IXNEZOFlow;
using Dalberex.Modules.Vehicle.Models.Trips;
using System.Collections.Generic;
using Dalberex.Common.Models.Address;

namespace Dalberex.Modules.Vehicle.Models.AccidentFlow;

public sealed class AccidentReport
{
    public string? AccidentDate { get; set; }
    public Common.Models.Address.Address? Address { get; set; }
    public int AccidentNature { get; set; }
    public string? OtherNatureReason { get; set; }
    public string? Description { get; set; }
    public bool ReportedToPolice { get; set; }
    public string? PoliceReportNumber { get; set; }
    public Image? PoliceReportImage { get; set; }

    public List<TripInspectionsStartTrip> AccidentInspections { get; set; }

    public ServiceCenterBranches? ServiceCenterBranch { get; set; }

    /// <summary>
    /// Address, the inspection list and ServiceCenterBranch start as empty instances. This lets
    /// ToAccidentReport set address fields and append inspections without creating them first; it
    /// then replaces ServiceCenterBranch with null when no branch code exists.
    /// </summary>
    public AccidentReport()
    {
        Address = new();
        AccidentInspections = new();
        ServiceCenterBranch = new();
    }
}
