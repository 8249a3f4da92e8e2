/*
 * Turns an add-vehicle AutoCareInspection into the MyVehicle model. It returns null when the input
 * is null or its IsValid is not true. Otherwise it carries the image code and the inspection date
 * read through DateTimeHandler.
 */
using Dalberex.Modules.Vehicle.Models.AddVehicle;
using Core.FE.XAM.Models;
using Core.FE.XAM.Utilities;

namespace Dalberex.Modules.Vehicle.Extensions;

public static class VehicleAutoCareInspectionExtensions
{
    public static Models.MyVehicle.AutoCareInspection? ToVehicleAutoCareInspection(this AutoCareInspection? autoCareInspection)
    {
        return autoCareInspection?.IsValid != true ? null : new Models.MyVehicle.AutoCareInspection
        {
            Image = new Image { ImageCode = autoCareInspection.ImageCode },
            InspectionDate = new DateTimeHandler(autoCareInspection.InspectionDate).Date,
        };
    }
}
