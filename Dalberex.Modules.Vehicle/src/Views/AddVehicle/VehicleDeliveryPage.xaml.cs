/*
 * Builds the delivery page from its XAML and, on iOS under a right-to-left culture, turns the
 * range element half a turn.
 */
using System.Globalization;
using System.Reactive.Disposables;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Dalberex.Modules.Vehicle.Views.AddVehicle;
using ReactiveUI;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.AddVehicle
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VehicleDeliveryPage : ContentPage
    {
        public VehicleDeliveryPage(ICultureManager cultureManager)
        {
            InitializeComponent();


            // Only iOS gets the rotation.
            if (Device.RuntimePlatform == Device.iOS)
            {
                if (cultureManager.CurrentCulture.TextInfo.IsRightToLeft)
                {
                    // A 180-degree turn flips the element's direction; the culture is read once,
                    // at construction.
                    range.Rotation = 180;
                }
            }
        }
    }
}
