/*
 * Holds the fields of a trip accident report before ToAccidentReport maps them to AccidentReport.
 * The date stays a string, and the police image and service-center branch are referenced by code.
 */
using Dalberex.Modules.Vehicle.Models.Trips;
using System.Collections.Generic;

namespace Dalberex.Modules.Vehicle.Models.AccidentFlow;

public sealed class ReportTripAccident
{
    public string? TripCode { get; set; }

    public string? AccidentDate { get; set; }

    public Common.Models.Address.Address? Address { get; set; }

    public int AccidentNature { get; set; }

    public string? OtherNatureReason { get; set; }

    public string? Description { get; set; }

    public bool ReportedToPolice { get; set; }

    public string? PoliceReportNumber { get; set; }

    public string? PoliceReportImageCode { get; set; }

    public List<TripInspections> AccidentInspections { get; set; }

    public bool WasDamageOtherCar { get; set; }

    public string? ServiceCenterBranchCode { get; set; }

    /// <summary>
    /// Address and AccidentInspections start as empty instances. ToAccidentReport reads Address
    /// with a null-forgiving operator and iterates AccidentInspections, so both must stay non-null.
    /// </summary>
    public ReportTripAccident()
    {
        Address = new();
        AccidentInspections = new();
    }
}
