/*
 * Inspection entries for one vehicle view: one form holds an image code and URL, the other a whole
 * image object.
 */
using Core.FE.XAM.Models;

namespace Dalberex.Modules.Vehicle.Models.Trips
{
    public class TripInspections
    {
        public int VehicleView { get; set; }

        public string ImageCode { get; set; }

        public string ImageUrl { get; set; }

        public string Description { get; set; }
    }

    public class TripInspectionsStartTrip
    {
        public int VehicleView { get; set; }

        public Image Image { get; set; }

        public string Description { get; set; }
    }
}
