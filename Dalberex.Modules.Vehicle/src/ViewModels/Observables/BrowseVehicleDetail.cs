/*
 * Browsed vehicle data extended with display state. The copy constructor takes the listed fields
 * from another BrowseVehicleDetails, then wires ReactiveUI pipelines that recompute Type,
 * TrimName, MainImage and CarouselImages when TransmissionType, Trim or Images change.
 * CarouselImages holds one tappable layout per vehicle image, showing a cached HD gallery image,
 * and a tap raises SelectedCarouselImage with that image's source. The parameterless constructor
 * seeds empty lists, a Submitted inspection and an empty carousel, so a blank detail has no null
 * collections.
 */
using FFImageLoading.Forms;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reactive.Linq;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Models;
using Dalberex.Common.Models;
using Dalberex.Modules.Vehicle.Enums;
using Dalberex.Modules.Vehicle.Models.Specs.Vehicle;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;
using Core.FE.XAM.Extensions;
using Dalberex.Common.Enums;
using Dalberex.Common.Extensions;
using Dalberex.Common.Models.MyVehicle;
using Dalberex.Modules.Vehicle.Models.MyVehicle;
using Dalberex.Modules.Vehicle.Models.Specs.Accessories;
using Dalberex.Modules.Vehicle.Models.Specs.Features;
using Dalberex.Modules.Vehicle.Resources;
using Image = Core.FE.XAM.Models.Image;


namespace Dalberex.Modules.Vehicle.ViewModels.Observables
{
    using View = Xamarin.Forms.View;
    public sealed class BrowseVehicleDetail : BrowseVehicleDetails
    {
        #region Private Data Members

        private readonly string _transmissionType;

        private readonly string _color;

        private readonly Image _trimColorImage;

        private readonly ObservableCollection<View> _carouselViews;

        #endregion

        #region Public Properties

        [ObservableAsProperty]
        public string Type { get; }

        [ObservableAsProperty]
        public string TrimName { get; }

        [ObservableAsProperty]
        public Image MainImage { get; }

        [ObservableAsProperty]
        public ObservableCollection<View> CarouselImages { get; }
        #endregion

        #region Events
        public event EventHandler<ImageSource> SelectedCarouselImage;

        #endregion

        #region Constructor

        public BrowseVehicleDetail()
        {
            Accessories = new List<BaseAccessory>();
            Features = new List<Feature>();
            VehicleServiceCenters = new List<Models.Specs.VehicleServiceCenters>();
            AutoCareInspection = new AutoCareInspection { VerificationStatus = VerificationStatus.Submitted };
            // ToPropertyEx backs the read-only CarouselImages with a helper; here it emits a
            // single empty collection.
            Observable.Return(new ObservableCollection<View>())
                .ToPropertyEx(this, vm => vm.CarouselImages, new ObservableCollection<View>());
        }


