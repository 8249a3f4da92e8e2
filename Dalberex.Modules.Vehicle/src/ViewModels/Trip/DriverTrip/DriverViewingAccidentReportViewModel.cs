/*
 * Shows a driver's accident report read-only and lets the driver submit it. Navigation parameters
 * supply a report being filed, an already saved report, the trip, the vehicle and the chosen
 * service center and branch. An accident code can instead load the saved report from the accident
 * service. The constructor builds reactive pipelines that watch the filed model and the saved
 * report and derive each display property, taking the model's value first and falling back to the
 * report's. Commands open image previews, or submit the model, confirm with an alert and return to
 * the ongoing trip route.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Extensions;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Models;
using Core.FE.XAM.ViewModels.Reactive;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Dalberex.Common.Models;
using Dalberex.Modules.Vehicle.Enums;
using Dalberex.Modules.Vehicle.Models.AccidentFlow;
using Dalberex.Modules.Vehicle.Models.IXNEZOFlow;
using Dalberex.Modules.Vehicle.Models.Specs.Vehicle;
using Dalberex.Modules.Vehicle.Models.Trips;
using Dalberex.Modules.Vehicle.Models.Trips.DriverTrips;
using Dalberex.Modules.Vehicle.Resources;
using Dalberex.Modules.Vehicle.Services.Trips.Accident;
using EnumsNET;
using Prism.Navigation;
using Prism.Services;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Xamarin.Forms;
using static Core.FE.XAM.Utilities.ReactiveHelpers;
using Image = Core.FE.XAM.Models.Image;

namespace Dalberex.Modules.Vehicle.ViewModels.Trip.DriverTrip
{
    public sealed class DriverViewingAccidentReportViewModel : ReactivePageViewModel
    {
        #region services

        /// <summary>
        /// Used by the reviewing command to submit the filed model, and by InitializeAsync to fetch
        /// a saved report by accident code.
        /// </summary>
        internal readonly IAccidentService AccidentService;
        /// <summary>
        /// Only used to show the confirmation alert after a successful submission.
        /// </summary>
        private readonly IPageDialogService _pageDialogService;

        #endregion

        #region properties

        [Reactive] public DriverTripDetails TripDetails { get; set; }

        [Reactive] public BrowseVehicleDetails VehicleDetails { get; set; }

        /// <summary>
        /// The report being filed, and the object the reviewing command sends. Every derived
        /// display property reads it first.
        /// </summary>
        [Reactive] public ReportTripAccident ReportTripAccidentModel { get; set; }

        /// <summary>
        /// A saved report that serves as the fallback source for each derived property. It comes
        /// from a navigation parameter or is loaded by accident code.
        /// </summary>
        [Reactive] public AccidentReport TripAccidentReport { get; set; }

        /// <summary>
        /// Only its Name is read, to fill the confirmation message after submission.
        /// </summary>
        [Reactive] public ServiceCenters ServiceCenter { get; set; }

        /// <summary>
        /// When set, this wins over the saved report's branch in ResolvedServiceCenterBranch, and
        /// it is the only input to Branches.
        /// </summary>
        [Reactive] public ServiceCenterBranches ServiceCenterBranch { get; set; }

        [ObservableAsProperty] public string SelectedTime { get; }

        [ObservableAsProperty] public string NatureOfAccident { get; }

        [ObservableAsProperty] public string Description { get; }

        [ObservableAsProperty] public bool ReportedToPolice { get; }

        [ObservableAsProperty] public string PoliceReportNumber { get; }

        [ObservableAsProperty] public ImageSource PoliceReportImage { get; }

        /// <summary>
        /// Read as a position in DamageImages by DamageImageCommand. It starts at -1, so it must
        /// hold a valid position before that command runs.
        /// </summary>
        [Reactive] public int DamageImageIndex { get; set; }

        [ObservableAsProperty] public ObservableCollection<ImageObservable> DamageImages { get; }

        [ObservableAsProperty] public ServiceCenterBranches ResolvedServiceCenterBranch { get; }

        [ObservableAsProperty] public string Branches { get; }

        #endregion

        #region commands

        public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> PoliceReportImageCommand { get; set; }

        public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> DamageImageCommand { get; set; }

        public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> ReviewingCommand { get; set; }

        #endregion

        #region constructors

        public DriverViewingAccidentReportViewModel
        (
            INavigationService navigationService,
            ICultureManager cultureManager,
            IExceptionHandler exceptionHandler,
            IPageDialogService pageDialogService,
            IAccidentService accidentService
        ) : base(navigationService, cultureManager)
        {
            AccidentService = accidentService;
            _pageDialogService = pageDialogService;

            // Commands and the accident-code load both report failures into Exceptions, so this
            // one subscription sends them all to the handler until Disposal is disposed.
            Exceptions
                .Subscribe(exceptionHandler.Handle)
                .DisposeWith(Disposal);

            DamageImageIndex = -1;

            this.WhenAnyValue(vm => vm.ReportTripAccidentModel, vm => vm.TripAccidentReport)
                .Select((changed) =>
                {
                    string dateString = null;

                    if (!string.IsNullOrWhiteSpace(changed.Item1?.AccidentDate))
                    {
                        dateString = changed.Item1.AccidentDate;
                    }

                    // The existing report's date is used only when the model has no date, as
                    // every other field below also prefers the model.
                    else if (!string.IsNullOrWhiteSpace(changed.Item2?.AccidentDate))
                    {
                        dateString = changed.Item2.AccidentDate;
                    }

                    if (string.IsNullOrWhiteSpace(dateString))
                    {
                        return null;
                    }

                    // The stored text is parsed with the invariant seconds format and re-rendered
                    // in the current culture's form.
                    return new DateTimeHandler(dateString, DateFormat.InvariantDateTimeSeconds).Localized;
                })
                .ToPropertyEx(this, vm => vm.SelectedTime)
                .DisposeWith(Disposal);

            this.WhenAnyValue(vm => vm.ReportTripAccidentModel, vm => vm.TripAccidentReport)
                .Select((changed) =>
                {
                    // The numeric nature is turned into invariant text and parsed by underlying
                    // value. If the model is missing or its value doesn't parse, the saved report
                    // is tried next, and the reason text always travels with the nature from the
                    // same source.
                    if
                    (
                        changed.Item1 is not null
                        &&
                        EnumsNET.Enums.TryParse(changed.Item1.AccidentNature.ToString
                        (
                            CultureInfo.InvariantCulture
                        ), false, out AccidentNature accidentNature, EnumFormat.UnderlyingValue)
                    )
                    {
                        return ((AccidentNature?)accidentNature, changed.Item1.OtherNatureReason);
                    }

                    if
                    (
                        changed.Item2 is not null
                        &&
                        EnumsNET.Enums.TryParse(changed.Item2.AccidentNature.ToString
                        (
                            CultureInfo.InvariantCulture
                        ), false, out AccidentNature reportAccidentNature, EnumFormat.UnderlyingValue)
                    )
                    {
                        return ((AccidentNature?)reportAccidentNature, changed.Item2.OtherNatureReason);
                    }

                    return ((AccidentNature?)null, (string)null);
                })
                .Select(accidentData => accidentData.Item1 switch
                {
                    AccidentNature.Collision => AppResource.collision,
                    AccidentNature.WindScreen => AppResource.windScreen,
                    AccidentNature.UnKnown => AppResource.unknown,
                    AccidentNature.NaturalDisaster => AppResource.naturalDisaster,
                    AccidentNature.OffRoad => AppResource.offRoad,
                    AccidentNature.Flood => AppResource.flood,
                    AccidentNature.Other => accidentData.Item2,
                    _ => null
                })
                .ToPropertyEx(this, vm => vm.NatureOfAccident)
                .DisposeWith(Disposal);

            this.WhenAnyValue(vm => vm.ReportTripAccidentModel, vm => vm.TripAccidentReport)
                .Select((changed) =>
                {
                    // Whitespace-only text counts as missing, so a blank model description falls
                    // through to the report's. If both are blank the result is null.
                    if (string.IsNullOrWhiteSpace(changed.Item1?.Description))
                    {
                        if (string.IsNullOrWhiteSpace(changed.Item2?.Description))
                        {
                            return null;
                        }

                        return changed.Item2.Description;
                    }

                    return changed.Item1.Description;
                })
                .ToPropertyEx(this, vm => vm.Description)
                .DisposeWith(Disposal);

            this.WhenAnyValue(vm => vm.ReportTripAccidentModel, vm => vm.TripAccidentReport)
                .Select((changed) =>
                    changed.Item1?.ReportedToPolice ?? changed.Item2?.ReportedToPolice ?? false)
                .ToPropertyEx(this, vm => vm.ReportedToPolice)
                .DisposeWith(Disposal);

            this.WhenAnyValue(vm => vm.ReportTripAccidentModel, vm => vm.TripAccidentReport)
                .Select((changed) =>
                {
                    // This follows the same blank-means-missing fallback as Description: the
                    // model's number, then the report's, else null.
                    if (string.IsNullOrWhiteSpace(changed.Item1?.PoliceReportNumber))
                    {
                        if (string.IsNullOrWhiteSpace(changed.Item2?.PoliceReportNumber))
                        {
                            return null;
                        }

                        return changed.Item2.PoliceReportNumber;
                    }

                    return changed.Item1.PoliceReportNumber;
                })
                .ToPropertyEx(this, vm => vm.PoliceReportNumber)
                .DisposeWith(Disposal);

            this.WhenAnyValue(vm => vm.ReportTripAccidentModel, vm => vm.TripAccidentReport)
                .Select((changed) =>
                {
                    // The model holds only an image code, so it is wrapped in a new Image marked
                    // valid. The report's image is used only when it is flagged valid.
                    if (string.IsNullOrWhiteSpace(changed.Item1?.PoliceReportImageCode))
                    {
                        if (changed.Item2?.PoliceReportImage?.IsValid == true)
                        {
                            return changed.Item2.PoliceReportImage;
                        }

                        return null;
                    }

                    return new Image
                    {
                        ImageCode = changed.Item1.PoliceReportImageCode,
                        IsValid = true
                    };
                })
                .Select(image => ImageManager.GetImageSource(image, null, ImageSize.Medium))
                .ToPropertyEx(this, vm => vm.PoliceReportImage)
                .DisposeWith(Disposal);

            this.WhenAnyValue(vm => vm.ReportTripAccidentModel, vm => vm.TripAccidentReport)
                .Select((changed) =>
                {
                    // A non-empty inspection list on the model wins, then the report's. Each tuple
                    // slot is typed for its own source, and the unused slot stays null, which
                    // tells the next step which shape to read.
                    if (changed.Item1?.AccidentInspections.Count > 0)
                    {
                        return (changed.Item1.AccidentInspections, (List<TripInspectionsStartTrip>)null);
                    }

                    if (changed.Item2?.AccidentInspections.Count > 0)
                    {
                        return ((List<TripInspections>)null, changed.Item2.AccidentInspections);
                    }

                    return ((List<TripInspections>)null, (List<TripInspectionsStartTrip>)null);
                })
                .Select((inspection) =>
                {
                    IEnumerable<Image> images;

                    if (inspection.Item1 is not null)
                    {
                        // Model inspections carry a code and a URL rather than an Image, so an
                        // Image is built from them.
                        images = inspection.Item1.Select(i => new Image { ImageCode = i.ImageCode, Url = i.ImageUrl });
                    }
                    else if (inspection.Item2 is not null)
                    {
                        // Report inspections already carry an Image, which is taken as is.
                        images = inspection.Item2.Select(i => i.Image);
                    }
                    else
                    {
                        images = Enumerable.Empty<Image>();
                    }

                    // Null and invalid images are dropped, and each kept one is wrapped for
                    // binding.
                    return images
                        .Where(i => i?.IsValid == true)
                        .Select(i => new ImageObservable
                        {
                            Image = i
                        })
                        .ToObservableCollection();
                })
                .ToPropertyEx(this, vm => vm.DamageImages, new ObservableCollection<ImageObservable>())
                .DisposeWith(Disposal);

            // An explicitly passed branch wins, else the saved report's branch is used. The model
            // is watched, but its contents aren't read here.
            this.WhenAnyValue(vm => vm.ReportTripAccidentModel, vm => vm.TripAccidentReport, vm => vm.ServiceCenterBranch)
                .Select((changed) => changed.Item3 ?? changed.Item2?.ServiceCenterBranch)
                .ToPropertyEx(this, vm => vm.ResolvedServiceCenterBranch)
                .DisposeWith(Disposal);

            this.WhenAnyValue(vm => vm.ServiceCenterBranch, (serviceCenterBranch) =>
                {
                    // City and area are joined with ", ", and blank parts are skipped. For
                    // example, a city "A" with a blank area gives "A", and two blank parts give an
                    // empty join, which becomes null below.
                    var branchAddressParts = new[] { serviceCenterBranch?.Address?.CityName, serviceCenterBranch?.Address?.AreaName };
                    var branchAddress = string.Join(", ", branchAddressParts.Where((branchAddressPart) => !string.IsNullOrWhiteSpace(branchAddressPart)));

                    if (!string.IsNullOrWhiteSpace(branchAddress))
                    {
                        return branchAddress;
                    }

                    return null;
                })
                .ToPropertyEx(this, vm => vm.Branches)
                .DisposeWith(Disposal);

            #region commands

            // All three commands share NoCommandsIsExecuting as their can-execute gate, and they
            // push failures into Exceptions.
            PoliceReportImageCommand = CreateCommandFromTask(ExecutePoliceReportImageCommand, NoCommandsIsExecuting, Exceptions);
            DamageImageCommand = CreateCommandFromTask(ExecuteDamageImageCommand, NoCommandsIsExecuting, Exceptions);
            ReviewingCommand = CreateCommandFromTask(ExecuteReviewingCommand, NoCommandsIsExecuting, Exceptions);

            #endregion

            // IsBusy tracks the same signal that gates the commands.
            SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);

            // Only the two image-preview commands are registered here. ReviewingCommand is not in
            // this call.
            RegisterNonParallelCommands(PoliceReportImageCommand.IsExecuting, DamageImageCommand.IsExecuting);
        }

        #endregion

        #region command handlers

        private async Task ExecutePoliceReportImageCommand()
        {
            // The preview reuses the medium-size source already computed for the page. Download is
            // allowed, while edit and delete are turned off.
            var imagePreview = new ImagePreview
            {
                Url = null,
                Image = PoliceReportImage,
                Stream = null,
                EnableEdit = false,
                EnableDownload = true,
                CanDelete = false
            };

            await NavigationService.NavigateAsync("Dalberex_ImagePreview", new NavigationParameters { { "ImagePreview", imagePreview } });
        }

        private async Task ExecuteDamageImageCommand()
        {
            // The selected entry comes straight from DamageImages by DamageImageIndex.
            var image = DamageImages[DamageImageIndex];

            var imagePreview = new ImagePreview
            {
                Url = null,
                Image = ImageManager.GetImageSource(image.Image, null, ImageSize.Not_Resized),
                Stream = null,
                EnableEdit = false,
                EnableDownload = true,
                CanDelete = false
            };

            await NavigationService.NavigateAsync("Dalberex_ImagePreview", new NavigationParameters { { "ImagePreview", imagePreview } });
        }

        private async Task ExecuteReviewingCommand()
        {
            // Only the filed model is submitted; the saved report is not sent. The steps run in
            // order, so if this call throws, the alert and navigation are skipped and the error
            // goes to Exceptions.
            await AccidentService.ReportTripAccident(ReportTripAccidentModel);

            // The service center name fills the localized message and can be null when no center
            // was passed.
            await _pageDialogService.DisplayAlertAsync(AppResource.accidentReport, string.Format(AppResource.accidentReportMessage, this.ServiceCenter?.Name), Core.FE.XAM.Resources.AppResource.ok);

            // Returns along the navigation stack to the ongoing trip page instead of going back
            // one page.
            await NavigationService.GoBackToRouteAsync("OnGoingTripPage");
        }

        #endregion

        #region Life Cycle

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);


            // Every parameter is optional, and a missing key leaves its property unchanged.
            // Setting the model or the report re-runs every derived pipeline.
            if (parameters.TryGetValue("TripDetails", out DriverTripDetails driverTripDetails))
            {
                TripDetails = driverTripDetails;
            }

            if (parameters.TryGetValue("VehicleDetails", out BrowseVehicleDetails vehicleDetails))
            {
                VehicleDetails = vehicleDetails;
            }

            if (parameters.TryGetValue("ReportTripAccidentModel", out ReportTripAccident reportTripAccidentModel))
            {
                ReportTripAccidentModel = reportTripAccidentModel;
            }

            if (parameters.TryGetValue("TripAccidentReport", out AccidentReport accidentReport))
            {
                TripAccidentReport = accidentReport;
            }

            if (parameters.TryGetValue("SelectedServiceCenter", out ServiceCenters serviceCenter))
            {
                this.ServiceCenter = serviceCenter;
            }

            if (parameters.TryGetValue("SelectedServiceCenterBranch", out ServiceCenterBranches serviceCenterBranch))
            {
                this.ServiceCenterBranch = serviceCenterBranch;
            }
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);
            // When an accident code is supplied, the loaded report is assigned to
            // TripAccidentReport. This replaces any report set in Initialize and refreshes every
            // property that falls back to it.
            if (parameters.TryGetValue("AccidentCode", out string accidentCode))
            {
                TripAccidentReport = await ServiceObservables.Load(() => AccidentService.GetAccidentDetails(accidentCode), accidentCode, Exceptions);
            }
        }

        #endregion
    }
}
