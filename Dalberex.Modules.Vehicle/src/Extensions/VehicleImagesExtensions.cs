/*
 * Maps the add-vehicle image codes onto the common Images model, wrapping each usable code in an
 * Image; a null source yields null.
 */
using Core.FE.XAM.Models;
using Dalberex.Common.Models;
using Dalberex.Modules.Vehicle.Models.AddVehicle;
using System.Collections.Generic;
using System.Linq;

namespace Dalberex.Modules.Vehicle.Extensions
{
    public static class VehicleImagesExtensions
    {
        public static Images ToCommonImages(this VehicleImages vehicleImages)
        {
            if (vehicleImages is null)
                return null;

            // A blank profile code gives a null ProfileImage. Blank entries in the code lists are
            // dropped, and a null list becomes an empty list, so ExteriorImages and InteriorImages
            // are never null. For example, codes ["a", " ", null] give one Image.
            return new Images
            {
                ProfileImage = !string.IsNullOrWhiteSpace(vehicleImages.ProfileImageCode)
                ? new Image(vehicleImages.ProfileImageCode)
                : null,

                ExteriorImages = vehicleImages.ExteriorImagesCodes?
                .Where(ic => !string.IsNullOrWhiteSpace(ic))
                .Select(ic => new Image(ic))
                .ToList() ?? new List<Image>(),

                InteriorImages = vehicleImages.InteriorImagesCodes?
                .Where(ic => !string.IsNullOrWhiteSpace(ic))
                .Select(ic => new Image(ic))
                .ToList() ?? new List<Image>()

            };
        }
    }
}
