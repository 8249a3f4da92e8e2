/*
 * Carries one nullable, settable accident code string.
 */
namespace Dalberex.Modules.Vehicle.Models.AccidentFlow;

public class ReportResponse
{
    public string? AccidentCode { get; set; }
}
