/*
 * A card view built as a StackLayout whose child views come from its compiled XAML markup, with a
 * public fixed height constant.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using EnumsNET;
using Newtonsoft.Json;

using Core.FE.XAM.Exceptions;

using Dalberex.Common.Constants;
using Dalberex.Common.Interfaces;
using Dalberex.Modules.Identity.Services;

namespace Dalberex.Modules.Vehicle.Views.Controls {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class BrowsingVehicleCard : StackLayout {
        /// <summary>
        /// Height in Xamarin.Forms device-independent units.
        /// </summary>
        public const double CardHeight = 214.0;

        public BrowsingVehicleCard() {
            // Builds the child views declared in the paired XAML.
            InitializeComponent();
        }
    }
}
