using DynamicData.Binding;
using Dalberex.Common;
using Dalberex.Common.Extensions;
using Dalberex.Common.Helpers;
using Dalberex.Common.Methods;
using Dalberex.FE.XAM.Localization;
using Dalberex.FE.XAM.Services;
using Dalberex.Modules.Vehicle.Controls;
using Dalberex.Modules.Vehicle.Forms;
using Dalberex.Modules.Vehicle.ViewModels.AddVehicle;
using ReactiveUI;
using ReactiveUI.XamForms;
using Syncfusion.XForms.Picker;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace Dalberex.Modules.Vehicle.Views.AddVehicle
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class AddInsurancePolicyPage : ContentPage
    {
        public AddInsurancePolicyPage()
        {
            // Builds the layout from the compiled markup. Named elements stay null until this
            // call, so any code that uses them must come after it.
            InitializeComponent();
        }
    }
}
