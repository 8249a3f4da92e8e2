/*
 * Code-behind for a Xamarin.Forms page whose XAML markup is compiled at build time; the
 * constructor loads that markup.
 */
using Dalberex.Common.Controls;
using Dalberex.Common.Models;
using Dalberex.Modules.Vehicle.Models.Specs.Accessories;
using Dalberex.Modules.Vehicle.Models.Specs.Features;
using Dalberex.Modules.Vehicle.ViewModels.AddVehicle;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.AddVehicle
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddVehicleSpecsPage : ContentPage
    {

        #region Constructors
        public AddVehicleSpecsPage()
        {

            // Builds the controls declared in the page's XAML, so code that uses those controls
            // must run after this call.
            InitializeComponent();
        }
        #endregion
    }

}
