/*
 * Connects a vehicle details page to its view model through ReactiveUI bindings, builds two data
 * templates in code, and dims four controls to match the booking command's CanExecute state. The
 * constructor runs the XAML setup first, then the bindings, then the templates, because the later
 * steps read named controls such as UserComments. Each binding passed to DisposeWith goes into one
 * shared CompositeDisposable, and Destroy disposes it when Prism tears the page down.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Xamarin.Forms;
using Xamarin.Forms.PancakeView;
using Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle;
using Dalberex.Modules.Vehicle.Views.Controls;
using Core.FE.XAM.Pages.Reactive;
using ReactiveUI;
using System.Threading.Tasks;
using Prism.Navigation;
using Core.FE.XAM.Utilities;

namespace Dalberex.Modules.Vehicle.Views.BrowseVehicle
{
    public sealed partial class BrowseVehicleDetailsPage : ReactiveContentPage<BrowseVehicleDetailsPageViewModel>, IDestructible
    {
        /// <summary>
        /// Creates the controls first so the named elements exist before bindings and templates are
        /// attached to them.
        /// </summary>
        public BrowseVehicleDetailsPage()
        {
            InitializeComponent();

            InitializeCommands();
            InitializeTemplates();
            // Every ToggleVisibility call below receives this same opacity of 0.5.
            double inactiveOpacity = 0.5;

            // WhenAnyObservable follows the ViewModel and BookCarCommand properties, so a replaced
            // view model or command switches the stream to the new command's CanExecute.
            var canBookCar = this.WhenAnyObservable(x => x.ViewModel.BookCarCommand.CanExecute);

            // The four subscriptions share one stream, so all four controls receive the same flag
            // each time it changes.
            canBookCar
                .Subscribe(canExecute => VehicleImagesCarousel.ToggleVisibility( canExecute, inactiveOpacity));

            canBookCar
                .Subscribe(canExecute => ShowOtherFeaturesButton.ToggleVisibility( canExecute, inactiveOpacity));

            canBookCar
                .Subscribe(canExecute => ShowMapDialogButton.ToggleVisibility( canExecute, inactiveOpacity));

            canBookCar
                .Subscribe(canExecute => OpenOwnerProfileButton.ToggleVisibility( canExecute, inactiveOpacity));

            // Removes the BindingContext set locally on TripDetails when the page disappears; no
            // asynchronous work is done, so the callback returns an already completed task.
            this.WhenDisappearingAsync((parameter) =>
            {
                this.TripDetails.ClearValue(BindingContextProperty);

                return Task.CompletedTask;
            });
        }

        /// <summary>
        /// Disposing the composite removes every binding registered with DisposeWith in
        /// InitializeCommands.
        /// </summary>
        public void Destroy()
        {
            BindCommandsDisposable.Dispose();
        }

        #region Commands

        public CompositeDisposable BindCommandsDisposable { get; private set; }

        private void InitializeCommands()
        {
            // A new composite is created before any binding is registered, so DisposeWith never
            // receives a null container.
            BindCommandsDisposable = new CompositeDisposable();

            this.BindCommand(ViewModel, vm => vm.OpenReviewsPageCommand, v => v.ReviewsPageButton).DisposeWith(BindCommandsDisposable);
            // OwnerRate feeds two targets: the gesture area's BindingContext here, and a label's
            // text further down.
            this.OneWayBind(ViewModel, vm => vm.OwnerRate, v => v.OwnerData.OwnerProfileGestures.BindingContext).DisposeWith(BindCommandsDisposable);
            this.OneWayBind(ViewModel, vm => vm.VehicleDetailsModel.VehicleRatesAndReviews, v => v.UserComments.ItemsSource).DisposeWith(BindCommandsDisposable);
            this.BindCommand(ViewModel, vm => vm.OpenOwnerProfileCommand, v => v.OpenOwnerProfileButton).DisposeWith(BindCommandsDisposable);
            this.OneWayBind(ViewModel, vm => vm.OwnerImage, v => v.OwnerData.ProfileImage.Source).DisposeWith(BindCommandsDisposable);
            this.OneWayBind(ViewModel, vm => vm.UserName, v => v.OwnerData.Name.Text).DisposeWith(BindCommandsDisposable);
            this.OneWayBind(ViewModel, vm => vm.OwnerRate, v => v.OwnerData.BorrowsCountAndTotalRates.Text).DisposeWith(BindCommandsDisposable);
            // TotalMinutes is a double, so a duration of 90 seconds is displayed as 1.5.
            this.OneWayBind(ViewModel, vm => vm.ResponseDuration.TotalMinutes, v => v.ResponseDurationLabel.Text).DisposeWith(BindCommandsDisposable);
            this.BindCommand(ViewModel, vm => vm.BookCarCommand, v => v.BookCarButton).DisposeWith(BindCommandsDisposable);


            // On other platforms these two commands and the carousel get no bindings from this
            // method.
            if (Device.RuntimePlatform == Device.Android)
            {
              this.BindCommand(ViewModel, vm => vm.ShowOtherFeaturesCommand, v => v.ShowOtherFeaturesButton).DisposeWith(BindCommandsDisposable);
              this.BindCommand(ViewModel, vm => vm.ShowMapDialogCommand, v => v.ShowMapDialogButton).DisposeWith(BindCommandsDisposable);
              // The carousel's BindingContext is the whole details model, while its ItemsSource is
              // only that model's image list.
              this.OneWayBind(ViewModel, vm => vm.VehicleDetailsModel, x => x.VehicleImagesCarousel.BindingContext);
              this.OneWayBind(ViewModel, vm => vm.VehicleDetailsModel.VehicleImages, x=> x.VehicleImagesCarousel.ItemsSource);
            }
        }
        #endregion

        #region Templates

        private void InitializeTemplates()
        {
            // The template is added after InitializeComponent, so StaticResource lookups made
            // while the XAML loads can't find it.
            Resources.Add("ViewContentTemplate", CreateViewContentTemplate());
            UserComments.ItemTemplate = CreateReviewCardTemplate();
        }

        private static DataTemplate CreateViewContentTemplate()
        {
            return new DataTemplate(() =>
            {
                var contentView = new ContentView
                {
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                // The "." path binds Content to the item itself, so each item must be a View to
                // appear inside the ContentView.
                contentView.SetBinding(ContentView.ContentProperty, ".");
                return contentView;
            });
        }

        private static DataTemplate CreateReviewCardTemplate()
        {
            // Each review becomes a rounded card 300 units wide with 20 units of padding, and it
            // holds a VehicleReviewCard that inherits the item as its BindingContext.
            return new DataTemplate(() => new PancakeView
            {
                WidthRequest = 300,
                Margin = new Thickness(0),
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.Fill,
                Padding = new Thickness(20),
                CornerRadius = new CornerRadius(5),
                Border = new Border
                {
                    Color = Color.FromHex("#36707070"),
                    Thickness = 1
                },
                Content = new VehicleReviewCard
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Center
                }
            });
        }

        #endregion
    }
}
