/*
 * Pairs a vehicle code with an EditInsurance payload, both nullable.
 */
using Dalberex.Modules.Vehicle.Models.MyVehicle;

namespace Dalberex.Modules.Vehicle.Models.AddVehicle;

public sealed class AddPartialInsurance
{
    public string? VehicleCode { get; set; }

    public EditInsurance? Insurance { get; set; }
}
