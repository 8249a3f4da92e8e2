/*
 * Backs a page where a driver reports an accident that happened on a trip. It holds the accident
 * time and place, the kind of accident, a description, police report details, up to four
 * vehicle-side photos and whether other cars were damaged, each paired with a validatable object
 * that the validation commands check. InitializeAsync fills the trip and vehicle details from
 * navigation parameters, either as ready objects or as codes to look up. The capture methods open
 * the camera or a preview page and keep each photo's on-disk file and stored image in paired
 * properties. ExecuteCaptureNextCommand packs every value into a ReportTripAccident, then either
 * passes it to the repair-centers page or submits it directly, depending on the vehicle's
 * insurance.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Extensions;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Models;
using Core.FE.XAM.Services.Identity.Abstractions;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.Validations;
using Core.FE.XAM.Validations.Abstractions.Interfaces;
using Core.FE.XAM.Validations.Commands;
using Core.FE.XAM.ViewModels.Reactive;
using Dalberex.Common.Models;
using Dalberex.Common.Models.Address;
using Dalberex.Modules.Vehicle.Enums;
using Dalberex.Modules.Vehicle.Extensions;
using Dalberex.Modules.Vehicle.Managers;
using Dalberex.Modules.Vehicle.Models.AccidentFlow;
using Dalberex.Modules.Vehicle.Models.Specs.Vehicle;
using Dalberex.Modules.Vehicle.Models.Trips;
using Dalberex.Modules.Vehicle.Models.Trips.DriverTrips;
using Dalberex.Modules.Vehicle.Services.Trips;
using Dalberex.Modules.Vehicle.Services.Trips.Accident;
using Dalberex.Modules.Vehicle.Services.Vehicle;
using Dalberex.Modules.Vehicle.ViewModels.Observables;
using DynamicData;
using EnumsNET;
using Humanizer;
using Plugin.Media.Abstractions;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Syncfusion.SfCalendar.XForms;
using static Dalberex.Modules.Vehicle.Resources.AppResource;
using static Core.FE.XAM.Resources.AppResource;
using Image = Core.FE.XAM.Models.Image;
using ImageSource = Xamarin.Forms.ImageSource;
using AppResource = Dalberex.Modules.Vehicle.Resources.AppResource;

namespace Dalberex.Modules.Vehicle.ViewModels.Trip.DriverTrip
{
    /// <summary>
    /// Driver report accident page view model.
    /// </summary>
    public sealed partial class DriverReportAccidentPageViewModel : ReactivePageViewModel
    {
        #region Private fields

        /// <summary>
        /// Storage container passed to every photo capture and every delete on this page, so all
        /// five image slots upload to and delete from the same container.
        /// </summary>
        private const Core.FE.XAM.Enums.AzureCloudStorageContainer StorageContainer = Core.FE.XAM.Enums.AzureCloudStorageContainer.AccidentReports;
        
        /// <summary>
        /// Picker index meaning nothing is chosen yet; the reason, police and other-cars picker
        /// indexes all start at this value.
        /// </summary>
        private const int UnselectedIndex = -1;

        /// <summary>
        /// Services injected into the view model. In the code here, the media helper takes and
        /// deletes photos, the accident service submits the report, and the dialog service shows
        /// the confirmation after submitting.
        /// </summary>
        private readonly IExceptionHandler _exceptionHandler;
        private readonly IPageDialogService _pageDialogService;
        private readonly IMediaHelper _mediaHelper;
        private readonly IAccidentService _accidentService;
        private readonly ITripService _tripService;
        private readonly IVehicleService _vehicleService;

        #endregion
        
        #region Trip and vehicle details

        /// <summary>
        /// Gets or sets the trip details.
        /// </summary>
        [Reactive]
        public DriverTripDetails TripDetails { get; set; }

        /// <summary>
        /// Gets or sets the vehicle details.
        /// </summary>
        [Reactive]
        public BrowseVehicleDetails VehicleDetails { get; set; }

        #endregion
        
        #region Accident Date and Time

        /// <summary>
        /// Gets or sets the selected date.
        /// </summary>
        [Reactive]
        public DateTime? SelectedDate { get; set; } 
        
        /// <summary>
        /// Gets or sets the selected time.
        /// </summary>
        [Reactive]
        public TimeSpan SelectedTime { get; set; }

        /// <summary>
        /// Read-only value produced by an observable rather than set directly.
        /// ExecuteCaptureNextCommand casts it to DateTime, so it must hold a value before that
        /// command runs.
        /// </summary>
        [ObservableAsProperty]
        public DateTime? SelectedDateTime { get; }
        
        /// <summary>
        /// Gets or sets the selected date time validatable object.
        /// </summary>
        [Reactive]
        public ValidatableObject<string> SelectedDateTimeValidatableObject { get; set; }

        #endregion 
        
        #region Address
        
        /// <summary>
        /// Gets or sets the country.
        /// </summary>
        [Reactive]
        public Country Country { get; set; }
        
        /// <summary>
        /// Gets the cities.
        /// </summary>
        [ObservableAsProperty]
        public List<City> Cities { get; }
        
        /// <summary>
        /// Gets or sets the selected city.
        /// </summary>
        [Reactive]
        public City SelectedCity { get; set; }
        
        /// <summary>
        /// Gets or sets the selected city name validatable object.
        /// </summary>
        [Reactive]
        public ValidatableObject<string> SelectedCityNameValidatableObject { get; set; }
        
        /// <summary>
        /// Gets the areas.
        /// </summary>
        [ObservableAsProperty]
        public List<Area> Areas { get; }
        
        /// <summary>
        /// Gets or sets the selected area.
        /// </summary>
        [Reactive]
        public Area SelectedArea { get; set; }
        
        /// <summary>
        /// Gets or sets the selected area name validatable object.
        /// </summary>
        [Reactive]
        public ValidatableObject<string> SelectedAreaNameValidatableObject { get; set; }

        #endregion 
        
        #region Report reasons
        
        /// <summary>
        /// Gets or sets the report reasons.
        /// </summary>
        [Reactive]
        public ObservableCollection<BaseLookupClass> ReportReasons { get; set; }
        
        /// <summary>
        /// Gets or sets the selected report reason index.
        /// </summary>
        [Reactive]
        public int SelectedReportReasonIndex { get; set; } = UnselectedIndex;
        
        /// <summary>
        /// Gets the selected report reason.
        /// </summary>
        [ObservableAsProperty]
        public AccidentNature? SelectedReportReason { get; } 
        
        /// <summary>
        /// Gets or sets the selected report reason validatable object.
        /// </summary>
        [Reactive]
        public ValidatableObject<string> SelectedReportReasonValidatableObject { get; set; }

        #endregion 
        
        #region Other reason
        
        /// <summary>
        /// Gets or sets the other reason validatable object.
        /// </summary>
        [Reactive]
        public ValidatableObject<string> OtherReasonValidatableObject { get; set; }

        #endregion 
        
        #region Accident description
        
        /// <summary>
        /// Gets or sets the accident description validatable object.
        /// </summary>
        [Reactive]
        public ValidatableObject<string> AccidentDescriptionValidatableObject { get; set; }

        #endregion 
        
        #region Was reported to police choices
        
        /// <summary>
        /// Gets or sets the was reported to police choices.
        /// </summary>
        [Reactive]
        public ObservableCollection<BaseLookup> WasReportedToPoliceChoices { get; set; } 
        
        /// <summary>
        /// Gets or sets the selected was reported to police choice index.
        /// </summary>
        [Reactive]
        public int SelectedWasReportedToPoliceChoiceIndex { get; set; } = UnselectedIndex;
        
        /// <summary>
        /// Gets the was reported to police.
        /// </summary>
        [ObservableAsProperty]
        public bool? WasReportedToPolice { get; }
        
        /// <summary>
        /// Gets or sets the selected was reported to police choice name validatable object. 
        /// </summary>
        [Reactive]
        public ValidatableObject<string> SelectedWasReportedToPoliceChoiceNameValidatableObject { get; set; }
        
        /// <summary>
        /// Gets or sets the police report number validatable object.
        /// </summary>
        [Reactive]
        public ValidatableObject<string> PoliceReportNumberValidatableObject { get; set; }
        
        #endregion 
        
        #region Police report image
        
        /// <summary>
        /// Gets a command to capture police report image.
        /// </summary>
        public ReactiveCommand<Unit, Unit> CapturePoliceReportImageCommand { get; set; }
        
        /// <summary>
        /// Gets or sets the on disk police report image.
        /// </summary>
        [Reactive]
        public MediaFile OnDiskPoliceReportImage { get; set; }
        
        /// <summary>
        /// Gets or sets the current police report image.
        /// </summary>
        [Reactive]
        public Image CurrentPoliceReportImage { get; set; }

        /// <summary>
        /// Gets the police report image.
        /// </summary>
        [ObservableAsProperty]
        public ImageSource PoliceReportImage { get; set; }
        
        /// <summary>
        /// Gets or sets the police report image validatable object.
        /// </summary>
        [Reactive]
        public ValidatableObject<string> PoliceReportImagePathValidatableObject { get; set; }

        #endregion 
        
        #region Right image
        
        /// <summary>
        /// Gets a command to capture right image.
        /// </summary>
        public ReactiveCommand<Unit, Unit> CaptureRightImageCommand { get; set; } 
        
        /// <summary>
        /// Gets or sets the on disk right image.
        /// </summary>
        [Reactive]
        public MediaFile OnDiskRightImage { get; set; }
        
        /// <summary>
        /// Gets or sets the current right image.
        /// </summary>
        [Reactive]
        public Image CurrentRightImage { get; set; }

        /// <summary>
        /// Gets the right image.
        /// </summary>
        [ObservableAsProperty]
        public ImageSource RightImage { get; set; }
        
        /// <summary>
        /// Gets or sets the right image validatable object.
        /// </summary>
        [Reactive]
        public ValidatableObject<string> RightImagePathValidatableObject { get; set; }

        #endregion 
        
        #region Left image
        
        /// <summary>
        /// Gets a command to capture left image.
        /// </summary>
        public ReactiveCommand<Unit, Unit> CaptureLeftImageCommand { get; set; } 
        
        /// <summary>
        /// Gets or sets the on disk left image.
        /// </summary>
        [Reactive]
        public MediaFile OnDiskLeftImage { get; set; }
        
        /// <summary>
        /// Gets or sets the current left image.
        /// </summary>
        [Reactive]
        public Image CurrentLeftImage { get; set; }

        /// <summary>
        /// Gets the left image.
        /// </summary>
        [ObservableAsProperty]
        public ImageSource LeftImage { get; set; }
        
        /// <summary>
        /// Gets or sets the left image validatable object.
        /// </summary>
        [Reactive]
        public ValidatableObject<string> LeftImagePathValidatableObject { get; set; }

        #endregion 
        
        #region Back image
        
        /// <summary>
        /// Gets a command to capture back image.
        /// </summary>
        public ReactiveCommand<Unit, Unit> CaptureBackImageCommand { get; set; } 
        
        /// <summary>
        /// Gets or sets the on disk back image.
        /// </summary>
        [Reactive]
        public MediaFile OnDiskBackImage { get; set; }
        
        /// <summary>
        /// Gets or sets the current back image.
        /// </summary>
        [Reactive]
        public Image CurrentBackImage { get; set; }

        /// <summary>
        /// Gets the back image.
        /// </summary>
        [ObservableAsProperty]
        public ImageSource BackImage { get; set; }

        #endregion 
        
        #region Front image
        
        /// <summary>
        /// Gets a command to capture front image.
        /// </summary>
        public ReactiveCommand<Unit, Unit> CaptureFrontImageCommand { get; set; } 
        
        /// <summary>
        /// Gets or sets the on disk front image.
        /// </summary>
        [Reactive]
        public MediaFile OnDiskFrontImage { get; set; }
        
        /// <summary>
        /// Gets or sets the current front image.
        /// </summary>
        [Reactive]
        public Image CurrentFrontImage { get; set; }

        /// <summary>
        /// Gets the front image.
        /// </summary>
        [ObservableAsProperty]
        public ImageSource FrontImage { get; set; }

        #endregion 
        
        #region Was damage to other cars choices
        
        /// <summary>
        /// Gets or sets the was damage to other cars choices.
        /// </summary>
        [Reactive]
        public ObservableCollection<BaseLookup> WasDamageToOtherCarsChoices { get; set; } 
        
        /// <summary>
        /// Gets or sets the selected was damage to other cars choice index.
        /// </summary>
        [Reactive]
        public int SelectedWasDamageToOtherCarsChoiceIndex { get; set; } = UnselectedIndex;
        
        /// <summary>
        /// Gets the was damage to other cars.
        /// </summary>
        [ObservableAsProperty]
        public bool? WasDamageToOtherCars { get; }
        
        /// <summary>
        /// Gets or sets the selected was damage to other cars choice name validatable object. 
        /// </summary>
        [Reactive]
        public ValidatableObject<string> SelectedWasDamageToOtherCarsNameValidatableObject { get; set; }

        #endregion 
        
        #region Validate

        /// <summary>
        /// Unlike the validation commands below, this one is an observable-backed property rather
        /// than a new command built on each read.
        /// </summary>
        [ObservableAsProperty]
        public DelegateCommand ValidateSelectedDateTimeCommand { get; set; }
        
        /// <summary>
        /// Each of these properties returns a new command object on every read, bound to whichever
        /// validatable object the property holds at that moment. The name argument is a resource
        /// string from the statically imported resource classes and is used for the message text.
        /// </summary>
        public DelegateCommand ValidateSelectedCityCommand => new RequiredValidationCommand<string>(
            validatableObject: SelectedCityNameValidatableObject,
            name: city);
       
        /// <summary>
        /// Takes the city's validatable object as a dependency alongside the area's own, so the
        /// area check is tied to the city field.
        /// </summary>
        public DelegateCommand ValidateSelectedAreaCommand => new RequiredDependencyValidationCommand<string>(
            validatableObject: SelectedAreaNameValidatableObject,
            dependencyValidatableObject: SelectedCityNameValidatableObject,
            name: area,
            dependencyName: city);
        
        public DelegateCommand ValidateReportReasonCommand => new RequiredValidationCommand<string>(
            validatableObject: SelectedReportReasonValidatableObject,
            name: reasonRequired);
        
        /// <summary>
        /// The value this command checks is copied into the report only when the selected reason is
        /// AccidentNature.Other; for any other reason OtherNatureReason is sent as null.
        /// </summary>
        public DelegateCommand ValidateOtherValidatableObjectCommand => new RequiredValidationCommand<string>(
            validatableObject: OtherReasonValidatableObject,
            name: enterReason);
        
        public DelegateCommand ValidateAccidentDescriptionCommand => new RequiredValidationCommand<string>(
            validatableObject: AccidentDescriptionValidatableObject,
            name: reasonDamage);
        
        /// <summary>
        /// The @ prefix lets the resource member named field be used as an identifier. The same
        /// generic name is also used by the other-cars choice command below.
        /// </summary>
        public DelegateCommand ValidateWasReportedToPoliceChoiceCommand => new RequiredValidationCommand<string>(
            validatableObject: SelectedWasReportedToPoliceChoiceNameValidatableObject,
            name: @field);
        
        /// <summary>
        /// The police report number is copied into the report as it stands, whatever police choice
        /// is selected.
        /// </summary>
        public DelegateCommand ValidatePoliceReportNumberCommand => new RequiredValidationCommand<string>(
            validatableObject: PoliceReportNumberValidatableObject,
            name: policeReportNumber);
        
        /// <summary>
        /// The message is the at-least-one-image text, but this command checks only the right
        /// image's validatable object.
        /// </summary>
        public DelegateCommand ValidateRightImageCommand => new RequiredValidationCommand<string>(
            validatableObject: RightImagePathValidatableObject,
            name: atLeastOneImageIsRequired);
        
        public DelegateCommand ValidateSelectedWasDamageToOtherCarsChoiceCommand => new RequiredValidationCommand<string>(
            validatableObject: SelectedWasDamageToOtherCarsNameValidatableObject,
            name: @field);
        
        #endregion
        
        #region Report accident
        
        /// <summary>
        /// Gets a command to capture next.
        /// </summary>
        public ReactiveCommand<Unit, Unit> NextCommand { get; set; } 
        
        /// <summary>
        /// Opens the police report photo slot. It builds an ImagePreview from the slot's current
        /// state and gives it two callbacks: one that retakes the photo and one that deletes it. If
        /// the slot has no image shown, it goes straight to the camera; otherwise it opens the
        /// preview page, which can call those callbacks. The four vehicle-side capture methods
        /// below repeat this flow, each for its own properties and image name.
        /// </summary>
        private async Task ExecuteCapturePoliceReportImageCommand()
        {
            // Url is the large-size image address from ImageManager, or null when GetImageUri
            // returns null. Image and Stream carry the ImageSource the page currently shows and
            // the file held on disk for this slot.
            ImagePreview imagePreview = new ImagePreview
            {
                Url = ImageManager
                    .GetImageUri(CurrentPoliceReportImage, ImageSize.Large)
                    ?.AbsoluteUri,
                
                Image = PoliceReportImage,
                
                Stream = OnDiskPoliceReportImage,
                
                EnableEdit = true,
                
                EnableDownload = true,
                
                CanDelete = true
            };
            
            // Takes a new photo and, on success, replaces both the on-disk file and the stored
            // image for this slot. The same delegate serves as the preview page's retake action
            // and as the first capture when the slot is empty.
            imagePreview.RetakeAction = async () =>
            {
                ImageMediaFile imageMediaFile = await _mediaHelper
                    .TakePhotoAsync(imageName: "Report", storageContainer: StorageContainer);

                // A capture with no result or no MediaFile leaves both properties unchanged, so
                // cancelling keeps the earlier photo instead of clearing it.
                if (imageMediaFile?.MediaFile != null)
                {
                    OnDiskPoliceReportImage = imageMediaFile?.MediaFile;
                    CurrentPoliceReportImage = imageMediaFile?.Image;
                }

                // The preview is given the page's current image, which is the new photo or the
                // previous one if nothing was captured. The same value is returned to the caller.
                imagePreview.Image = PoliceReportImage;
                
                return PoliceReportImage;
            };
            
            // Deletes the stored copy only when the image has a non-blank code. The on-disk file,
            // stored image and preview image are cleared either way, so this slot no longer shows
            // a photo or sends an image code.
            imagePreview.DeleteAction = () =>
            {
                if (!string.IsNullOrWhiteSpace(CurrentPoliceReportImage?.ImageCode))
                {
                    _mediaHelper.DeleteImageAsync(CurrentPoliceReportImage.ImageCode, StorageContainer);
                }

                OnDiskPoliceReportImage = null;
                CurrentPoliceReportImage = null;
                imagePreview.Image = null;
            };

            // With no image shown there is nothing to preview, so the camera opens at once and the
            // preview page is skipped.
            if (imagePreview.Image == null)
            {
                await (imagePreview.RetakeAction?.Invoke() ?? Task.FromResult<ImageSource>(null));
            }
            else
            {
                // The preview page receives the ImagePreview object itself, so its retake and
                // delete callbacks write back into this view model's properties.
                await NavigationService
                    .NavigateAsync(name: "Dalberex_ImagePreview",
                                   parameters: new NavigationParameters {{ "ImagePreview", imagePreview }});
            }
        }

        /// <summary>
        /// Same flow as the police report capture, for the right-side slot; photos are taken under
        /// the image name AccidentRight.
        /// </summary>
        private async Task ExecuteCaptureRightImageCommand()
        {
            ImagePreview imagePreview = new ImagePreview
            {
                Url = ImageManager
                    .GetImageUri(CurrentRightImage, ImageSize.Large)
                    ?.AbsoluteUri,
                
                Image = RightImage,
                
                Stream = OnDiskRightImage,
                
                EnableEdit = true,
                
                EnableDownload = true,
                
                CanDelete = true
            };
            
            imagePreview.RetakeAction = async () =>
            {
                ImageMediaFile imageMediaFile = await _mediaHelper
                    .TakePhotoAsync(imageName: "AccidentRight", storageContainer: StorageContainer);

                // Same rule as the police report slot: a capture without a MediaFile keeps the
                // earlier right-side photo.
                if (imageMediaFile?.MediaFile != null)
                {
                    OnDiskRightImage = imageMediaFile?.MediaFile;
                    CurrentRightImage = imageMediaFile?.Image;
                }

                imagePreview.Image = RightImage;
                
                return RightImage;
            };
            
            imagePreview.DeleteAction = () =>
            {
                if (!string.IsNullOrWhiteSpace(CurrentRightImage?.ImageCode))
                {
                    _mediaHelper.DeleteImageAsync(CurrentRightImage.ImageCode, StorageContainer);
                }

                OnDiskRightImage = null;
                CurrentRightImage = null;
                imagePreview.Image = null;
            };

            if (imagePreview.Image == null)
            {
                await (imagePreview.RetakeAction?.Invoke() ?? Task.FromResult<ImageSource>(null));
            }
            else
            {
                await NavigationService
                    .NavigateAsync(name: "Dalberex_ImagePreview",
                                   parameters: new NavigationParameters {{ "ImagePreview", imagePreview }});
            }
        }

        /// <summary>
        /// Same flow as the police report capture, for the left-side slot, with the image name
        /// AccidentLeft.
        /// </summary>
        private async Task ExecuteCaptureLeftImageCommand()
        {
            ImagePreview imagePreview = new ImagePreview
            {
                Url = ImageManager
                    .GetImageUri(CurrentLeftImage, ImageSize.Large)
                    ?.AbsoluteUri,
                
                Image = LeftImage,
                
                Stream = OnDiskLeftImage,
                
                EnableEdit = true,
                
                EnableDownload = true,
                
                CanDelete = true
            };
            
            imagePreview.RetakeAction = async () =>
            {
                ImageMediaFile imageMediaFile = await _mediaHelper
                    .TakePhotoAsync(imageName: "AccidentLeft", storageContainer: StorageContainer);

                if (imageMediaFile?.MediaFile != null)
                {
                    OnDiskLeftImage = imageMediaFile?.MediaFile;
                    CurrentLeftImage = imageMediaFile?.Image;
                }

                imagePreview.Image = LeftImage;
                
                return LeftImage;
            };
            
            imagePreview.DeleteAction = () =>
            {
                if (!string.IsNullOrWhiteSpace(CurrentLeftImage?.ImageCode))
                {
                    _mediaHelper.DeleteImageAsync(CurrentLeftImage.ImageCode, StorageContainer);
                }

                OnDiskLeftImage = null;
                CurrentLeftImage = null;
                imagePreview.Image = null;
            };

            if (imagePreview.Image == null)
            {
                await (imagePreview.RetakeAction?.Invoke() ?? Task.FromResult<ImageSource>(null));
            }
            else
            {
                await NavigationService
                    .NavigateAsync(name: "Dalberex_ImagePreview",
                                   parameters: new NavigationParameters {{ "ImagePreview", imagePreview }});
            }
        }

        /// <summary>
        /// Same flow as the police report capture, for the back slot, with the image name
        /// AccidentBack. This slot has no path validatable object of its own.
        /// </summary>
        private async Task ExecuteCaptureBackImageCommand()
        {
            ImagePreview imagePreview = new ImagePreview
            {
                Url = ImageManager
                    .GetImageUri(CurrentBackImage, ImageSize.Large)
                    ?.AbsoluteUri,
                
                Image = BackImage,
                
                Stream = OnDiskBackImage,
                
                EnableEdit = true,
                
                EnableDownload = true,
                
                CanDelete = true
            };
            
            imagePreview.RetakeAction = async () =>
            {
                ImageMediaFile imageMediaFile = await _mediaHelper
                    .TakePhotoAsync(imageName: "AccidentBack", storageContainer: StorageContainer);

                if (imageMediaFile?.MediaFile != null)
                {
                    OnDiskBackImage = imageMediaFile?.MediaFile;
                    CurrentBackImage = imageMediaFile?.Image;
                }

                imagePreview.Image = BackImage;
                
                return BackImage;
            };
            
            imagePreview.DeleteAction = () =>
            {
                if (!string.IsNullOrWhiteSpace(CurrentBackImage?.ImageCode))
                {
                    _mediaHelper.DeleteImageAsync(CurrentBackImage.ImageCode, StorageContainer);
                }

                OnDiskBackImage = null;
                CurrentBackImage = null;
                imagePreview.Image = null;
            };

            if (imagePreview.Image == null)
            {
                await (imagePreview.RetakeAction?.Invoke() ?? Task.FromResult<ImageSource>(null));
            }
            else
            {
                await NavigationService
                    .NavigateAsync(name: "Dalberex_ImagePreview",
                                   parameters: new NavigationParameters {{ "ImagePreview", imagePreview }});
            }
        }

        /// <summary>
        /// Same flow as the police report capture, for the front slot, with the image name
        /// AccidentFront. Like the back slot, it has no validatable object.
        /// </summary>
        private async Task ExecuteCaptureFrontImageCommand()
        {
            ImagePreview imagePreview = new ImagePreview
            {
                Url = ImageManager
                    .GetImageUri(CurrentFrontImage, ImageSize.Large)
                    ?.AbsoluteUri,
                
                Image = FrontImage,
                
                Stream = OnDiskFrontImage,
                
                EnableEdit = true,
                
                EnableDownload = true,
                
                CanDelete = true
            };
            
            imagePreview.RetakeAction = async () =>
            {
                ImageMediaFile imageMediaFile = await _mediaHelper
                    .TakePhotoAsync(imageName: "AccidentFront", storageContainer: StorageContainer);

                if (imageMediaFile?.MediaFile != null)
                {
                    OnDiskFrontImage = imageMediaFile?.MediaFile;
                    CurrentFrontImage = imageMediaFile?.Image;
                }

                imagePreview.Image = FrontImage;
                
                return FrontImage;
            };
            
            imagePreview.DeleteAction = () =>
            {
                if (!string.IsNullOrWhiteSpace(CurrentFrontImage?.ImageCode))
                {
                    _mediaHelper.DeleteImageAsync(CurrentFrontImage.ImageCode, StorageContainer);
                }

                OnDiskFrontImage = null;
                CurrentFrontImage = null;
                imagePreview.Image = null;
            };

            if (imagePreview.Image == null)
            {
                await (imagePreview.RetakeAction?.Invoke() ?? Task.FromResult<ImageSource>(null));
            }
            else
            {
                await NavigationService
                    .NavigateAsync(name: "Dalberex_ImagePreview",
                                   parameters: new NavigationParameters {{ "ImagePreview", imagePreview }});
            }
        }

        /// <summary>
        /// Builds the report from the page state and sends it on. It expects every required field
        /// to be filled: a null SelectedDateTime, SelectedReportReason, WasReportedToPolice or
        /// WasDamageToOtherCars throws InvalidOperationException when cast or read through Value. A
        /// null TripDetails, Country, SelectedCity, SelectedArea or VehicleDetails throws
        /// NullReferenceException.
        /// </summary>
        private async Task ExecuteCaptureNextCommand()
        {
            // The accident date goes through DateTimeHandler with the date-only API format.
            // Details joins the city and area names after dropping blank ones and trimming the
            // rest. For example, " North " and "East" give "North, East", while " North " and "  "
            // give just "North".
            ReportTripAccident reportTripAccidentModel = new ReportTripAccident
            {
                TripCode = TripDetails.TripCode,

                AccidentDate = new DateTimeHandler((DateTime) SelectedDateTime,
                                                   DateFormat.DateOnlyApi)
                    .Value,

                Address = new Common.Models.Address.Address
                {
                    CountryCode = Country.CountryCode,
                    CityCode = SelectedCity.CityCode,
                    CityName = SelectedCity.Name,
                    AreaCode = SelectedArea.AreaCode,
                    AreaName = SelectedArea.Name,
                    Details = string.Join(separator: ", ",
                                          values: new[] { SelectedCity.Name, SelectedArea.Name }.Where(namePart => !string.IsNullOrWhiteSpace(namePart))
                                              .Select(namePart => namePart.Trim())
                                              .Where(namePart => !string.IsNullOrWhiteSpace(namePart)))
                },

                AccidentNature = (int) SelectedReportReason.Value,

                OtherNatureReason = SelectedReportReason.Value == AccidentNature.Other
                    ? OtherReasonValidatableObject.Value
                    : null,

                Description = AccidentDescriptionValidatableObject.Value,

                ReportedToPolice = WasReportedToPolice.Value,

                PoliceReportNumber = PoliceReportNumberValidatableObject.Value,

                PoliceReportImageCode = CurrentPoliceReportImage?.ImageCode,

                AccidentInspections = new[]
                    {
                        new TripInspections
                        {
                            // Each of the four entries sets the same VehicleView value and a null
                            // Description; only the image code and URL differ. The filter after
                            // the array drops any side with neither a code nor a URL, so the list
                            // holds between zero and four entries, in right, left, back, front
                            // order.
                            VehicleView = 1,
                            Description = null,
                            ImageCode = CurrentRightImage?.ImageCode,
                            ImageUrl = CurrentRightImage?.Url
                        },
                        new TripInspections
                        {
                            VehicleView = 1,
                            Description = null,
                            ImageCode = CurrentLeftImage?.ImageCode,
                            ImageUrl = CurrentLeftImage?.Url
                        },
                        new TripInspections
                        {
                            VehicleView = 1,
                            Description = null,
                            ImageCode = CurrentBackImage?.ImageCode,
                            ImageUrl = CurrentBackImage?.Url
                        },
                        new TripInspections
                        {
                            VehicleView = 1,
                            Description = null,
                            ImageCode = CurrentFrontImage?.ImageCode,
                            ImageUrl = CurrentFrontImage?.Url
                        }
                    }
                    .Where(tripInspection => !string.IsNullOrWhiteSpace(tripInspection.ImageCode) || !string.IsNullOrWhiteSpace(tripInspection.ImageUrl))
                    .ToList(),

                WasDamageOtherCar = WasDamageToOtherCars.Value
            };

            // Standard-insurance vehicles are not reported here. The unsent model goes to the
            // repair-centers page together with the trip and vehicle details, so that page
            // continues the flow.
            if (VehicleDetails.IsStandardInsurance)
            {
                await NavigationService
                    .NavigateAsync(name: "Accident_RepairCenters",
                                   parameters: new NavigationParameters
                                   {
                                       { "TripDetails", TripDetails },
                                       { "VehicleDetails", VehicleDetails },
                                       { "ReportTripAccidentModel", reportTripAccidentModel }
                                   });
            }
            else
            {
                // Other vehicles submit the report directly. The response is used only for its
                // accident code after the alert is shown.
                BaseResponse<ReportResponse> taskResult = await _accidentService
                    .ReportTripAccident(reportTripAccidentModel);

                // The alert is awaited, so the driver dismisses it before navigating back. The
                // route parameter AccidentCode is null when the response has no Data.
                await _pageDialogService
                    .DisplayAlertAsync(title: AppResource.accidentReport,
                                       message: AppResource.accidentReportMessage,
                                       cancelButton: Core.FE.XAM.Resources.AppResource.ok);
            
                // Go back to OnGoingTripPage
                await NavigationService.GoBackToRouteAsync(routeName: "OnGoingTripPage", parameters: new NavigationParameters { { "AccidentCode", taskResult.Data?.AccidentCode } });
            }
        }

        #endregion 
        
        #region Initialization
        
        /// <summary>
        /// Initializes page.
        /// </summary>
        /// <param name="parameters">Parameters.</param>
        public sealed override async Task InitializeAsync(INavigationParameters parameters)
        {
            // Runs the base initialization first, before any trip or vehicle lookups start.
            await base.InitializeAsync(parameters);

            IObservable<DriverTripDetails> tripDetailsObservable;
            
            // A trip code takes priority over a ready TripDetails object. When the code is
            // present, the details come from CreateTripDetailsObservable instead of from the
            // parameters.
            if (parameters.TryGetValue("TripCode", out string tripCode))
            {
                tripDetailsObservable = CreateTripDetailsObservable(tripCode);
            }
            else if (parameters.TryGetValue("TripDetails", out DriverTripDetails tripDetails))
            {
                // A ready object becomes a one-value observable, so the code below treats both
                // sources the same way.
                tripDetailsObservable = Observable.Return(value: tripDetails);
            }
            else
            {
                // With neither parameter present, the observable emits a single null. TripDetails
                // stays null, and the vehicle lookup can then rely only on the VehicleCode
                // parameter.
                tripDetailsObservable = Observable.Return<DriverTripDetails>(value: null);
            }
            
            // Assigns on the main thread because TripDetails is a reactive property that the page
            // binds to.
            tripDetailsObservable
                .ObserveOn(scheduler: RxApp.MainThreadScheduler)
                .Subscribe(tripDetails => TripDetails = tripDetails);
            
            // Both reads may fail and leave their variables null. The observable below handles
            // each null case.
            parameters.TryGetValue("VehicleCode", out string vehicleCode);
            parameters.TryGetValue("VehicleDetails", out BrowseVehicleDetails vehicleDetailsObjectParameter);
            // A VehicleDetails parameter is offered first. If it is null, it is filtered out and
            // the first non-blank vehicle code is used instead, taken from whichever arrives
            // first: the trip's vehicle summary or the VehicleCode parameter. That code is passed
            // to CreateVehicleDetailsObservable. The final FirstOrDefaultAsync keeps the first
            // non-null details, or emits null if none come, and then completes.
            IObservable<BrowseVehicleDetails> vehicleDetailsObservable = Observable
                .Return(value: vehicleDetailsObjectParameter)
                .Merge(Observable
                    .Merge(tripDetailsObservable
                            .Select(tripDetails => tripDetails?.VehicleSummary?.Code),
                        Observable.Return(value: vehicleCode))
                    .Where(vehicleCode => !string.IsNullOrWhiteSpace(vehicleCode))
                    .FirstOrDefaultAsync()
                    .SelectMany(vehicleCode => CreateVehicleDetailsObservable(vehicleCode)))
                .Where(vehicleDetails => vehicleDetails != null)
                .FirstOrDefaultAsync();

            // Sets VehicleDetails on the main thread, possibly to null. ExecuteCaptureNextCommand
            // later reads its IsStandardInsurance flag.
            vehicleDetailsObservable
                .ObserveOn(scheduler: RxApp.MainThreadScheduler)
                .Subscribe(vehicleDetails => VehicleDetails = vehicleDetails);

            // Awaiting an observable subscribes to it again and finishes with its last value. The
            // method therefore returns only after both the trip and vehicle sequences have
            // completed, and an error in either is rethrown here.
            await tripDetailsObservable
                .GetAwaiter();

            await vehicleDetailsObservable
                .GetAwaiter();
        }
        
        #endregion 
    }
}
