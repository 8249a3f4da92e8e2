/*
 * Gives the vehicle model a copy constructor that duplicates another instance through a JSON round
 * trip, and declares an event for a selected carousel image.
 */
using System;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace Dalberex.Modules.Vehicle.Models.MyVehicle
{
    public sealed partial class MyVehicle
    {
        public MyVehicle(MyVehicle vehicle)
            : this()
        {
            if (vehicle != null)
            {
                JsonConvert.PopulateObject(JsonConvert.SerializeObject(vehicle), this);
            }
        }

        public event EventHandler<ImageSource> SelectedCarouselImage;
    }
}
