/*
 * Runs the owner's end-of-trip form. On first navigation it loads the trip and vehicle it was
 * passed, splits the start-of-trip inspections into exterior and interior lists, and shows the
 * starting fuel level and odometer. It also builds the lookup collections the form binds to. The
 * view then fills in side photos, fuel level and mileage, and can open exterior and interior
 * sections of issue rows. Adding a row first validates the rows already shown, and removing one
 * only flags it and asks blob storage to delete its image. Photo capture, ending the trip and
 * claim reporting are built by handler classes that receive this view model.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Core.FE.XAM.Commands;
using Core.FE.XAM.ContentView;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Models;
using Core.FE.XAM.Services.Abstractions.Interfaces;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.Validations;
using Core.FE.XAM.Validations.Commands;
using Core.FE.XAM.ViewModels.Prism;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Common.Models;
using Dalberex.Modules.Vehicle.Enums;
using Dalberex.Modules.Vehicle.Models.AccidentFlow;
using Dalberex.Modules.Vehicle.Models.Specs.Vehicle;
using Dalberex.Modules.Vehicle.Models.Trips;
using Dalberex.Modules.Vehicle.Models.Trips.OwnerTrips;
using Dalberex.Modules.Vehicle.Resources;
using Dalberex.Modules.Vehicle.Services.Trips;
using Dalberex.Modules.Vehicle.ViewModels.Trip.OwnerTrip.Commands;
using Dalberex.Modules.Vehicle.ViewModels.Observables;
using EnumsNET;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Xamarin.Forms;
using Plugin.Media.Abstractions;
using Image = Core.FE.XAM.Models.Image;

namespace Dalberex.Modules.Vehicle.ViewModels.Trip.OwnerTrip
{
    /// <summary>
    /// View model for the end-trip page. Every form value is a notifying property and every action
    /// is a DelegateCommand. The heavier actions come from handler classes constructed with this
    /// instance.
    /// </summary>
    public sealed class OwnerEndTripPageViewModel : PageViewModel
    {
        #region Fields

        /// <summary>
        /// These three are internal rather than private, so the command handler classes in this
        /// assembly, which get this view model, can reach the services.
        /// </summary>
        internal readonly ITripService TripService;
        internal readonly IUserSettingsManager UserSettingsManager;
        internal readonly IMediaHelper MediaHelper;
        private readonly IBlobService _blobService;
        private readonly ICultureManager _cultureManager;
        private ReportTripAccident _reportTripAccident;
        private bool _isReported;
        /// <summary>
        /// Starts with the collapsed-state label. OnShowIssuesCommand switches it between the show
        /// and hide texts.
        /// </summary>
        private string _issuesDetails = AppResource.showDetails;
        private List<TripInspectionsStartTrip> _tripInspections;
        private StartTrip _ownerEndTrip;
        private OwnerTripDetails _ownerTripDetails;
        private bool _isShowingDetails;
        private ObservableCollection<BaseLookupClass> _gasLevel;
        /// <summary>
        /// The selection collections start empty rather than null, so the Contains(true) checks in
        /// the visibility commands work before anything is bound.
        /// </summary>
        private ObservableCollection<bool> _selectedExteriorIssue = new ObservableCollection<bool>();
        private BaseLookupClass _selectedGasLevel;
        private ObservableCollection<bool> _selectedInteriorIssue = new ObservableCollection<bool>();
        private ObservableCollection<bool> _selectedAccessoryIssue = new ObservableCollection<bool>();
        private ImageSource _frontImage;
        private ImageSource _backImage;
        private ImageSource _leftImage;
        private ImageSource _roofImage;
        private ImageSource _removeImage;
        private ImageSource _interiorRemoveImage;
        private ImageSource _rightImage;
        private ImageSource _dashboardImage;
        private ImageSource _showHideIssuesImage;
        private ObservableCollection<BaseLookup> _exteriorIssue;
        private ObservableCollection<BaseLookup> _interiorIssue;
        private ObservableCollection<BaseLookup> _accessoryIssue;
        private bool _interiorIsVisible;
        private bool _exteriorIsVisible;
        private bool _reportIssueIsVisible;
        private BrowseVehicleDetails _vehicleDetails;
        private string _fuelLevelLevelAtStart;
        private string _odometer;
        private bool _isRemovable;
        private bool _isRemovableInterior;
        private ValidatableObject<string> _accessoryIssues = new ValidatableObject<string>();
        private ValidatableObject<string> _exteriorImagePath = new ValidatableObject<string>();
        private ValidatableObject<string> _interiorImagePath = new ValidatableObject<string>();
        private ValidatableObject<string> _frontImagePath = new ValidatableObject<string>();
        private ValidatableObject<string> _backImagePath = new ValidatableObject<string>();
        private ValidatableObject<string> _leftImagePath = new ValidatableObject<string>();
        private ValidatableObject<string> _rightImagePath = new ValidatableObject<string>();
        private ValidatableObject<string> _roofImagePath = new ValidatableObject<string>();
        private ValidatableObject<string> _dashboardImagePath = new ValidatableObject<string>();
        /// <summary>
        /// Captured media for each vehicle side. They are internal like the services, so the
        /// capture handler classes in this assembly can reach them.
        /// </summary>
        internal MediaFile FrontStream;
        internal MediaFile BackStream;
        internal MediaFile RightStream;
        internal MediaFile LeftStream;
        internal MediaFile RoofStream;
        internal MediaFile DashboardStream;
        /// <summary>
        /// Both issue rows start at zero height. The visibility commands set them to 90 when a
        /// section opens.
        /// </summary>
        private GridLength _interiorRowHeight = new GridLength(0);
        private GridLength _exteriorRowHeight = new GridLength(0);
        /// <summary>
        /// Starts empty and is filled in OnNavigation with the single report-issue lookup.
        /// </summary>
        private ObservableCollection<BaseLookup> _thereIsReport = new ObservableCollection<BaseLookup>();
        private ObservableCollection<bool> _selected = new ObservableCollection<bool>();
        private List<TripInspectionsStartTrip> _interiorTripInspections = new List<TripInspectionsStartTrip>();
        private List<TripInspectionsStartTrip> _exteriorTripInspections = new List<TripInspectionsStartTrip>();
        private ValidatableObject<string> _mileage = new ValidatableObject<string>();
        private ValidatableObject<string> _fuelLevel = new ValidatableObject<string>();
        /// <summary>
        /// The index fields start at -1. The index setters treat that as no selection: only values
        /// above -1 trigger their commands.
        /// </summary>
        private int _addExteriorIssueIndex = -1;
        private int _removeExteriorIssueIndex = -1;
        private ObservableCollection<InspectionIssues> _interiorInspectionIssues = new ObservableCollection<InspectionIssues>();
        private int _interiorIssueIndex = -1;
        private ObservableCollection<InspectionIssues> _exteriorInspectionIssues = new ObservableCollection<InspectionIssues>();
        private int _exteriorIssueIndex = -1;
        private int _interiorIndex = -1;
        private int _exteriorIndex = -1;

        #endregion

        #region Properties

        public bool IsValid { get; set; } = true;
        /// <summary>
        /// Each flag is cleared by the first toggle of its visibility command, so the initial blank
        /// issue row is added only once per section.
        /// </summary>
        public bool ExteriorFirstTime { get; set; } = true;
        public bool InteriorFirstTime { get; set; } = true;

        /// <summary>
        /// Localized label for the tank level recorded at trip start. It is set from the
        /// FuelTankLevel switch in OnNavigation.
        /// </summary>
        public string FuelLevelAtStart
        {
            get => _fuelLevelLevelAtStart;
            set => SetProperty(ref _fuelLevelLevelAtStart, value);
        }

        public BaseLookupClass SelectedGasLevel
        {
            get => _selectedGasLevel;
            // Copies the chosen lookup's Name into FuelLevel, which FuelLevelValidationCommand
            // checks. Clearing the selection sets the value to null through the null-conditional.
            set => SetProperty(ref _selectedGasLevel, value, () => { FuelLevel.Value = value?.Name; });
        }

        public ValidatableObject<string> FuelLevel
        {
            get => _fuelLevel;
            set => SetProperty(ref _fuelLevel, value);
        }

        public List<TripInspectionsStartTrip> InteriorTripInspections
        {
            get => _interiorTripInspections;
            set => SetProperty(ref _interiorTripInspections, value);
        }

        public List<TripInspectionsStartTrip> ExteriorTripInspections
        {
            get => _exteriorTripInspections;
            set => SetProperty(ref _exteriorTripInspections, value);
        }

        public ImageSource ShowHideIssuesImage
        {
            // Picks the arrow lazily from the current culture's text direction: the mirrored file
            // for right-to-left, the plain one otherwise. Once OnShowIssuesCommand assigns an
            // image, the getter returns that image instead.
            get => _showHideIssuesImage ??= _cultureManager.CurrentCulture.TextInfo.IsRightToLeft ? "Ararrow_details.png" : "arrow_details.png";
            set => SetProperty(ref _showHideIssuesImage, value);
        }

        public OwnerTripDetails OwnerTripDetails
        {
            get => _ownerTripDetails;
            set => SetProperty(ref _ownerTripDetails, value);
        }

        public bool IsShowingDetails
        {
            get => _isShowingDetails;
            set => SetProperty(ref _isShowingDetails, value);
        }

        public string IssuesDetails
        {
            get => _issuesDetails;
            set => SetProperty(ref _issuesDetails, value);
        }

        /// <summary>
        /// Bound row height for the interior issue area. InteriorIsVisibleCommand sets it to 90
        /// when open and to Auto when closed.
        /// </summary>
        public GridLength InteriorRowHeight
        {
            get => _interiorRowHeight;
            set => SetProperty(ref _interiorRowHeight, value);
        }

        /// <summary>
        /// Bound row height for the exterior issue area. ExteriorIsVisibleCommand sets it to 90
        /// when open and to zero when closed.
        /// </summary>
        public GridLength ExteriorRowHeight
        {
            get => _exteriorRowHeight;
            set => SetProperty(ref _exteriorRowHeight, value);
        }
        
        public ObservableCollection<bool> Selected
        {
            get => _selected;
            set => SetProperty(ref _selected, value);
        }

        public BrowseVehicleDetails VehicleDetails
        {
            get => _vehicleDetails;
            set => SetProperty(ref _vehicleDetails, value);
        }
        
        public ValidatableObject<string> BackImagePath
        {
            get => _backImagePath;
            set => SetProperty(ref _backImagePath, value);
        }

        public ValidatableObject<string> RoofImagePath
        {
            get => _roofImagePath;
            set => SetProperty(ref _roofImagePath, value);
        }

        public ValidatableObject<string> RightImagePath
        {
            get => _rightImagePath;
            set => SetProperty(ref _rightImagePath, value);
        }

        public ValidatableObject<string> LeftImagePath
        {
            get => _leftImagePath;
            set => SetProperty(ref _leftImagePath, value);
        }

        public ValidatableObject<string> DashboardImagePath
        {
            get => _dashboardImagePath;
            set => SetProperty(ref _dashboardImagePath, value);
        }

        public ValidatableObject<string> FrontImagePath
        {
            get => _frontImagePath;
            set => SetProperty(ref _frontImagePath, value);
        }
        
        public bool InteriorIsVisible
        {
            get => _interiorIsVisible;
            set => SetProperty(ref _interiorIsVisible, value);
        }

        public bool ExteriorIsVisible
        {
            get => _exteriorIsVisible;
            set => SetProperty(ref _exteriorIsVisible, value);
        }

        public bool ReportIssueIsVisible
        {
            get => _reportIssueIsVisible;
            set => SetProperty(ref _reportIssueIsVisible, value);
        }

        public ValidatableObject<string> Mileage
        {
            get => _mileage;
            set => SetProperty(ref _mileage, value);
        }

        public ObservableCollection<BaseLookup> ExteriorIssue
        {
            get => _exteriorIssue;
            set => SetProperty(ref _exteriorIssue, value);
        }

        public ObservableCollection<BaseLookup> InteriorIssue
        {
            get => _interiorIssue;
            set => SetProperty(ref _interiorIssue, value);
        }

        public ObservableCollection<BaseLookup> AccessoryIssue
        {
            get => _accessoryIssue;
            set => SetProperty(ref _accessoryIssue, value);
        }

        public ObservableCollection<BaseLookupClass> GasLevel
        {
            get => _gasLevel;
            set => SetProperty(ref _gasLevel, value);
        }

        public ObservableCollection<bool> SelectedInteriorIssue
        {
            get => _selectedInteriorIssue;
            set => SetProperty(ref _selectedInteriorIssue, value);
        }

        public ObservableCollection<bool> SelectedExteriorIssue
        {
            get => _selectedExteriorIssue;
            set => SetProperty(ref _selectedExteriorIssue, value);
        }

        public ObservableCollection<bool> SelectedAccessoryIssue
        {
            get => _selectedAccessoryIssue;
            set => SetProperty(ref _selectedAccessoryIssue, value);
        }

        public ImageSource BackImage
        {
            get => _backImage;
            set => SetProperty(ref _backImage, value);
        }

        public ImageSource FrontImage
        {
            get => _frontImage;
            set => SetProperty(ref _frontImage, value);
        }

        public ImageSource LeftImage
        {
            get => _leftImage;
            set => SetProperty(ref _leftImage, value);
        }

        public ImageSource RightImage
        {
            get => _rightImage ;
            set => SetProperty(ref _rightImage, value);
        }

        public ImageSource DashboardImage
        {
            get => _dashboardImage;
            set => SetProperty(ref _dashboardImage, value);
        }

        public ImageSource RoofImage
        {
            get => _roofImage;
            set => SetProperty(ref _roofImage, value);
        }
        
        public ImageSource RemoveImage
        {
            get => _removeImage;
            set => SetProperty(ref _removeImage, value);
        }

        public ImageSource InteriorRemoveImage
        {
            get => _interiorRemoveImage;
            set => SetProperty(ref _interiorRemoveImage, value);
        }

        public ValidatableObject<string> ExteriorImagePath
        {
            get => _exteriorImagePath;
            set => SetProperty(ref _exteriorImagePath, value);
        }

        public ValidatableObject<string> InteriorImagePath
        {
            get => _interiorImagePath;
            set => SetProperty(ref _interiorImagePath, value);
        }

        public ValidatableObject<string> AccessoryIssues
        {
            get => _accessoryIssues;
            set => SetProperty(ref _accessoryIssues, value);
        }

        public List<TripInspectionsStartTrip> TripInspections
        {
            get => _tripInspections;
            set => SetProperty(ref _tripInspections, value);
        }

        public ObservableCollection<BaseLookup> ThereIsReport
        {
            get => _thereIsReport;
            set => SetProperty(ref _thereIsReport, value);
        }

        public bool IsReported
        {
            get => _isReported;
            set => SetProperty(ref _isReported, value);
        }

        public ReportTripAccident ReportTripAccident
        {
            get => _reportTripAccident;
            set => SetProperty(ref _reportTripAccident, value);
        }

        public string Odometer
        {
            get => _odometer;
            set => SetProperty(ref _odometer, value);
        }

        /// <summary>
        /// Interior issue rows. Rows are only ever flagged as deleted, never taken out, so each
        /// row's Index stays equal to its position.
        /// </summary>
        public ObservableCollection<InspectionIssues> InteriorInspectionIssues
        {
            get => _interiorInspectionIssues;
            set => SetProperty(ref _interiorInspectionIssues, value);
        }

        public ObservableCollection<InspectionIssues> ExteriorInspectionIssues
        {
            get => _exteriorInspectionIssues;
            set => SetProperty(ref _exteriorInspectionIssues, value);
        }

        /// <summary>
        /// A non-negative row position runs the interior issue capture handler. Setting -1 resets
        /// the index without starting a capture.
        /// </summary>
        public int InteriorIssueIndex
        {
            get => _interiorIssueIndex;
            set => SetProperty(ref _interiorIssueIndex, value, () =>
            {
                if (value > -1)
                {
                    CaptureInteriorInspectionIssuesCommand.Execute();
                }
            });
        }

        /// <summary>
        /// A non-negative value runs RemoveInteriorIssue, which reads this property to choose the
        /// row to flag.
        /// </summary>
        public int RemoveInteriorIssueIndex
        {
            get => _removeExteriorIssueIndex;
            set => SetProperty(ref _removeExteriorIssueIndex, value, () =>
            {
                if (value > -1)
                {
                    RemoveInteriorIssue.Execute();
                }
            });
        }

        /// <summary>
        /// A non-negative value runs RemoveExteriorIssue, which reads this property as the row to
        /// flag as deleted.
        /// </summary>
        public int ExteriorIssueIndex
        {
            get => _exteriorIssueIndex;
            set => SetProperty(ref _exteriorIssueIndex, value, () =>
            {
                if (value > -1)
                {
                    RemoveExteriorIssue.Execute();
                }
            });
        }

        /// <summary>
        /// A non-negative row position runs the exterior issue capture handler. Setting -1 resets
        /// the index without starting a capture.
        /// </summary>
        public int AddExteriorIssueIndex
        {
            get => _addExteriorIssueIndex;
            set => SetProperty(ref _addExteriorIssueIndex, value, () =>
            {
                if (value > -1)
                {
                    CaptureExteriorInspectionIssuesCommand.Execute();
                }
            });
        }

        public bool IsRemovable
        {
            get => _isRemovable;
            set => SetProperty(ref _isRemovable, value);
        }

        public bool IsRemovableInterior
        {
            get => _isRemovableInterior;
            set => SetProperty(ref _isRemovableInterior, value);
        }

        /// <summary>
        /// Position in InteriorTripInspections that InteriorTripInspectionsCommand uses to choose
        /// which start-of-trip image to preview.
        /// </summary>
        public int InteriorIndex
        {
            get => _interiorIndex;
            set => SetProperty(ref _interiorIndex, value);
        }

        /// <summary>
        /// Position in ExteriorTripInspections that ExteriorTripInspectionsCommand uses to choose
        /// which start-of-trip image to preview.
        /// </summary>
        public int ExteriorIndex
        {
            get => _exteriorIndex;
            set => SetProperty(ref _exteriorIndex, value);
        }

        public Image BackIssueImageResponse { get; set; }
        public Image FrontIssueImageResponse { get; set; }
        public Image RightIssueImageResponse { get; set; }
        public Image LeftIssueImageResponse { get; set; }
        public Image RoofIssueImageResponse { get; set; }
        public Image DashboardIssueImageResponse { get; set; }

        #endregion

        #region Commands
        /// <summary>
        /// Appends a blank exterior issue row. Each read of the property builds a new command.
        /// </summary>
        public DelegateCommand AddExteriorIssue => new DelegateCommand(() =>
        {
            // Validation runs only when visible rows exist. With none, the row is added straight
            // away in the else branch.
            if (ExteriorInspectionIssues.Any(a => !a.MarkedAsDeleted))
            {
                bool isValid = false;
                foreach (var exteriorInspectionIssue in ExteriorInspectionIssues.Where(a =>
                    !a.MarkedAsDeleted))
                {
                    // Rebinds the shared validation command properties to this row's image path
                    // and body, then validates both values.
                    ValidateExteriorImageCommand = new RequiredValidationCommand<string>(
                        exteriorInspectionIssue.ImageSourcePath, AppResource.image);
                    ValidateExteriorIssueCommand = new RequiredValidationCommand<string>(
                        exteriorInspectionIssue.BodyValidatableObject, AppResource.field);
                    var issueValidation = exteriorInspectionIssue.BodyValidatableObject.Validate();
                    var imageValidation = exteriorInspectionIssue.ImageSourcePath.Validate();
                    isValid = issueValidation && imageValidation;
                }

                // Returns without adding a row when validation fails, so the collection stays as
                // it was.
                if (!isValid)
                {
                    return;
                }
                // Works on a copy and assigns it back at the end. The bound view therefore
                // receives a new collection through the property setter.
                var exteriorInspectionIssues = new ObservableCollection<InspectionIssues>(ExteriorInspectionIssues);
                // The delete icon is decided from the visible count before the new row is added.
                // With one visible row it turns on, so both rows then show the delete icon.
                if (ExteriorInspectionIssues.Count(a => !a.MarkedAsDeleted) > 0)
                {
                    IsRemovable = true;
                    RemoveImage = "delete.png";
                }
                else
                {
                    IsRemovable = false;
                    RemoveImage = null;
                }
                // Index is the full count, including flagged rows, which equals the new row's
                // position. For example, with 3 rows of which 1 is flagged, the new row gets Index
                // 3.
                exteriorInspectionIssues.Add(new InspectionIssues()
                {
                    Index = ExteriorInspectionIssues.Count,
                    MediaFile = new ImageMediaFile()
                });
                ExteriorInspectionIssues = exteriorInspectionIssues;
            }
            else
            {
                // This branch runs when no visible rows exist, so the check below always takes the
                // false path. The lone first row therefore has no delete icon.
                var exteriorInspectionIssues = new ObservableCollection<InspectionIssues>(ExteriorInspectionIssues);
                if (ExteriorInspectionIssues.Count(a => !a.MarkedAsDeleted) > 0)
                {
                    IsRemovable = true;
                    RemoveImage = "delete.png";
                }
                else
                {
                    IsRemovable = false;
                    RemoveImage = null;
                }
                exteriorInspectionIssues.Add(new InspectionIssues()
                {
                    Index = ExteriorInspectionIssues.Count,
                    MediaFile = new ImageMediaFile()
                });
                ExteriorInspectionIssues = exteriorInspectionIssues;
            }
        });

        /// <summary>
        /// Soft-deletes the exterior row at ExteriorIssueIndex and updates the delete icon from the
        /// rows still visible.
        /// </summary>
        public DelegateCommand RemoveExteriorIssue => new DelegateCommand(() =>
        {
            var newList = new ObservableCollection<InspectionIssues>(ExteriorInspectionIssues);
            // The row is flagged rather than removed, so every other row's Index still matches its
            // position. The copy holds the same item objects, so the flag also shows through the
            // old collection.
            newList[ExteriorIssueIndex].MarkedAsDeleted = true;
            var updatedList = newList;
            // Asks blob storage to delete the row's image by its ImageCode in the mtbbimages
            // container.
            _blobService.DeleteBlobAsync(
                updatedList[ExteriorIssueIndex].MediaFile.Image.ImageCode,
                AzureCloudStorageContainer.mtbbimages);
            var deletedIssues = updatedList.Where(a => a.MarkedAsDeleted);
            // Counts the rows still visible; Abs changes nothing, since flagged rows never
            // outnumber all rows. With 4 rows and 2 flagged, 2 remain and the icon stays on. With
            // 3 rows and 2 flagged, 1 remains and the icon turns off, so the last visible row
            // cannot be removed.
            var differenceCount = Math.Abs(updatedList.Count - deletedIssues.Count());
            if (differenceCount > 1)
            {
                IsRemovable = true;
                RemoveImage = "delete.png";
            }
            else
            {
                IsRemovable = false;
                RemoveImage = null;
            }
            ExteriorInspectionIssues = updatedList;
        });

        /// <summary>
        /// Interior counterpart of AddExteriorIssue. It uses the interior collection,
        /// IsRemovableInterior and InteriorRemoveImage, and follows the same validate, copy and
        /// append steps.
        /// </summary>
        public DelegateCommand AddInteriorIssue => new DelegateCommand(() =>
        {
            if (InteriorInspectionIssues.Count(a => !a.MarkedAsDeleted) > 0)
            {
                bool isValid = false;
                foreach (var item in InteriorInspectionIssues.Where(a => !a.MarkedAsDeleted))
                {
                    ValidateInteriorImageCommand = new RequiredValidationCommand<string>(
                        item.ImageSourcePath, AppResource.image);
                    ValidateInteriorIssueCommand = new RequiredValidationCommand<string>(
                        item.BodyValidatableObject, AppResource.field);
                    var issueValidation = item.BodyValidatableObject.Validate();
                    var imageValidation = item.ImageSourcePath.Validate();
                    isValid = issueValidation && imageValidation;
                }

                if (!isValid)
                {
                    return;
                }
                // The delete icon is decided from the visible count before the append, so a single
                // row added to an empty section shows no delete icon.
                var interiorInspectionIssues = new ObservableCollection<InspectionIssues>(InteriorInspectionIssues);
                if (InteriorInspectionIssues.Count(a => !a.MarkedAsDeleted) > 0)
                {
                    IsRemovableInterior = true;
                    InteriorRemoveImage = "delete.png";
                }
                else
                {
                    IsRemovableInterior = false;
                    InteriorRemoveImage = null;
                }
                // Index is the full count including flagged rows, which is the new row's position
                // in the copied collection.
                interiorInspectionIssues.Add(new InspectionIssues
                {
                    Index = InteriorInspectionIssues.Count,
                    MediaFile = new ImageMediaFile()
                });
                InteriorInspectionIssues = interiorInspectionIssues;
            }
            else
            {
                var interiorInspectionIssues = new ObservableCollection<InspectionIssues>(InteriorInspectionIssues);
                if (InteriorInspectionIssues.Count(a => !a.MarkedAsDeleted) > 0)
                {
                    IsRemovableInterior = true;
                    InteriorRemoveImage = "delete.png";
                }
                else
                {
                    IsRemovableInterior = false;
                    InteriorRemoveImage = null;
                }
                interiorInspectionIssues.Add(new InspectionIssues
                {
                    Index = InteriorInspectionIssues.Count,
                    MediaFile = new ImageMediaFile()
                });
                InteriorInspectionIssues = interiorInspectionIssues;
            }
        });

        /// <summary>
        /// Interior counterpart of RemoveExteriorIssue. It flags the row at
        /// RemoveInteriorIssueIndex and requests deletion of that row's blob.
        /// </summary>
        public DelegateCommand RemoveInteriorIssue => new DelegateCommand(() =>
        {
            var newList = new ObservableCollection<InspectionIssues>(InteriorInspectionIssues);
            newList[RemoveInteriorIssueIndex].MarkedAsDeleted = true;
            var updatedList = newList;
            _blobService.DeleteBlobAsync(
                updatedList[RemoveInteriorIssueIndex].MediaFile.Image.ImageCode,
                AzureCloudStorageContainer.mtbbimages);
            var deletedIssues = updatedList.Where(a => a.MarkedAsDeleted);
            // Remaining visible rows. More than one keeps the interior delete icon on; one or none
            // turns it off.
            var differenceCount = Math.Abs(updatedList.Count - deletedIssues.Count());
            if (differenceCount > 1)
            {
                IsRemovableInterior = true;
                InteriorRemoveImage = "delete.png";
            }
            else
            {
                IsRemovableInterior = false;
                InteriorRemoveImage = null;
            }
            InteriorInspectionIssues = updatedList;
        });
        /// <summary>
        /// Back navigation built by NavigationCommandHandler from this page's navigation service.
        /// </summary>
        public DelegateCommand GoBack => new NavigationCommandHandler(NavigationService).GoBack();
        /// <summary>
        /// These four are reassigned inside the add-issue loops to commands bound to the row being
        /// validated.
        /// </summary>
        public DelegateCommand ValidateInteriorImageCommand { get; set; }
        public DelegateCommand ValidateInteriorIssueCommand { get; set; }
        public DelegateCommand ValidateExteriorImageCommand { get; set; }
        public DelegateCommand ValidateExteriorIssueCommand { get; set; }

        /// <summary>
        /// Opens a read-only preview of the start-of-trip interior image at InteriorIndex.
        /// </summary>
        public DelegateCommand InteriorTripInspectionsCommand =>
            new DelegateCommand(async () =>
            {
                // InteriorIndex must point into the list before this runs. At its initial -1 the
                // list indexer throws ArgumentOutOfRangeException.
                var image = InteriorTripInspections[InteriorIndex].Image;
                // EnableEdit is false, so the preview page gets the image for viewing only.
                // ImageManager turns the stored image into an ImageSource.
                var imagePreview = new ImagePreview()
                {
                    Image = ImageManager.GetImageSource(image),
                    EnableEdit = false
                };
                // The preview is passed under the key "ImagePreview", the nameof of its type.
                await NavigationService.NavigateAsync("Dalberex_ImagePreview",
                    new NavigationParameters()
                    {
                        {nameof(ImagePreview), imagePreview}
                    });
            });

                    /// <summary>
                    /// Same as the interior preview, but it reads ExteriorTripInspections at
                    /// ExteriorIndex, which also has to be a valid position.
                    /// </summary>
                    public DelegateCommand ExteriorTripInspectionsCommand =>
            new DelegateCommand(async () =>
            {
                var image = ExteriorTripInspections[ExteriorIndex].Image;
                var imagePreview = new ImagePreview()
                {
                    Image = ImageManager.GetImageSource(image),
                    EnableEdit = false
                };
                await NavigationService.NavigateAsync("Dalberex_ImagePreview",
                    new NavigationParameters()
                    {
                        {nameof(ImagePreview), imagePreview}
                    });
            });

        /// <summary>
        /// Each read builds a new required-field command over DashboardImagePath. Unlike the side
        /// photo commands below, it gets no addPhoto resource.
        /// </summary>
        public DelegateCommand DashboardImageValidationCommand =>
            new RequiredValidationCommand<string>(DashboardImagePath,
                AppResource.Dashboard);

        public DelegateCommand LeftImageValidationCommand =>
            new RequiredValidationCommand<string>(LeftImagePath,
                AppResource.carLeft, AppResource.addPhoto);

        public DelegateCommand RightImageValidationCommand =>
            new RequiredValidationCommand<string>(RightImagePath,
                AppResource.carRight, AppResource.addPhoto);

        public DelegateCommand BackImageValidationCommand =>
            new RequiredValidationCommand<string>(BackImagePath,
                AppResource.carBack, AppResource.addPhoto);

        public DelegateCommand FrontImageValidationCommand =>
            new RequiredValidationCommand<string>(FrontImagePath,
                AppResource.carFront, AppResource.addPhoto);

        /// <summary>
        /// Mileage is a required-field check over the value the view binds to.
        /// </summary>
        public DelegateCommand MileageValidationCommand =>
            new RequiredValidationCommand<string>(Mileage,
                AppResource.mileage);

        /// <summary>
        /// FuelLevel is filled from SelectedGasLevel's Name, so this check fails until a gas level
        /// is chosen.
        /// </summary>
        public DelegateCommand FuelLevelValidationCommand =>
            new RequiredValidationCommand<string>(FuelLevel,
                AppResource.gasLevel);

        public DelegateCommand RoofImageValidationCommand =>
            new RequiredValidationCommand<string>(RoofImagePath,
                AppResource.carRoof, AppResource.addPhoto);

        /// <summary>
        /// Toggles the issues details panel. The label and arrow change together so they always
        /// match IsShowingDetails.
        /// </summary>
        public DelegateCommand OnShowIssuesCommand
        {
            get
            {
                return new DelegateCommand(() =>
                {
                    IsShowingDetails = !IsShowingDetails;
                    if (!IsShowingDetails)
                    {
                        IssuesDetails = AppResource.showDetails;
                        // Collapsing restores the same culture-dependent arrow the
                        // ShowHideIssuesImage getter picks lazily.
                        ShowHideIssuesImage = _cultureManager.CurrentCulture.TextInfo.IsRightToLeft ? "Ararrow_details.png" : "arrow_details.png";
                    }
                    else
                    {
                        IssuesDetails = AppResource.hideDetails;
                        ShowHideIssuesImage = "up_arrow_details.png";
                    }
                });
            }
        }

        /// <summary>
        /// Each capture command comes from a handler constructed with this view model, whose
        /// Subscribe returns the DelegateCommand. Each read of the property builds a new handler.
        /// </summary>
        public DelegateCommand CaptureFrontCommand =>
            new CaptureFrontCommandHandler(this).Subscribe();

        public DelegateCommand CaptureBackCommand =>
            new CaptureBackCommandHandler(this).Subscribe();

        public DelegateCommand CaptureRightCommand =>
            new CaptureRightCommandHandler(this).Subscribe();

        public DelegateCommand CaptureRoofCommand =>
            new CaptureRoofCommandHandler(this).Subscribe();

        public DelegateCommand CaptureDashboardCommand =>
            new CaptureDashboardCommandHandler(this).Subscribe();

        public DelegateCommand CaptureLeftCommand =>
            new CaptureLeftCommandHandler(this).Subscribe();

        /// <summary>
        /// Interior and exterior issue captures also run when InteriorIssueIndex or
        /// AddExteriorIssueIndex gets a non-negative value.
        /// </summary>
        public DelegateCommand CaptureInteriorInspectionIssuesCommand =>
            new CaptureInteriorInspectionIssuesCommandHandler(this).Subscribe();

        public DelegateCommand CaptureExteriorInspectionIssuesCommand =>
            new CaptureExteriorInspectionIssuesCommandHandler(this).Subscribe();

        /// <summary>
        /// Ending the trip and reporting a claim are handled entirely by their handler classes,
        /// which receive this view model with its form values.
        /// </summary>
        public DelegateCommand EndTripCommand =>
            new EndTripCommandHandler(this).Subscribe();

        public DelegateCommand EndRentalCommand =>
            new EndRentalClaimReportCommandHandler(this).Subscribe();

        /// <summary>
        /// Flips IsReported on each execution.
        /// </summary>
        public DelegateCommand AgreeSelectedCommand => new DelegateCommand((() =>
        {
            IsReported = !IsReported;
        }));

        /// <summary>
        /// Opens or closes the interior issue section and keeps the report option's visibility in
        /// step.
        /// </summary>
        public DelegateCommand InteriorIsVisibleCommand
		{
			get
			{
				return new DelegateCommand(() =>
				{
                    InteriorIsVisible = !InteriorIsVisible;
                    // The first opening adds a blank interior row. InteriorFirstTime is cleared
                    // after the first toggle, and since the section starts closed, that first
                    // toggle is always the opening one.
                    if (InteriorIsVisible && InteriorFirstTime)
                    {
                        AddInteriorIssue.Execute();
                    }
                    // Closed height is Auto here, while the exterior section uses zero.
                    InteriorRowHeight = InteriorIsVisible ? new GridLength(90) : new GridLength(1, GridUnitType.Auto);
                    // The report option shows when any entry in either selection collection is
                    // true. An empty collection counts as no selection.
                    ReportIssueIsVisible = SelectedInteriorIssue.Contains(true) || SelectedExteriorIssue.Contains(true);
                    InteriorFirstTime = false;
                });
			}
		}

        /// <summary>
        /// Exterior counterpart of InteriorIsVisibleCommand: toggles the section, adds one blank
        /// row on the first opening and recomputes the report option.
        /// </summary>
        public DelegateCommand ExteriorIsVisibleCommand
		{
			get
			{
				return new DelegateCommand(() =>
				{
                    ExteriorIsVisible = !ExteriorIsVisible;

                    if (ExteriorIsVisible && ExteriorFirstTime)
                    {
                        AddExteriorIssue.Execute();
                    }

                    ExteriorRowHeight = ExteriorIsVisible ? new GridLength(90) : new GridLength(0);
                    ReportIssueIsVisible = SelectedInteriorIssue.Contains(true) || SelectedExteriorIssue.Contains(true);
                    ExteriorFirstTime = false;
                });
			}
		}
        #endregion

        /// <summary>
        /// Stores the injected services. Navigation and dialog services go to the PageViewModel
        /// base.
        /// </summary>
        public OwnerEndTripPageViewModel(ITripService tripService,
            INavigationService navigationService, IPageDialogService pageDialogService,
            IUserSettingsManager userSettingsManager, IBlobService blobService,
            IMediaHelper mediaHelper, ICultureManager cultureManager) :
            base(navigationService, pageDialogService)
        {
            // Non-null defaults, so bindings can read TripInspections and ReportTripAccident
            // before navigation supplies data.
            TripInspections = new List<TripInspectionsStartTrip>();
            TripService = tripService;
            ReportTripAccident = new ReportTripAccident();
            UserSettingsManager = userSettingsManager;
            _blobService = blobService;
            MediaHelper = mediaHelper;
            _cultureManager = cultureManager;
        }

        /// <summary>
        /// Loads the page state inside a ShowLoading and HideLoading pair.
        /// </summary>
        public override Task OnNavigation(INavigationParameters parameters, NavigationMode mode)
        {
            ShowLoading();
            // Only a new navigation initializes state. Returning to this page in another mode
            // keeps the photos and issue rows already entered.
            if (mode == NavigationMode.New)
            {
                // Reads the trip under "TripDetails" and the vehicle under the nameof key
                // "VehicleDetails". A missing key leaves the property unchanged.
                if (parameters.TryGetValue("TripDetails", out OwnerTripDetails parameter))
                {
                    OwnerTripDetails = parameter;
                }
                if (parameters.TryGetValue(nameof(VehicleDetails), out BrowseVehicleDetails detailsParameter))
                {
                    VehicleDetails = detailsParameter;
                }
                // Formats the start odometer for display with ConvertToCurrentCulture.
                Odometer = OwnerTripDetails.OdometerAtStart.ToString().ConvertToCurrentCulture();
                if (OwnerTripDetails?.TripInspectionsAtStart != null)
                {
                    TripInspections = OwnerTripDetails.TripInspectionsAtStart;
                }
                // Start inspections are split by their VehicleView number: 1 goes to the exterior
                // list, 0 to the interior list, and other values to neither.
                if (OwnerTripDetails?.TripInspectionsAtStart != null)
                {
                    ExteriorTripInspections = OwnerTripDetails.TripInspectionsAtStart
                        .Where(ins => ins.VehicleView == 1).ToList();
                    InteriorTripInspections = OwnerTripDetails.TripInspectionsAtStart
                        .Where(ins => ins.VehicleView == 0).ToList();
                }
                if (OwnerTripDetails?.FuelTankLevelAtStart != null)
                {
                    // Maps the stored start level to its localized label. Values outside these
                    // five cases leave FuelLevelAtStart unchanged.
                    switch ((FuelTankLevel)OwnerTripDetails.FuelTankLevelAtStart)
                    {
                        case FuelTankLevel.FullTank:
                            FuelLevelAtStart = AppResource.fullTank;
                            break;
                        case FuelTankLevel.ThreeQuartersTank:
                            FuelLevelAtStart = AppResource.threeQuartersTank;
                            break;
                        case FuelTankLevel.HalfTank:
                            FuelLevelAtStart = AppResource.halfTank;
                            break;
                        case FuelTankLevel.QuarterTank:
                            FuelLevelAtStart = AppResource.quarterTank;
                            break;
                        case FuelTankLevel.EmptyTank:
                            FuelLevelAtStart = AppResource.emptyTank;
                            break;
                    }
                }
                // Each section lookup pairs a localized title with the Description attribute text
                // of its VehicleView value, read through EnumsNET.
                ExteriorIssue = new ObservableCollection<BaseLookup>
                {
                    new BaseLookup(AppResource.exterior,
                       VehicleView.Exterior.AsString(EnumFormat.Description))
                };
                InteriorIssue = new ObservableCollection<BaseLookup>
                {
                    new BaseLookup(AppResource.interior,
                        VehicleView.Interior.AsString(EnumFormat.Description))
                };
                AccessoryIssue = new ObservableCollection<BaseLookup>
                {
                    new BaseLookup(AppResource.listedVehicleAccessories, string.Empty)
                };
                // Single lookup for the report-issue option, with the value "0".
                ThereIsReport = new ObservableCollection<BaseLookup>
                {
                    new BaseLookup(AppResource.reportIssue, "0"),
                };

                // Gas level choices run from 4 for a full tank down to 0 for empty. Choosing one
                // sets FuelLevel through SelectedGasLevel.
                GasLevel = new ObservableCollection<BaseLookupClass>
                {
                    new BaseLookupClass(AppResource.fullTank, 4),
                    new BaseLookupClass(AppResource.threeQuartersTank, 3),
                    new BaseLookupClass(AppResource.halfTank, 2),
                    new BaseLookupClass(AppResource.quarterTank, 1),
                    new BaseLookupClass(AppResource.emptyTank, 0)
                };
            }
            // All the work above is synchronous, so the loading indicator is hidden here and a
            // completed task is returned.
            HideLoading();
            return Task.CompletedTask;
        }
    }
}
