/*
 * Sets up the vehicle details page. The constructor attaches tap gestures to three views, each
 * bound by command name to the view model. On appearing, the page waits for the first non-null
 * view model, then binds busy state and carousel images one way, and ties both bindings to
 * Disposables.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Core.FE.XAM.Pages.Reactive;
using Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle;
using Prism.Navigation;
using ReactiveUI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.BrowseVehicle
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class BrowseVehicleDetailsPage : ReactiveContentPage<BrowseVehicleDetailsPageViewModel>, IDestructible
    {
        public BrowseVehicleDetailsPage()
        {
            InitializeComponent();

            AddTapCommand(OpenOwnerProfileButton, nameof(BrowseVehicleDetailsPageViewModel.UnknownCommand));
            AddTapCommand(ShowOtherFeaturesButton, nameof(BrowseVehicleDetailsPageViewModel.ShowOtherFeaturesCommand));
            AddTapCommand(ShowMapDialogButton, nameof(BrowseVehicleDetailsPageViewModel.ShowMapDialogCommand));
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Take(1) sets up the bindings only once per subscription, after ViewModel first
            // becomes non-null.
            this.WhenAnyValue(x => x.ViewModel)
                .WhereNotNull()
                .Take(1)
                .Subscribe(x =>
                {
                    this.OneWayBind(ViewModel, vm => vm.IsBusy, v => v.IsBusy)
                    .DisposeWith(Disposables);

                    this.OneWayBind(ViewModel, vm => vm.VehicleDetailsModel!.CarouselImages, v => v.VehicleImagesCarousel.ItemsSource)
                    .DisposeWith(Disposables);
                });
        }

        private static void AddTapCommand(View view, string commandPath)
        {
            var tapGestureRecognizer = new TapGestureRecognizer();
            // The command path resolves against the recognizer's binding context, which it
            // inherits from the view it is added to.
            tapGestureRecognizer.SetBinding(TapGestureRecognizer.CommandProperty, commandPath);
            view.GestureRecognizers.Add(tapGestureRecognizer);
        }
    }
}
