/*
 * Constructor part of the accident report page view model. It stores services and builds the fixed
 * lookup lists. It then wires ReactiveUI pipelines that turn picker indexes, selections and images
 * into derived properties, and into text on per-field ValidatableObject instances. Country flows
 * to cities and city to areas, and each photo slot merges an on-disk capture with a stored image.
 * Last, it creates the capture and next commands, all gated on NoCommandsIsExecuting and reporting
 * to Exceptions, and registers them together. Every subscription is added to Disposal.
 */
using System;
using System.Collections.ObjectModel;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.Validations;
using Core.FE.XAM.Validations.Commands;
using Dalberex.Common.Models;
using Dalberex.Common.Models.Address;
using Dalberex.Modules.Vehicle.Enums;
using Dalberex.Modules.Vehicle.Resources;
using Dalberex.Modules.Vehicle.Services.Trips;
using Dalberex.Modules.Vehicle.Services.Trips.Accident;
using Dalberex.Modules.Vehicle.Services.Vehicle;
using Dalberex.Modules.Vehicle.ViewModels.Observables;
using Plugin.Media.Abstractions;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Image = Core.FE.XAM.Models.Image;
using ImageSource = Xamarin.Forms.ImageSource;

namespace Dalberex.Modules.Vehicle.ViewModels.Trip.DriverTrip
{
    public sealed partial class DriverReportAccidentPageViewModel
    {
        public DriverReportAccidentPageViewModel(INavigationService navigationService,
            ICultureManager cultureManager,
            IExceptionHandler exceptionHandler,
            IPageDialogService pageDialogService,
            IMediaHelper mediaHelper,
            IAccidentService accidentService,
            ITripService tripService,
            IVehicleService vehicleService) : base(navigationService, cultureManager)
        {
            _exceptionHandler = exceptionHandler;
            _pageDialogService = pageDialogService;
            _mediaHelper = mediaHelper;
            _accidentService = accidentService;
            _tripService = tripService;
            _vehicleService = vehicleService;

            // Read from shared state. If the stored item is missing or is not a Country, Country
            // is null and Cities becomes null below.
            Country = StateManager.Instance.GetItem("Country") as Country;

            // These objects hold the text form of each selection, which the pipelines below keep
            // current.
            SelectedDateTimeValidatableObject = new ValidatableObject<string>();
            SelectedCityNameValidatableObject = new ValidatableObject<string>();
            SelectedAreaNameValidatableObject = new ValidatableObject<string>();
            SelectedReportReasonValidatableObject = new ValidatableObject<string>();
            OtherReasonValidatableObject = new ValidatableObject<string>();
            AccidentDescriptionValidatableObject = new ValidatableObject<string>();
            SelectedWasReportedToPoliceChoiceNameValidatableObject = new ValidatableObject<string>();
            PoliceReportNumberValidatableObject = new ValidatableObject<string>();
            PoliceReportImagePathValidatableObject = new ValidatableObject<string>();
            RightImagePathValidatableObject = new ValidatableObject<string>();
            LeftImagePathValidatableObject = new ValidatableObject<string>();
            SelectedWasDamageToOtherCarsNameValidatableObject = new ValidatableObject<string>();

            // Order matters: SelectedReportReasonIndex is used directly as an index into this
            // collection.
            ReportReasons = new ObservableCollection<BaseLookupClass>
            {
                new BaseLookupClass(AppResource.collision, (int) AccidentNature.Collision),
                new BaseLookupClass(AppResource.windScreen, (int) AccidentNature.WindScreen),
                new BaseLookupClass(AppResource.unknown, (int) AccidentNature.UnKnown),
                new BaseLookupClass(AppResource.naturalDisaster, (int) AccidentNature.NaturalDisaster),
                new BaseLookupClass(AppResource.offRoad, (int) AccidentNature.OffRoad),
                new BaseLookupClass(AppResource.flood, (int) AccidentNature.Flood),
                new BaseLookupClass(AppResource.other, (int) AccidentNature.Other)
            };

            // The codes are bool.TrueString and bool.FalseString, so bool.Parse below turns the
            // chosen entry back into true or false.
            WasReportedToPoliceChoices = new ObservableCollection<BaseLookup>
            {
                new BaseLookup(Common.Resources.AppResource.yes, bool.TrueString),
                new BaseLookup(Common.Resources.AppResource.no, bool.FalseString)
            };

            WasDamageToOtherCarsChoices = new ObservableCollection<BaseLookup>
            {
                new BaseLookup(Common.Resources.AppResource.yes, bool.TrueString),
                new BaseLookup(Common.Resources.AppResource.no, bool.FalseString)
            };

            // Everything pushed to Exceptions, including failures passed in by the commands and
            // Load helpers, goes to the injected handler.
            Exceptions.Subscribe(_exceptionHandler.Handle).DisposeWith(Disposal);

            // Adds SelectedTime to the date part of SelectedDate, and a null date gives null.
            // Example: a picked day at any hour plus a 14:30 time yields that day at 14:30.
            this.WhenAnyValue(vm => vm.SelectedDate, vm => vm.SelectedTime, (date, time) => date?.Date + time)
                .ToPropertyEx(this, vm => vm.SelectedDateTime)
                .DisposeWith(Disposal);

            // The text comes from DateTime.ToString, so its format follows the current culture; a
            // null value clears it.
            this.WhenAnyValue(vm => vm.SelectedDateTime)
                .Subscribe(dateTime => SelectedDateTimeValidatableObject.Value = dateTime?.ToString())
                .DisposeWith(Disposal);

            // Emits once with the object created above, so the command is built at startup. It is
            // rebuilt only if the property is replaced.
            this.WhenAnyValue(vm => vm.SelectedDateTimeValidatableObject)
                .Select(validatableObject => (DelegateCommand) new RequiredValidationCommand<string>(validatableObject, AppResource.date))
                .ToPropertyEx(this, vm => vm.ValidateSelectedDateTimeCommand)
                .DisposeWith(Disposal);

            // Country cascades to Cities here, and SelectedCity to Areas below. A null parent
            // gives a null list.
            this.WhenAnyValue(vm => vm.Country)
                .Select(country => country?.Cities)
                .ToPropertyEx(this, vm => vm.Cities)
                .DisposeWith(Disposal);

            this.WhenAnyValue(vm => vm.SelectedCity)
                .Subscribe(city => SelectedCityNameValidatableObject.Value = city?.Name)
                .DisposeWith(Disposal);

            this.WhenAnyValue(vm => vm.SelectedCity)
                .Select(city => city?.Areas)
                .ToPropertyEx(this, vm => vm.Areas)
                .DisposeWith(Disposal);

            this.WhenAnyValue(vm => vm.SelectedArea)
                .Subscribe(area => SelectedAreaNameValidatableObject.Value = area?.Name)
                .DisposeWith(Disposal);

            // A negative index, as when nothing is picked, maps to null. This stream is not
            // shared, so each of the two subscribers below gets its own subscription.
            var reportReason = this.WhenAnyValue(vm => vm.SelectedReportReasonIndex)
                .Select(index => index < 0 ? null : ReportReasons[index]);

            // Code holds the int cast from AccidentNature above, so this cast gets the enum value
            // back.
            reportReason.Select(reason => (AccidentNature?) reason?.Code)
                .ToPropertyEx(this, vm => vm.SelectedReportReason)
                .DisposeWith(Disposal);

            reportReason.Subscribe(reason => SelectedReportReasonValidatableObject.Value = reason?.Name)
                .DisposeWith(Disposal);

            var wasReportedToPoliceChoice = this.WhenAnyValue(vm => vm.SelectedWasReportedToPoliceChoiceIndex)
                .Select(index => index < 0 ? null : WasReportedToPoliceChoices[index]);

            // Example: index 0 is the entry coded True, so WasReportedToPolice becomes true. Index
            // -1 gives null.
            wasReportedToPoliceChoice.Select(choice => choice == null ? (bool?) null : bool.Parse(choice.Code))
                .ToPropertyEx(this, vm => vm.WasReportedToPolice)
                .DisposeWith(Disposal);

            wasReportedToPoliceChoice.Subscribe(choice => SelectedWasReportedToPoliceChoiceNameValidatableObject.Value = choice?.Name)
                .DisposeWith(Disposal);

            var wasDamageToOtherCarsChoice = this.WhenAnyValue(vm => vm.SelectedWasDamageToOtherCarsChoiceIndex)
                .Select(index => index < 0 ? null : WasDamageToOtherCarsChoices[index]);

            wasDamageToOtherCarsChoice.Select(choice => choice == null ? (bool?) null : bool.Parse(choice.Code))
                .ToPropertyEx(this, vm => vm.WasDamageToOtherCars)
                .DisposeWith(Disposal);

            wasDamageToOtherCarsChoice.Subscribe(choice => SelectedWasDamageToOtherCarsNameValidatableObject.Value = choice?.Name)
                .DisposeWith(Disposal);

            // A newly captured MediaFile wins over a stored Image. ToImageSource falls back to the
            // Image, and then to null.
            this.WhenAnyValue(vm => vm.OnDiskPoliceReportImage, vm => vm.CurrentPoliceReportImage, ToImageSource)
                .ToPropertyEx(this, vm => vm.PoliceReportImage)
                .DisposeWith(Disposal);

            // The required check follows only the stored image's ImageCode, not the on-disk
            // capture.
            this.WhenAnyValue(vm => vm.CurrentPoliceReportImage)
                .Subscribe(image => PoliceReportImagePathValidatableObject.Value = image?.ImageCode)
                .DisposeWith(Disposal);

            this.WhenAnyValue(vm => vm.OnDiskRightImage, vm => vm.CurrentRightImage, ToImageSource)
                .ToPropertyEx(this, vm => vm.RightImage)
                .DisposeWith(Disposal);

            this.WhenAnyValue(vm => vm.CurrentRightImage)
                .Subscribe(image => RightImagePathValidatableObject.Value = image?.ImageCode)
                .DisposeWith(Disposal);

            this.WhenAnyValue(vm => vm.OnDiskLeftImage, vm => vm.CurrentLeftImage, ToImageSource)
                .ToPropertyEx(this, vm => vm.LeftImage)
                .DisposeWith(Disposal);

            this.WhenAnyValue(vm => vm.CurrentLeftImage)
                .Subscribe(image => LeftImagePathValidatableObject.Value = image?.ImageCode)
                .DisposeWith(Disposal);

            // The back and front photos get only an image source here, with no validatable object.
            this.WhenAnyValue(vm => vm.OnDiskBackImage, vm => vm.CurrentBackImage, ToImageSource)
                .ToPropertyEx(this, vm => vm.BackImage)
                .DisposeWith(Disposal);

            this.WhenAnyValue(vm => vm.OnDiskFrontImage, vm => vm.CurrentFrontImage, ToImageSource)
                .ToPropertyEx(this, vm => vm.FrontImage)
                .DisposeWith(Disposal);

            // Each command runs only when NoCommandsIsExecuting allows it, and its failures go to
            // Exceptions.
            CapturePoliceReportImageCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteCapturePoliceReportImageCommand, NoCommandsIsExecuting, Exceptions);
            CaptureRightImageCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteCaptureRightImageCommand, NoCommandsIsExecuting, Exceptions);
            CaptureLeftImageCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteCaptureLeftImageCommand, NoCommandsIsExecuting, Exceptions);
            CaptureBackImageCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteCaptureBackImageCommand, NoCommandsIsExecuting, Exceptions);
            CaptureFrontImageCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteCaptureFrontImageCommand, NoCommandsIsExecuting, Exceptions);

            NextCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteCaptureNextCommand, NoCommandsIsExecuting, Exceptions);

            // Passes the same NoCommandsIsExecuting stream to the busy-state setter.
            SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);

            // This must come after the commands exist, since it reads IsExecuting from all six of
            // them.
            RegisterNonParallelCommands(CapturePoliceReportImageCommand.IsExecuting,
                CaptureRightImageCommand.IsExecuting,
                CaptureLeftImageCommand.IsExecuting,
                CaptureBackImageCommand.IsExecuting,
                CaptureFrontImageCommand.IsExecuting,
                NextCommand.IsExecuting);
        }

        /// <summary>
        /// FromStream is given the GetStream method itself, so a stream is opened each time the
        /// image loads rather than once here. A stored Image is resolved at medium size.
        /// </summary>
        private static ImageSource ToImageSource(MediaFile mediaFile, Image image) =>
            mediaFile != null
                ? ImageSource.FromStream(mediaFile.GetStream)
                : image != null
                    ? ImageManager.GetImageSource(image, null, ImageSize.Medium)
                    : null;
    }
}
