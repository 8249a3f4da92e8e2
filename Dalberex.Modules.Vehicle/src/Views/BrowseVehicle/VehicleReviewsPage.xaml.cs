/*
 * Pairs a compiled XAML page showing vehicle reviews with a template selector for vehicle summary
 * items.
 */
using Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Xamarin.Forms.Xaml;
using Core.FE.XAM.Pages.Reactive;

namespace Dalberex.Modules.Vehicle.Views.BrowseVehicle
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class VehicleReviewsPage : ReactiveContentPage<VehicleReviewsPageViewModel>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public VehicleReviewsPage()
        {
            // Loads the XAML-defined layout, which must happen before any named child element is
            // used.
            InitializeComponent();
        }
    }

    public class VehicleSummaryDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate CenterTemplate { get; set; }

        public DataTemplate NotCenterTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // Returns CenterTemplate for every item, ignoring both the item and the container.
            return CenterTemplate;
        }
    }
}
