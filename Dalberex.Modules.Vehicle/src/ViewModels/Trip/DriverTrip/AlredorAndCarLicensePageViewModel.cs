/*
 * Shows a driver trip's license and inspection images and opens a read-only preview of whichever
 * one is tapped. Trip and vehicle details arrive as navigation parameters in OnNavigatedTo. Each
 * command reads its image from those properties at execution time, wraps it with
 * GetImagePreviewFromImage and navigates with NavigateToImagePreview. HideAlredor is derived
 * reactively from the vehicle's inspection image.
 */
using Core.FE.XAM.Managers;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Models;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.ViewModels.Reactive;
using Dalberex.Common.Models;
using Dalberex.Modules.Vehicle.Models.Specs.Vehicle;
using Dalberex.Modules.Vehicle.Models.Trips.DriverTrips;
using Prism.Common;
using Prism.Navigation;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace Dalberex.Modules.Vehicle.ViewModels.Trip.DriverTrip
{
    public sealed class AlredorAndCarLicensePageViewModel : ReactivePageViewModel
    {
        #region -- Public properties --

        [Reactive]
        public DriverTripDetails TripDetails { get; set; }

        /// <summary>
        /// Set from the "VehicleDetails" navigation parameter; its inspection image drives both
        /// HideAlredor and the Alredor report command.
        /// </summary>
        [Reactive]
        public BrowseVehicleDetails VehicleDetails { get; set; }

        /// <summary>
        /// True until an inspection image arrives, so the Alredor section stays hidden while details
        /// are still loading.
        /// </summary>
        [ObservableAsProperty]
        public bool HideAlredor { get; }

        #endregion

        #region -- Public commands --

        public ReactiveCommand<Unit, Unit> AlredorReportImageCommand { get; }

        public ReactiveCommand<Unit, Unit> FrontLicenseImageCommand { get; }

        public ReactiveCommand<Unit, Unit> BackLicenseImageCommand { get; }

        #endregion

        #region -- Constructor --

        /// <summary>
        /// The Exceptions stream is subscribed to exceptionHandler.Handle before any command is
        /// created, and all three commands receive that stream and the shared NoCommandsIsExecuting
        /// observable. HideAlredor starts true because of StartWith(null). It turns false only once
        /// VehicleDetails.AutoCareInspection.Image is non-null. For example, navigating in with a
        /// vehicle whose inspection has an image sets it to false.
        /// </summary>
        public AlredorAndCarLicensePageViewModel(ICultureManager cultureManager, IExceptionHandler exceptionHandler, INavigationService navigationService)
            : base(navigationService, cultureManager)
        {
            // Add exception handling
            Exceptions.Subscribe(exceptionHandler.Handle).DisposeWith(Disposal);

            // Hide Alredor if there is no inspection
            this.WhenAnyValue(vm => vm.VehicleDetails.AutoCareInspection.Image)
                .StartWith(null as Image)
                .Select(autoCareInspectionImage => autoCareInspectionImage == null)
                .ToPropertyEx(this, vm => vm.HideAlredor);

            // Create commands
            AlredorReportImageCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteAlredorReportImageCommand, NoCommandsIsExecuting, Exceptions);
            FrontLicenseImageCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteFrontLicenseImageCommand, NoCommandsIsExecuting, Exceptions);
            BackLicenseImageCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteBackLicenseImageCommand, NoCommandsIsExecuting, Exceptions);

            // Handle IsBusy and register commands
            SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);
            RegisterNonParallelCommands(
                AlredorReportImageCommand.IsExecuting,
                FrontLicenseImageCommand.IsExecuting,
                BackLicenseImageCommand.IsExecuting);
        }

        #endregion

        #region -- Private helpers --

        /// <summary>
        /// Builds a view-only preview where editing and deleting are disabled and only download is
        /// enabled. Url is null when GetImageUri returns null, and Stream is left null.
        /// </summary>
        private static ImagePreview GetImagePreviewFromImage(Image image)
        {
            return new ImagePreview
            {
                Url = ImageManager.GetImageUri(image)?.AbsoluteUri,
                Stream = null,
                Image = ImageManager.GetImageSource(image),
                EnableEdit = false,
                EnableDownload = true,
                CanDelete = false
            };
        }

        private async Task NavigateToImagePreview(ImagePreview imagePreview)
        {
            // Passes the preview under the "ImagePreview" key, which is the key the
            // "Dalberex_ImagePreview" page has to read.
            await NavigationService.NavigateAsync("Dalberex_ImagePreview", new NavigationParameters
            {
                { "ImagePreview", imagePreview }
            });
        }

        #endregion

        #region -- Command Implementations --

        private async Task ExecuteAlredorReportImageCommand()
        {
            // Null-conditional access means a missing VehicleDetails or inspection still
            // navigates, passing a null image to GetImagePreviewFromImage.
            var image = VehicleDetails?.AutoCareInspection?.Image;
            var imagePreview = GetImagePreviewFromImage(image);
            await NavigateToImagePreview(imagePreview);
        }

        private async Task ExecuteFrontLicenseImageCommand()
        {
            var image = TripDetails?.LicenseFrontImage;
            var imagePreview = GetImagePreviewFromImage(image);
            await NavigateToImagePreview(imagePreview);
        }

        private async Task ExecuteBackLicenseImageCommand()
        {
            var image = TripDetails?.LicenseBackImage;
            var imagePreview = GetImagePreviewFromImage(image);
            await NavigateToImagePreview(imagePreview);
        }

        #endregion

        #region -- Overrides --

        /// <summary>
        /// Runs on every navigation to this page. A key missing from parameters leaves the earlier
        /// value in place rather than clearing it.
        /// </summary>
        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            // Get trip details
            if (parameters.TryGetValue("TripDetails", out DriverTripDetails tripDetails))
            {
                TripDetails = tripDetails;
            }

            // Get vehicle details
            if (parameters.TryGetValue("VehicleDetails", out BrowseVehicleDetails vehicleDetails))
            {
                // Replacing VehicleDetails re-evaluates HideAlredor through the WhenAnyValue
                // pipeline set up in the constructor.
                VehicleDetails = vehicleDetails;
            }
        }

        #endregion
    }
}
