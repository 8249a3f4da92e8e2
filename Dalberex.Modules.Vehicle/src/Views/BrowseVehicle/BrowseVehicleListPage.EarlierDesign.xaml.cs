/*
 * Keeps the page's toolbar buttons and its list and map tab icons in step with the view model's
 * master panel while the page is on screen. On each appearance it drops any earlier subscriptions.
 * It then subscribes to can-execute changes of eleven master-panel commands, showing or dimming
 * each matching button through ToggleVisibility with one shared inactive opacity. It also watches
 * the selected list page to swap the list and map icons between their selected and unselected
 * images. All subscriptions live in one CompositeDisposable that OnDisappearing disposes, and a
 * click handler opens the notification preferences popup.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Reactive.Disposables;
using Core.FE.XAM.Pages.Reactive;
using Core.FE.XAM.Utilities;
using Xamarin.Forms.Xaml;
using Dalberex.Modules.Vehicle.Enums;
using Dalberex.Modules.Vehicle.ViewModels;
using ReactiveUI;
using ReactiveUI.Events.XamForms;
using ReactiveUI.XamForms;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Dalberex.Modules.Vehicle.Views.BrowseVehicle
{
    [SuppressMessage("Design", "CA1010:Generic interface should also be implemented", Justification = "No need.")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [Preserve(AllMembers = true, Conditional = false)]
    [SuppressMessage("Design", "CA1001:Types that own disposable fields should be disposable", Justification = "No need.")]
    [SuppressMessage("Naming", "CA1711:Identifiers should not have incorrect suffix", Justification = "No need.")]
    [DesignTimeVisible(false)]
    public sealed partial class BrowseVehicleListPage : ReactiveTabbedContentPage<BrowsingVehiclesPageViewModel>
    {
        /// <summary>
        /// Holds the subscriptions of the current appearance; it stays null until OnAppearing first
        /// runs with a view model.
        /// </summary>
        [SuppressMessage("Performance", "RCS1170:Use read-only auto-implemented property.", Justification = "Built in bucket.")]
        private CompositeDisposable? disposables;

        /// <summary>
        /// Initializes a new instance of the <see cref="BrowseVehicleListPage"/> class.
        /// </summary>
        public BrowseVehicleListPage() : base()
        {
            // Builds the XAML controls, so the named buttons and images used in OnAppearing exist
            // before the page first appears.
            this.InitializeComponent();
        }

        /// <inheritdoc />
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Disposes the set from a previous appearance so that returning to the page does not
            // stack a second set of handlers. If the method then returns early, the field keeps
            // that disposed set.
            disposables?.Dispose();

            // Without a view model there is nothing to bind, so the page holds no live
            // subscriptions until it appears again with one.
            if (ViewModel == null)
            {
                return;
            }

            // Buttons whose command cannot execute use this opacity; the value falls back to 0.3
            // when the chain yields null.
            var inactiveOpacity = ViewModel?.BrowsingVehiclesViewModel.MasterPanel.InactiveOpacity ?? 0.3;
            // All four images come from the page's resource dictionary; a missing key or an entry
            // that is not an ImageSource makes this step fail.
            ImageSource unselectedListImage = (ImageSource)Resources["UnselectedListImage"];
            ImageSource selectedListImage = (ImageSource)Resources["SelectedListImage"];
            ImageSource unselectedMapImage = (ImageSource)Resources["UnselectedMapImage"];
            ImageSource selectedMapImage = (ImageSource)Resources["SelectedMapImage"];
            var masterPanel = ViewModel!.BrowsingVehiclesViewModel.MasterPanel;

            // Every subscription goes into one composite, so OnDisappearing or the next
            // OnAppearing can release them together.
            disposables = new CompositeDisposable
            {
                CommandUtilities.WhenCanExecuteChanged(masterPanel.LocationAndCalendarButtonCommand, canExecute =>
                    LocationAndCalendarButton.ToggleVisibility(canExecute, inactiveOpacity)),

                CommandUtilities.WhenCanExecuteChanged(masterPanel.FiltersButtonCommand, canExecute =>
                    FiltersButton.ToggleVisibility(canExecute, inactiveOpacity)),

                CommandUtilities.WhenCanExecuteChanged(masterPanel.SortButtonCommand, canExecute =>
                    SortButton.ToggleVisibility(canExecute, inactiveOpacity)),

                CommandUtilities.WhenCanExecuteChanged(masterPanel.PricingButtonCommand, canExecute =>
                    PricingButton.ToggleVisibility(canExecute, inactiveOpacity)),

                CommandUtilities.WhenCanExecuteChanged(masterPanel.TransmissionButtonCommand, canExecute =>
                    TransmissionButton.ToggleVisibility(canExecute, inactiveOpacity)),

                CommandUtilities.WhenCanExecuteChanged(masterPanel.TypeButtonCommand, canExecute =>
                    TypeButton.ToggleVisibility(canExecute, inactiveOpacity)),

                CommandUtilities.WhenCanExecuteChanged(masterPanel.YearRangeButtonCommand, canExecute =>
                    YearRangeButton.ToggleVisibility(canExecute, inactiveOpacity)),

                CommandUtilities.WhenCanExecuteChanged(masterPanel.GetApprovedCommand, canExecute =>
                    GetApprovedButton.ToggleVisibility(canExecute, inactiveOpacity)),

                CommandUtilities.WhenCanExecuteChanged(masterPanel.GetExtraCommand, canExecute =>
                    GetExtraButton.ToggleVisibility(canExecute, inactiveOpacity)),

                CommandUtilities.WhenCanExecuteChanged(masterPanel.ViewMapButtonCommand, canExecute =>
                    ViewMapButton.ToggleVisibility(canExecute, inactiveOpacity)),

                CommandUtilities.WhenCanExecuteChanged(masterPanel.ViewListButtonCommand, canExecute =>
                    ViewListButton.ToggleVisibility(canExecute, inactiveOpacity)),

                ViewModel.WhenAnyValue(x => x.BrowsingVehiclesViewModel.MasterPanel.SelectedBrowseVehicleListPages)
                    .Subscribe(browseVehicleListPages => {
                        // Only BrowseListPage marks the list icon as selected; SearchPage, for
                        // example, leaves it unselected. Any value outside the enum throws
                        // InvalidEnumArgumentException inside the subscription.
                        ViewListImage.Source = browseVehicleListPages switch
                        {
                            BrowseVehicleListPages.None => unselectedListImage,
                            BrowseVehicleListPages.BrowseListPage => selectedListImage,
                            BrowseVehicleListPages.SearchPage => unselectedListImage,
                            BrowseVehicleListPages.OngoingTripPage => unselectedListImage,
                            BrowseVehicleListPages.DeepLink => unselectedListImage,
                            _ => throw new InvalidEnumArgumentException(nameof(browseVehicleListPages), (int)browseVehicleListPages, typeof(BrowseVehicleListPages)),
                        };
                        // Mirrors the list icon: only SearchPage shows the selected map image. At
                        // most one of the two icons is selected, and None leaves both unselected.
                        ViewMapImage.Source = browseVehicleListPages switch
                        {
                            BrowseVehicleListPages.None => unselectedMapImage,
                            BrowseVehicleListPages.BrowseListPage => unselectedMapImage,
                            BrowseVehicleListPages.SearchPage => selectedMapImage,
                            BrowseVehicleListPages.OngoingTripPage => unselectedMapImage,
                            BrowseVehicleListPages.DeepLink => unselectedMapImage,
                            _ => throw new InvalidEnumArgumentException(nameof(browseVehicleListPages), (int)browseVehicleListPages, typeof(BrowseVehicleListPages)),
                        };
                    }),
            };
        }

        /// <inheritdoc />
        protected override void OnDisappearing()
        {
            // Releasing the subscriptions here stops the handlers from touching the buttons while
            // the page is off screen.
            disposables?.Dispose();

            base.OnDisappearing();
        }

        private void PreferencesButton_OnClick(object sender, EventArgs e)
        {
            // The returned task is discarded, so the click handler returns at once; nothing is
            // requested when the view model is null.
            _ = ViewModel?.NotificationsPreferencesPopupRequest.NavigateModallyWithPopup();
        }
    }
}
