/*
 * Code-behind for a Xamarin.Forms content page whose layout comes entirely from XAML compiled at
 * build time, with no logic of its own.
 */
using Dalberex.Common.Constants;
using Dalberex.Common.Resources;
using Dalberex.Common.Services;
using Dalberex.Modules.Identity.Models;
using Dalberex.Modules.Vehicle.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.AddVehicle {
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public sealed partial class ElmeliaInsuranceInformationPage : ContentPage {
        public ElmeliaInsuranceInformationPage () {
            // Builds the XAML-declared controls, so it must run before any code touches the page's
            // named elements.
            InitializeComponent ();
        }
    }
}