        /// <summary>
        /// Chains to the parameterless constructor first, so its defaults are set and then
        /// overwritten by the source's values.
        /// </summary>
        public BrowseVehicleDetail(BrowseVehicleDetails vehicle) : this()
        {
            ClientReferenceNumber = vehicle.ClientReferenceNumber;
            VehicleCode = vehicle.VehicleCode;
            ChassisNumber = vehicle.ChassisNumber;
            Description = vehicle.Description;
            OwnerId = vehicle.OwnerId;
            OwnerName = vehicle.OwnerName;
            ManufactureYear = vehicle.ManufactureYear;
            Cc = vehicle.Cc;
            TransmissionType = vehicle.TransmissionType;
            Make = vehicle.Make;
            Model = vehicle.Model;
            Trim = vehicle.Trim;
            OdometerRange = vehicle.OdometerRange;
            AutoCareInspectionStatus = vehicle.AutoCareInspectionStatus;
            AutoCareInspection = vehicle.AutoCareInspection;
            Images = vehicle.Images;
            Address = vehicle.Address;
            License = vehicle.License;
            Accessories = vehicle.Accessories;
            Features = vehicle.Features;
            IsStandardInsurance = vehicle.IsStandardInsurance;
            ModelPriceCategory = vehicle.ModelPriceCategory;
            // TripPreferences goes through Clone() instead of being assigned directly like the
            // other members.
            TripPreferences = vehicle.TripPreferences.Clone();
            VehicleServiceCenters = vehicle.VehicleServiceCenters;
            Bookings = vehicle.Bookings;
            Schedule = vehicle.Schedule;
            Profile = vehicle.Profile;
            VehicleRatesAndReviews = vehicle.VehicleRatesAndReviews;
            VehicleRatingAverage = vehicle.VehicleRatingAverage;
            IsSmokingAllowed = vehicle.IsSmokingAllowed;
            IsDelivery = vehicle.IsDelivery;
            DeliveryDistance = vehicle.DeliveryDistance;
            IsFavorite = vehicle.IsFavorite;
            FavoriteSource = vehicle.FavoriteSource;
            Status = vehicle.Status;
            IsOpenForDrivingService = vehicle.IsOpenForDrivingService;
            IsOpenForRent = vehicle.IsOpenForRent;
            AddingDate = vehicle.AddingDate;
            IsPublished = vehicle.IsPublished;
            PublishDate = vehicle.PublishDate;
            PublishedBy = vehicle.PublishedBy;
            UnpublishDate = vehicle.UnpublishDate;
            UnpublishedBy = vehicle.UnpublishedBy;
            IsSuspended = vehicle.IsSuspended;
            SuspensionReason = vehicle.SuspensionReason;
            SuspensionByName = vehicle.SuspensionByName;
            SuspensionDate = vehicle.SuspensionDate;

            // WhenAnyValue emits the current value at once and then on each change, so Type is
            // filled immediately. Automatic maps to the automatic label, and every other
            // transmission value maps to manual.
            this.WhenAnyValue(vm => vm.TransmissionType).Select(transmissionType =>
            {
                return transmissionType == TransmissionType.Automatic ? AppResource.automatic : AppResource.manual;
            }).ToPropertyEx(this, vm => vm.Type, string.Empty);

            // A null Trim still yields the trim label followed by a space, because interpolation
            // turns a null name into an empty string.
            this.WhenAnyValue(vm => vm.Trim).Select(trim => $"{AppResource.trim} {trim?.Name}")
                .ToPropertyEx(this, vm => vm.TrimName);

            // The first image from GetImages becomes MainImage; a null Images, or one with no
            // images, gives null.
            this.WhenAnyValue(vm => vm.Images)
                .Select(images => images?.GetImages().FirstOrDefault()).ToPropertyEx(this, vm => vm.MainImage);

            // Rebuilds every carousel view each time Images changes. A null Images gives an empty
            // collection.
            this.WhenAnyValue(vm => vm.Images)
                .Select(images => images == null ? new ObservableCollection<View>() : images.GetImages().Select(image =>
                    {
                        // Each image gets its own StackLayout wrapper because the tap recognizer
                        // sits on the layout, and the handler finds the image as the layout's
                        // first child.
                        var stackLayout = new StackLayout
                        {
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            VerticalOptions = LayoutOptions.FillAndExpand
                        };

                        // ImageManager.GetImageUri supplies the HdGallery-size URI; AspectFill
                        // makes the image cover the slot.
                        var cachedImage = new CachedImage
                        {
                            HorizontalOptions = LayoutOptions.FillAndExpand,
                            VerticalOptions = LayoutOptions.FillAndExpand,
                            Source = ImageSource.FromUri(ImageManager.GetImageUri(image, ImageSize.HdGallery)),
                            Aspect = Aspect.AspectFill
                        };
                        stackLayout.Children.Add(cachedImage);

                        var longTapGestureRecognizer = new TapGestureRecognizer();
                        // The handler reads the sender instead of the captured image, so it acts
                        // on whatever is the layout's first child at tap time. A sender that is
                        // not a StackLayout, or a first child that is not a CachedImage, is
                        // ignored.
                        longTapGestureRecognizer.Tapped += (sender, eventArgs) =>
                        {
                            if (!(sender is StackLayout stackLayout))
                                return;
                            var view = stackLayout.Children.FirstOrDefault();
                            if (!(view is CachedImage cachedImage))
                                return;
                            // Raised with this detail as sender; the null-conditional call does
                            // nothing when there are no subscribers.
                            SelectedCarouselImage?.Invoke(this, cachedImage.Source);
                        };
                        stackLayout.GestureRecognizers.Add(longTapGestureRecognizer);

                        return stackLayout;
                    }).Cast<View>().ToObservableCollection()
                ).ToPropertyEx(this, vm => vm.CarouselImages, new ObservableCollection<View>());
        }
        #endregion
    }
}
