/*
 * Builds the page in code: a tier picker bound two-way to SelectedTier, then labels bound to
 * view-model text and the selected tier's fields, inside a scroll view.
 */
using Core.FE.XAM.Pages.Reactive;
using Dalberex.ViewModels.Payment;
using Dalberex.ViewModels.SideMenu;
using ReactiveUI;
using Dalberex.Modules.Identity.FEServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Views.SideMenu
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class IncentiveHelpPage : ReactiveContentPage<IncentiveHelpPageViewModel>
    {
        private Label HeaderLabel;

        public IncentiveHelpPage()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.SetBinding(IsBusyProperty, nameof(IncentiveHelpPageViewModel.IsBusy), BindingMode.OneWay);

            var tierPicker = new Picker();
            tierPicker.SetBinding(Picker.ItemsSourceProperty, nameof(IncentiveHelpPageViewModel.AllTiers));
            tierPicker.SetBinding(Picker.SelectedItemProperty, nameof(IncentiveHelpPageViewModel.SelectedTier), BindingMode.TwoWay);

            HeaderLabel = CreateBoundLabel(nameof(IncentiveHelpPageViewModel.IntroductoryTitle));

            var layout = new StackLayout
            {
                Children =
                {
                    tierPicker,
                    HeaderLabel,
                    CreateBoundLabel(nameof(IncentiveHelpPageViewModel.TierTitle)),
                    CreateBoundLabel("SelectedTier.RequiredTrips"),
                    CreateBoundLabel("SelectedTier.MaximumCancelledTrips"),
                    CreateBoundLabel("SelectedTier.MinimumTripDays"),
                    CreateBoundLabel(nameof(IncentiveHelpPageViewModel.ExpectedRewardTimeline)),
                    CreateBoundLabel("SelectedTier.RequiredTrips"),
                    CreateBoundLabel("SelectedTier.MaximumCancelledTrips"),
                    CreateBoundLabel("SelectedTier.MinimumTripDays")
                }
            };

            Content = new ScrollView { Content = layout };
        }

        /// <summary>
        /// Paths resolve against the page's binding context, so dotted paths read the selected
        /// tier's properties.
        /// </summary>
        private static Label CreateBoundLabel(string path)
        {
            var label = new Label();
            label.SetBinding(Label.TextProperty, path);
            return label;
        }
    }
}
