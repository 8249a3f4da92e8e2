/*
 * The page's constructor ties each filter, sort and view button to the CanExecute stream of a
 * matching view model command. A button is shown as enabled from the start and gets its visibility
 * updated only when that stream's value changes. A separate subscription to the view model's
 * BrowseVehicleListPages value picks the selected or unselected image for the list and map
 * buttons. Every subscription is added to ViewBindings, so they all end together when the page's
 * bindings are disposed.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Core.FE.XAM.Utilities;
using Dalberex.Common.Extensions;
using Dalberex.Modules.Vehicle.ViewModels;
using Dalberex.Modules.Vehicle.Views.DriverPages.Controls;
using ReactiveUI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Dalberex.Modules.Vehicle.Enums;
using Core.FE.XAM.Pages.Reactive;

namespace Dalberex.Modules.Vehicle.Views.BrowseVehicle
{
    public sealed partial class BrowseVehicleListPage : ReactiveTabbedContentPage<BrowsingVehiclesPageViewModel>
    {
        private BrowseCard _browseCard;
        private BrowseOnMap _browseOnMapCard;

        public BrowseVehicleListPage ()
        {
            InitializeComponent ();
            // This is a direct cast from the application resources, so the constructor throws if
            // the InactiveOpacity key is missing or does not hold a double; the value is read once
            // and shared by every button subscription below.
            var inactiveOpacity = (double)Application.Current.Resources["InactiveOpacity"];

            // WhenAnyObservable moves to the new command's CanExecute whenever ViewModel or the
            // command property changes. StartWith(true) treats the button as executable before the
            // first value arrives, and DistinctUntilChanged calls ToggleVisibility only on real
            // changes, so true, true, false gives two calls. The same pattern repeats for each
            // button below.
            this.WhenAnyObservable( x => x.ViewModel.OpenLocationAndCalendarCommand.CanExecute )
                .StartWith( true )
                .DistinctUntilChanged()
                .Subscribe( canExecute => LocationAndCalendarButton.ToggleVisibility( canExecute, inactiveOpacity ) )
                .DisposeWith( ViewBindings );

            this.WhenAnyObservable( x => x.ViewModel.OpenFiltersPageCommand.CanExecute )
                .StartWith( true )
                .DistinctUntilChanged()
                .Subscribe( canExecute => FiltersButton.ToggleVisibility( canExecute, inactiveOpacity ) )
                .DisposeWith( ViewBindings );

            this.WhenAnyObservable( x => x.ViewModel.OpenSortPopUpCommand.CanExecute )
               .StartWith( true )
               .DistinctUntilChanged()
               .Subscribe( canExecute => SortButton.ToggleVisibility( canExecute, inactiveOpacity ) )
               .DisposeWith( ViewBindings );

            this.WhenAnyObservable( x => x.ViewModel.OpenPricingPopUpCommand.CanExecute )
               .StartWith( true )
               .DistinctUntilChanged()
               .Subscribe( canExecute => PricingButton.ToggleVisibility( canExecute, inactiveOpacity ) )
               .DisposeWith( ViewBindings );

            this.WhenAnyObservable( x => x.ViewModel.OpenTransmissionPopUpCommand.CanExecute )
               .StartWith( true )
               .DistinctUntilChanged()
               .Subscribe( canExecute => TransmissionButton.ToggleVisibility( canExecute, inactiveOpacity ) )
               .DisposeWith( ViewBindings );

            this.WhenAnyObservable( x => x.ViewModel.OpenCarTypePopUpCommand.CanExecute )
               .StartWith( true )
               .DistinctUntilChanged()
               .Subscribe( canExecute => TypeButton.ToggleVisibility( canExecute, inactiveOpacity ) )
               .DisposeWith( ViewBindings );

            this.WhenAnyObservable( x => x.ViewModel.OpenModelYearPopUpCommand.CanExecute )
               .StartWith( true )
               .DistinctUntilChanged()
               .Subscribe( canExecute => YearRangeButton.ToggleVisibility( canExecute, inactiveOpacity ) )
               .DisposeWith( ViewBindings );

            this.WhenAnyObservable( x => x.ViewModel.OpenGetApprovedScreenCommand.CanExecute )
               .StartWith( true )
               .DistinctUntilChanged()
               .Subscribe( canExecute => GetApprovedButton.ToggleVisibility( canExecute, inactiveOpacity ) )
               .DisposeWith( ViewBindings );

            this.WhenAnyObservable( x => x.ViewModel.OpenGetExtraScreenCommand.CanExecute )
               .StartWith( true )
               .DistinctUntilChanged()
               .Subscribe( canExecute => GetExtraButton.ToggleVisibility( canExecute, inactiveOpacity ) )
               .DisposeWith( ViewBindings );

            // The map and list switch buttons follow the same visibility rule as the filter
            // buttons, separately from the image selection further down.
            this.WhenAnyObservable( x => x.ViewModel.ViewMapCommand.CanExecute )
                .StartWith( true )
                .DistinctUntilChanged()
                .Subscribe( canExecute => ViewMapButton.ToggleVisibility( canExecute, inactiveOpacity ) )
                .DisposeWith( ViewBindings );

            this.WhenAnyObservable( x => x.ViewModel.ViewListCommand.CanExecute )
                .StartWith( true )
                .DistinctUntilChanged()
                .Subscribe( canExecute => ViewListButton.ToggleVisibility( canExecute, inactiveOpacity ) )
                .DisposeWith( ViewBindings );

            // To avoid error from resource retrieval, use the as casting
            var unselectedListImage = Resources["UnselectedListImage"] as ImageSource;
            // As with the other images, a resource of the wrong type gives null here, and that
            // null becomes the button's Source.
            var selectedListImage = Resources["SelectedListImage"] as ImageSource;
            var unselectedMapImage = Resources[ "UnselectedMapImage" ] as ImageSource;
            var selectedMapImage = Resources[ "SelectedMapImage" ] as ImageSource;

            // DistinctUntilChanged keeps both images from being reassigned when the same page
            // value is raised again.
            this.WhenAnyValue( x => x.ViewModel.BrowseVehicleListPages )
                .DistinctUntilChanged()
                .Subscribe( browseVehicleListPages =>
                {
                    // Only BrowseListPage marks the list button as selected. Every other defined
                    // value shows the unselected list image.
                    ViewListImage.Source = browseVehicleListPages switch
                    {
                        BrowseVehicleListPages.None => unselectedListImage,
                        BrowseVehicleListPages.BrowseListPage => selectedListImage,
                        BrowseVehicleListPages.SearchPage => unselectedListImage,
                        BrowseVehicleListPages.OngoingTripPage => unselectedListImage,
                        BrowseVehicleListPages.DeepLink => unselectedListImage,
                        _ => throw new InvalidEnumArgumentException(
                            nameof( browseVehicleListPages ),
                            (int)browseVehicleListPages,
                            typeof( BrowseVehicleListPages ) )
                    };

                    // Only SearchPage marks the map button as selected, so SearchPage gives list
                    // unselected and map selected, while BrowseListPage gives the reverse.
                    ViewMapImage.Source = browseVehicleListPages switch
                    {
                        BrowseVehicleListPages.None => unselectedMapImage,
                        BrowseVehicleListPages.BrowseListPage => unselectedMapImage,
                        BrowseVehicleListPages.SearchPage => selectedMapImage,
                        BrowseVehicleListPages.OngoingTripPage => unselectedMapImage,
                        BrowseVehicleListPages.DeepLink => unselectedMapImage,
                        _ => throw new InvalidEnumArgumentException(
                            nameof( browseVehicleListPages ),
                            (int)browseVehicleListPages,
                            typeof( BrowseVehicleListPages ) )
                    };
                } )
                .DisposeWith( ViewBindings );
        }

        /// <summary>
        /// Sets the Grid attached properties so the view fills exactly one cell, row 1 and column
        /// 0. These values take effect only once the view is a child of a Grid.
        /// </summary>
        private static void SetPositionCorrectly( BindableObject view )
        {
            Grid.SetRow( view, 1 );
            Grid.SetRowSpan( view, 1 );
            Grid.SetColumn( view, 0 );
            Grid.SetColumnSpan( view, 1 );
        }
    }
}
