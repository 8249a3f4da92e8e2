/*
 * Sealed code-behind for a compiled XAML content page that only builds its declared controls when
 * constructed.
 */
using DynamicData.Binding;
using Dalberex.Common;
using Dalberex.Common.Extensions;
using Dalberex.Common.Helpers;
using Dalberex.Modules.Vehicle.ViewModels.AddVehicle;
using ReactiveUI;
using ReactiveUI.XamForms;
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
            // Must run before any named element from the XAML is used, since it creates and
            // assigns them.
            InitializeComponent();
        }
    }
}
