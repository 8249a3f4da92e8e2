/*
 * Declares a reactive Xamarin.Forms page typed to DriverTripEndedSuccessfullyPageViewModel, whose
 * visual content comes from the XAML compiled at build time.
 */
using Core.FE.XAM.Components.Processing.Abstraction;
using Core.FE.XAM.Extensions.Builders;
using Core.FE.XAM.Pages.Reactive;
using Dalberex.Common.Enums;
using Dalberex.Common.Enums.Payment;
using Dalberex.Modules.Vehicle.Enums;
using Dalberex.Modules.Vehicle.Resources;
using Dalberex.Modules.Vehicle.ViewModels.Trip.DriverTrip;
using Core.FE.XAM.Extensions.Markup;
using Core.FE.XAM.Converters;
using Core.FE.XAM.Extensions;
using Dalberex.Common.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace Dalberex.Modules.Vehicle.Views.Trip.DriverTrip
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class DriverTripEndedSuccessfullyPage : ReactiveContentPage<DriverTripEndedSuccessfullyPageViewModel>
    {
        /// <summary>
        /// Does no binding or setup of its own in this part of the class.
        /// </summary>
        public DriverTripEndedSuccessfullyPage()
        {
            // Builds the controls declared in the page's XAML, so nothing on the page exists
            // before this call.
            InitializeComponent();
        }
    }
}
