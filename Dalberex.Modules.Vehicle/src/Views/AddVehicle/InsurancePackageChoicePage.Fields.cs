/*
 * The constructor loads the page's XAML. The mode is a plain settable property without change
 * notification, unlike bindable properties.
 */
using Dalberex.Modules.Vehicle.ViewModels;
using Xamarin.Forms;

namespace Dalberex.Modules.Vehicle.Views.AddVehicle
{
    public sealed partial class InsurancePackageChoicePage
    {
        private InsurancePackageChoicePage ThisPage;
        private StackLayout PackagesStack;

        public InsurancePackageChoicePage() => InitializeComponent();

        public InsurancePackageChoicePageMode InsurancePackageChoicePageMode { get; set; }
    }
}
