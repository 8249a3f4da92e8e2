/*
 * Sets up the pricing popup, binding its start and end price entries two-way to the view model's
 * from and to price values.
 */
using Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.Popups;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.BrowseVehicle.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class PickPricingOptionsPopUp : PickPricingOptionsPopUpBase
    {
        public PickPricingOptionsPopUp()
        {
            // Must come before the bindings, since it creates StartPrice and EndPrice.
            InitializeComponent();
            StartPrice.SetBinding(Entry.TextProperty,
                nameof(PickPricingOptionsPopUpViewModel.FromPriceEntryValue),
                BindingMode.TwoWay);
            EndPrice.SetBinding(Entry.TextProperty,
                nameof(PickPricingOptionsPopUpViewModel.ToPriceEntryValue),
                BindingMode.TwoWay);
        }
    }
}
