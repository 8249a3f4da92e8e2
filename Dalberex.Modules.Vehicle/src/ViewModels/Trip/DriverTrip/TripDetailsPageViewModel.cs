/*
 * Holds the state and commands of a view model for a page showing one driver trip, built on
 * ReactiveUI with Prism dialogs. Read-only service fields hold its dependencies. Settable
 * `[Reactive]` properties take source records: trip, booking, vehicle, invoices, owner, country
 * and payment method. Getter-only `[ObservableAsProperty]` properties expose derived display
 * values, such as status, locations, kilometre package, owner details, invoice lines, inspection
 * photo lists, fuel levels and header texts. Inspection index properties and commands let the view
 * hand selections and user actions back to the view model.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reactive;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.ViewModels.Reactive;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Common.Models.Address;
using Dalberex.Common.Models.Booking;
using Dalberex.Common.Models.Payment;
using Dalberex.Common.Models.Payment.PaymentMethods;
using Dalberex.Common.Models.Payment.PaymentMethods.Models;
using Dalberex.Common.Models.Profile;
using Dalberex.Common.Services.Abstractions.Interfaces;
using Dalberex.Modules.Vehicle.Enums;
using Dalberex.Modules.Vehicle.Models.Booking.DriverBooking;
using Dalberex.Modules.Vehicle.Models.Specs.Vehicle;
using Dalberex.Modules.Vehicle.Models.Trips;
using Dalberex.Modules.Vehicle.Models.Trips.DriverTrips;
using Dalberex.Modules.Vehicle.Services.Booking;
using Dalberex.Modules.Vehicle.Services.Payment;
using Dalberex.Modules.Vehicle.Services.Trips;
using Dalberex.Modules.Vehicle.Services.Vehicle;
using Dalberex.Modules.Vehicle.ViewModels.Observables;
using Prism.Commands;
using Prism.Services;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Dalberex.Modules.Vehicle.ViewModels.Trip.DriverTrip
{
    public sealed partial class TripDetailsPageViewModel : ReactivePageViewModel
    {
        /// <summary>
        /// The dependency fields are `readonly`, so they can be assigned only in a constructor and
        /// stay fixed for the view model's lifetime.
        /// </summary>
        private readonly IExceptionHandler _exceptionHandler;

        /// <summary>
        /// `ShowDescriptionCommand` uses this dialog service to show its alert.
        /// </summary>
        private readonly IPageDialogService _pageDialogService;

        private readonly IConfigurationsManager _configurationsManager;

        private readonly ICreditCardService _creditCardService;

        private readonly IPaymentService _paymentService;

        private readonly IBookingService _bookingService;

        private readonly ITripService _tripService;

        private readonly IVehicleService _vehicleService;

        //========================== Observables ==========================//

        [ObservableAsProperty] public BrowseVehicleDetail VehicleDetailsModel { get; }

        //========================== Reactives ==========================//

        [Reactive] public bool GoBackFully { get; set; }
        
        /// <summary>
        /// `[Reactive]` has Fody weave a setter that raises `PropertyChanged` only when the new
        /// value differs from the old one, so bindings and `WhenAnyValue` streams see each
        /// replacement of these records.
        /// </summary>
        [Reactive] public Country Country { get; set; }

        [Reactive] public MyPaymentMethods UserPaymentMethod { get; set; }

        [Reactive] public DriverTripDetails TripDetails { get; set; }

        [Reactive] public NormalBookingDriver BookingDetails { get; set; }

        [Reactive] public BrowseVehicleDetails VehicleDetails { get; set; }

        [Reactive] public TransactionInvoices InvoiceDetails { get; set; }

        [Reactive] public OwnerProfile OwnerData { get; set; }

        //========================== Observable as property ==========================//
        [ObservableAsProperty] public TripStatus TripStatus { get; }

        /// <summary>
        /// `[ObservableAsProperty]` has Fody generate an `ObservableAsPropertyHelper` backing field
        /// for a getter-only property. The value stays at the type's default (null, 0 or false)
        /// until an observable is bound to it with `ToPropertyEx`, and the view cannot set it.
        /// </summary>
        [ObservableAsProperty] public string Address { get; }

        [ObservableAsProperty] public string AreaName { get; }
        
        [ObservableAsProperty] public float VehicleRate { get; }
        
        [ObservableAsProperty] public bool IsKmPackageChosen { get; }
        
        [ObservableAsProperty] public KmPackage SelectedKmPackage { get; }
        
        /// <summary>
        /// `BasicKms`, `ExtraKms` and `TotalKms` are separate derived integers, so each one is
        /// filled by its own observable rather than computed from the others.
        /// </summary>
        [ObservableAsProperty] public int BasicKms { get; }
        
        [ObservableAsProperty] public int ExtraKms { get; }
        
        [ObservableAsProperty] public int TotalKms { get; }
        
        [ObservableAsProperty] public float OwnerRate { get; }
        
        [ObservableAsProperty] public string OwnerName { get; }
        
        [ObservableAsProperty] public ImageSource OwnerImage { get; }
        
        [ObservableAsProperty] public List<InvoiceDetails> InvoiceLines { get; }
        
        /// <summary>
        /// `UnpaidInvoiceLines` is an array while `InvoiceLines` is a `List`, so code reading them
        /// uses `Length` and `Count` respectively.
        /// </summary>
        [ObservableAsProperty] public InvoiceDetails[] UnpaidInvoiceLines { get; }

        /// <summary>
        /// Pickup and drop-off each come in three forms: the `DeliveryLocation` record, a display
        /// string, and a Xamarin.Essentials `Location` holding the coordinates.
        /// </summary>
        [ObservableAsProperty] public DeliveryLocation PickupLocation { get; }
        
        [ObservableAsProperty] public string PickupAddressText { get; }
        
        [ObservableAsProperty] public Location PickupLocationCoordinates { get; }
        
        [ObservableAsProperty] public DeliveryLocation DropOffLocation { get; }
        
        [ObservableAsProperty] public string DropOffAddressText { get; }
        
        [ObservableAsProperty] public Location DropOffLocationCoordinates { get; }
        
        [ObservableAsProperty] public bool IsDeliveryAvailable { get; }
        
        [ObservableAsProperty] public string DailyRateText { get; }

        //****************************//

        [ObservableAsProperty] public List<TripInspectionsStartTrip> TripInspectionsAtStart { get; }

        [ObservableAsProperty] public List<TripInspectionsStartTrip> ExteriorTripInspectionsAtStart { get; }

        [ObservableAsProperty] public List<TripInspectionsStartTrip> InteriorTripInspectionsAtStart { get; }

        [ObservableAsProperty] public List<TripInspectionsStartTrip> TripInspectionsAtComplete { get; }

        [ObservableAsProperty] public List<TripInspectionsStartTrip> ExteriorTripInspectionsAtComplete { get; }

        [ObservableAsProperty] public List<TripInspectionsStartTrip> InteriorTripInspectionsAtComplete { get; }

        //****************************//

        [Reactive] public int InteriorInspectionAtStartIndex { get; set; }

        /// <summary>
        /// The inspection indices are plain settable integers that start at 0, so the view can
        /// write the current position back into the view model.
        /// </summary>
        [Reactive] public int ExteriorInspectionAtStartIndex { get; set; }

        [Reactive] public int InteriorInspectionAtCompleteIndex { get; set; }

        [Reactive] public int ExteriorInspectionAtCompleteIndex { get; set; }

        //****************************//

        [ObservableAsProperty] public string FuelLevelAtStart { get; }

        [ObservableAsProperty] public string FuelLevelAtEnd { get; }

        /// <summary>
        /// These flags stay false until they are bound, so anything shown only when they are true
        /// stays hidden until their sources emit.
        /// </summary>
        [ObservableAsProperty] public bool IsStartInspectionAvailable { get; }

        [ObservableAsProperty] public bool IsEndInspectionAvailable { get; }

        [ObservableAsProperty] public string HeaderTitle { get; }

        [ObservableAsProperty] public string StateMessage { get; }

        [ObservableAsProperty] public string BodyMessage { get; }

        [ObservableAsProperty] public bool IsAutoCareInspectionAvailable { get; }

        /// <summary>
        /// The collection instance can change only through its bound observable. Adding or removing
        /// items in the current instance raises `CollectionChanged` without a property change.
        /// </summary>
        [ObservableAsProperty] public ObservableCollection<PaymentMethodObservable> CurrentPaymentMethod { get; }

        //========================== Commands ==========================//

        public ReactiveCommand<Unit, Unit> OpenVehicleDetailsCommand { get; }

        /// <summary>
        /// `ReactiveCommand&lt;Unit, Unit&gt;` takes no meaningful parameter. By default,
        /// `CanExecute` reports false while an execution is still running, which blocks repeated
        /// taps.
        /// </summary>
        public ReactiveCommand<Unit, Unit> ContactUsCommand { get; }

        public ReactiveCommand<Unit, Unit> GoToOwnerProfileCommand { get; }

        public ReactiveCommand<Unit, Unit> CallOwnerCommand { get; }

        /// <summary>
        /// The expression body builds a new `DelegateCommand` on every get. The alert has a null
        /// title, the passed description as its message, and the shared `ok` resource as its single
        /// button.
        /// </summary>
        public DelegateCommand<string> ShowDescriptionCommand => new DelegateCommand<string>(async (description) =>
        {
            await _pageDialogService.DisplayAlertAsync(null, description, Core.FE.XAM.Resources.AppResource.ok);
        });

        public ReactiveCommand<Unit, Unit> CancelTripCommand { get; }

        public ReactiveCommand<Unit, Unit> PickUpTripCommand { get; }

        public ReactiveCommand<Unit, Unit> TripInteriorInspectionsAtStartCommand { get; }

        public ReactiveCommand<Unit, Unit> TripExteriorInspectionsAtStartCommand { get; }

        public ReactiveCommand<Unit, Unit> TripInteriorInspectionsAtCompleteCommand { get; }

        public ReactiveCommand<Unit, Unit> TripExteriorInspectionsAtCompleteCommand { get; }

        public ReactiveCommand<Unit, Unit> AlredorCommand { get; }

        public ReactiveCommand<Unit, Unit> OpenPickupDeliveryLocationCommand { get; }

        public ReactiveCommand<Unit, Unit> OpenDropOffDeliveryLocationCommand { get; }

        /// <summary>
        /// This command receives an `ImageSource` as its parameter, so the view passes the tapped
        /// image itself.
        /// </summary>
        public ReactiveCommand<ImageSource, Unit> ViewItemsDetailsCommand { get; }

        public ReactiveCommand<Unit, Unit> ContactSupportCommand { get; }

        /// <summary>
        /// This command takes a string parameter supplied by the binding.
        /// </summary>
        public ReactiveCommand<string, Unit> OpenGoogleMapsCommand { get; }
    }
}
