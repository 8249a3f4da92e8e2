/*
 * Constructs the transmission-type picker popup from its XAML layout, which is compiled at build
 * time.
 */
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.BrowseVehicle.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class PickTransmissionTypesPopUp : PickTransmissionTypesPopUpBase
    {
        public PickTransmissionTypesPopUp()
        {
            // Named XAML elements stay null until this call creates them.
            InitializeComponent();
        }
    }
}
