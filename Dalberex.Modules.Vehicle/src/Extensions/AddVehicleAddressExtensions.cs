/*
 * Converts the add-vehicle Address model into the common Address contract, and returns null for a
 * null input.
 */
using Dalberex.Modules.Vehicle.Models.AddVehicle;
using Contracts = Dalberex.Common.Models.Address;

namespace Dalberex.Modules.Vehicle.Extensions;

public static class AddVehicleAddressExtensions
{
    public static Contracts.Address? ToCommonAddress(this Address? address)
    {
        if (address == null)
            return null;

        // The single Details value fills Details, DetailsAr and DetailsEn alike. Gps goes through
        // its Clone() when present and stays null otherwise.
        return new Contracts.Address
        {
            Details = address.Details,
            DetailsAr = address.Details,
            DetailsEn = address.Details,
            AreaCode = address.AreaCode,
            CityCode = address.CityCode,
            CountryCode = address.CountryCode,
            Gps = address.Gps?.Clone()
        };
    }
}
