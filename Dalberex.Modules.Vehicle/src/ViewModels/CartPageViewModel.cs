/*
 * Backs the vehicle booking cart page. It loads the cart from ICartManager, turns each transaction
 * item into a CartItem filled in with vehicle details, and shows the items through a filtered,
 * bound collection. Assigning Cart is what starts a rebuild: it runs
 * RefreshCartItemsFromCartCommand, whose result is diffed into _cartItemsCache. Items removed on
 * this page are hidden by a filter over _removedCartItemsIds rather than deleted from the cache.
 * Streams derived from the visible items give counts and shared booking criteria; together with
 * NoCommandsIsExecuting they decide which commands can run. InitializeAsync sets the limits from
 * configuration and loads the first Cart, and several commands end by reloading Cart so the list
 * follows the cart manager's state.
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
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Models;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.ViewModels.Reactive;
using Dalberex.Common.Enums.Payment;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Common.Models.Booking;
using Dalberex.Modules.Vehicle.Managers.Abstractions.Interfaces;
using Dalberex.Modules.Vehicle.Models.Booking.DriverBooking;
using Dalberex.Modules.Vehicle.Models.SimilarVehicles;
using Dalberex.Modules.Vehicle.Resources;
using Dalberex.Modules.Vehicle.Services.Booking;
using Dalberex.Modules.Vehicle.Services.BookingCart;
using Dalberex.Modules.Vehicle.Services.Vehicle;
using DynamicData;
using DynamicData.Binding;
using Prism.Navigation;
using Prism.Services;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using BookingCartItem = Dalberex.Modules.Vehicle.Services.BookingCart.CartItem;
using CommonAppResource = Dalberex.Common.Resources.AppResource;

namespace Dalberex.Modules.Vehicle.ViewModels
{
    /// <summary>
    /// Page view model for the cart. All reactive wiring is set up in the constructor, and the data
    /// arrives in InitializeAsync.
    /// </summary>
    public sealed class CartPageViewModel : ReactivePageViewModel
    {
        #region Fields

        private readonly IPageDialogService _pageDialogService;
        private readonly IConfigurationsManager _configurationsManager;
        private readonly IVehicleService _vehicleService;
        private readonly IBookingService _bookingService;
        private readonly ICartManager _cartManager;

        /// <summary>
        /// Holds every CartItem built from the current Cart, keyed by Id. It includes items hidden
        /// after a local removal, because removal only adds their Id to _removedCartItemsIds.
        /// </summary>
        private readonly SourceCache<CartItem, Guid> _cartItemsCache = new SourceCache<CartItem, Guid>(cartItem => cartItem.Id);
        /// <summary>
        /// Ids of items removed on this page, keyed by themselves so each Id is stored at most
        /// once. This cache drives the display filter and is never cleared here.
        /// </summary>
        private readonly SourceCache<Guid, Guid> _removedCartItemsIds = new SourceCache<Guid, Guid>(guid => guid);

        /// <summary>
        /// Filled by Bind in the constructor, on the main thread, with the cached items whose Ids
        /// are not in _removedCartItemsIds.
        /// </summary>
        private readonly ReadOnlyObservableCollection<CartItem> _cartItems;
        private readonly int _minimumNumberOfBookingItemsInCartForCheckOut;
        private readonly bool _isThereCheckoutUnSuccessfulAttempt;

        private Cart _cart;
        /// <summary>
        /// Minimum number of visible items needed before SendBookingRequestsCommand can run. It is
        /// read from configuration in InitializeAsync.
        /// </summary>
        private int _minCartItem;
        /// <summary>
        /// Upper limit on booking requests, read from configuration. When it is null, the
        /// recommendation guard treats it as 0 and the request paging treats it as 1.
        /// </summary>
        private int? _remainingBookingRequestsPossible;

        private ObservableAsPropertyHelper<int> _numOfItemsInCart;
        private ObservableAsPropertyHelper<bool> _isCheckOutAttempted;
        #endregion

        #region Properties

        /// <summary>
        /// Each of these status tuples is computed from the visible CartItems. status is true
        /// whenever the list is non-empty, and value is the last distinct value of that criterion
        /// in list order, or null or default when the list is empty.
        /// </summary>
        [ObservableAsProperty] public (bool status, DateTime? value) StartDateStatus { get; }
        [ObservableAsProperty] public (bool status, DateTime? value) EndDateStatus { get; }
        [ObservableAsProperty] public (bool status, DeliveryLocation value) PickupDeliveryLocationStatus { get; }
        [ObservableAsProperty] public (bool status, DeliveryLocation value) DropOffDeliveryLocationStatus { get; }
        [ObservableAsProperty] public (bool status, KmPackage value) KmPackageStatus { get; }
        [ObservableAsProperty] public (bool status, PaymentMethods? value) PaymentMethodStatus { get; }
        [ObservableAsProperty] public (bool status, string value) CreditCardCodeStatus { get; }

        /// <summary>
        /// Setting this property, even to a freshly loaded instance, makes the constructor's
        /// subscription rebuild the item list.
        /// </summary>
        [Reactive] public Cart Cart { get => _cart; set => this.RaiseAndSetIfChanged(ref _cart, value); }
        [Reactive] public int MinCartItem { get => _minCartItem; set => this.RaiseAndSetIfChanged(ref _minCartItem, value); }
        [Reactive] public int? RemainingBookingRequestsPossible { get => _remainingBookingRequestsPossible; set => this.RaiseAndSetIfChanged(ref _remainingBookingRequestsPossible, value); }
        public ReadOnlyObservableCollection<CartItem> CartItems => _cartItems;
        /// <summary>
        /// Count of the filtered, visible items, so hidden removed items are not counted.
        /// </summary>
        [ObservableAsProperty] public int NumOfItemsInCart => _numOfItemsInCart?.Value ?? default;
        /// <summary>
        /// True as soon as any cached item, visible or hidden, has IsCheckedOut set. That flag is
        /// set only after a checkout that was not fully booked.
        /// </summary>
        [ObservableAsProperty] public bool IsCheckOutAttempted => _isCheckOutAttempted?.Value ?? default;

        #endregion

        #region Commands

        public ReactiveCommand<CartItem, Unit> GoToVehicleDetailsCommand { get; }
        public ReactiveCommand<Unit, Unit> GoToMyTripsCommand { get; }
        public ReactiveCommand<Unit, Unit> ClearCartCommand { get; }
        public ReactiveCommand<Unit, Unit> SendBookingRequestsCommand { get; }
        public ReactiveCommand<Unit, Unit> RecommendOneCommand { get; }
        public ReactiveCommand<Unit, Unit> RecommendMoreCommand { get; }
        public ReactiveCommand<CartItem, Unit> RemoveItemFromCartCommand { get; }
        /// <summary>
        /// Returns the rebuilt items instead of Unit. Its output is diffed into _cartItemsCache by
        /// the subscription at the end of the constructor.
        /// </summary>
        public ReactiveCommand<Unit, IEnumerable<CartItem>> RefreshCartItemsFromCartCommand { get; }

        #endregion

        #region Constructors

        /// <summary>
        /// Builds every observable and command in dependency order. The filter and binding come
        /// first so that CartItems exists before the count and criteria streams read it, and the
        /// Cart subscription comes last, after RefreshCartItemsFromCartCommand has been created.
        /// </summary>
        public CartPageViewModel(
            INavigationService navigationService, 

            ICultureManager cultureManager,
            IExceptionHandler exceptionHandler,
            IPageDialogService pageDialogService,
            IConfigurationsManager configurationsManager,
            IVehicleService vehicleService,
            IBookingService bookingService,
            ICartManager cartManager
            ) : base(navigationService, cultureManager)
        {
            _pageDialogService = pageDialogService;
            _configurationsManager = configurationsManager;
            _vehicleService = vehicleService;
            _bookingService = bookingService;
            _cartManager = cartManager;

            // Exceptions is the stream passed to each command below, so a failing command ends up
            // in the injected exception handler rather than escaping.
            Exceptions.Subscribe(exceptionHandler.Handle).DisposeWith(Disposal);

            #region define our filtered obervable for filtering items from cart.

            // Emits a new filter predicate each time the removed-Id set changes. An empty set
            // gives a pass-all predicate. StartWith supplies a pass-all predicate at once, so the
            // cache is shown before any removal has happened.
            IObservable<Func<CartItem, bool>> itemsToBeRemovedFromCartObservable =
                _removedCartItemsIds
                    .Connect()
                    .ToCollection()
                    .Select(removedCartItemsIds =>
                    {
                        if (removedCartItemsIds.Count > default(int))
                        {
                            return (Func<CartItem, bool>)(ct => !removedCartItemsIds.Contains(ct.Id));
                        }
                        return _ => true;
                    })
                    .StartWith(_ => true);

            // Applies the current predicate to the cache and moves changes to the main thread,
            // because the bound collection below is read by the UI.
            IObservable<IChangeSet<CartItem, Guid>> filteredCartItems = _cartItemsCache
                .Connect()
                .Filter(itemsToBeRemovedFromCartObservable)
                .ObserveOn(RxApp.MainThreadScheduler);

            // Bind keeps _cartItems in step with the filtered change set. DisposeMany disposes any
            // IDisposable item once it leaves the filtered stream.
            filteredCartItems
                .Bind(out _cartItems)
                .DisposeMany()
                .Subscribe()
                .DisposeWith(Disposal);

            #endregion

            #region Define slight changed objects

            IObservable<int> minCartItemCountObservable = this.WhenAnyValue(vm => vm.MinCartItem);
            IObservable<int?> remainingBookingRequestsPossibleObservable = this.WhenAnyValue(vm => vm.RemainingBookingRequestsPossible);

            IObservable<Cart> cartObservable = this.WhenAnyValue(vm => vm.Cart);

            #endregion

            // Tracks the visible count. It feeds NumOfItemsInCart, the checkout minimum and the
            // recommendation room check.
            IObservable<int> numOfItemsInCartIncreaseObservable = this.WhenAnyValue(vm => vm.CartItems.Count);

            numOfItemsInCartIncreaseObservable
                .ToPropertyEx(this, vm => vm.NumOfItemsInCart)
                .DisposeWith(Disposal);

            // Reads the unfiltered cache and re-evaluates whenever an item's IsCheckedOut changes.
            // An empty cache gives false, so every command gated by this stream is disabled when
            // there are no items.
            IObservable<bool> anyItemNotCheckedOutObservable = _cartItemsCache
                .Connect()
                .AutoRefresh(model => model.IsCheckedOut)
                .ToCollection()
                .Select(x => x.Any(y => !y.IsCheckedOut));
            
            // Same source as above, with the inverse test. Once any item is marked checked out,
            // IsCheckOutAttempted becomes true.
            _cartItemsCache
                .Connect()
                .AutoRefresh(model => model.IsCheckedOut)
                .ToCollection()
                .Select(x => x.Any(y => y.IsCheckedOut))
                .ToPropertyEx(this, vm => vm.IsCheckOutAttempted);

            #region Initialize Commands

            // Only the shared busy state gates navigation to details, so it stays available after
            // a failed checkout.
            GoToVehicleDetailsCommand = ReactiveHelpers.CreateCommandFromTask<CartItem>(ExecuteGoToVehicleDetailsCommand, NoCommandsIsExecuting, Exceptions);

            // My Trips becomes reachable only after a checkout attempt has marked at least one
            // item.
            IObservable<bool> goToMyTripsCommandObserver = NoCommandsIsExecuting
                .CombineLatest(this.WhenAnyValue(vm => vm.IsCheckOutAttempted))
                .Select(ReactiveHelpers.CanExecuteCombiner);

            GoToMyTripsCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteGoToMyTripsCommand, goToMyTripsCommandObserver, Exceptions);

            // Clearing is allowed while at least one cached item has not been checked out.
            IObservable<bool> clearCartCommandObserver = NoCommandsIsExecuting
                .CombineLatest(anyItemNotCheckedOutObservable)
                .Select(ReactiveHelpers.CanExecuteCombiner);

            ClearCartCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteClearCartCommand, clearCartCommandObserver,
                Exceptions);

            // Example: with MinCartItem 2, one visible item gives false and two give true. Hidden
            // removed items do not count toward the minimum.
            IObservable<bool> minimumBookingCriteriaSatisfiedObservable = numOfItemsInCartIncreaseObservable
                .CombineLatest(minCartItemCountObservable, (count, minCount) => count >= minCount);

            #region SendBookingRequestsCommand Initialization

            IObservable<bool> sendBookingRequestsCommandObserver = NoCommandsIsExecuting
                .CombineLatest(minimumBookingCriteriaSatisfiedObservable)
                .Select(ReactiveHelpers.CanExecuteCombiner);

            SendBookingRequestsCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteSendBookingRequestsCommand,
                sendBookingRequestsCommandObserver, Exceptions);

            #endregion

            #region RecommendOneCommand Initialization

            // True when the visible count is below the limit. Example: 3 items with a limit of 5
            // gives true. A null limit becomes 0, so it never gives true.
            IObservable<bool> atLeastOneCanBeRecommendedObservable = numOfItemsInCartIncreaseObservable
                .CombineLatest(remainingBookingRequestsPossibleObservable, (count, countLeft) => count < countLeft.GetValueOrDefault());

            // Built from the bound, filtered collection. Each status property below therefore
            // ignores hidden items and updates on the main thread.
            IObservable<IReadOnlyCollection<CartItem>> cartItemsObservable =
                CartItems.ToObservableChangeSet().ToCollection();

            cartItemsObservable
                .Select(x =>
                {
                    // Distinct keeps first-occurrence order. Example: start dates A, B, A become
                    // [A, B], and the value is B.
                    var uniqueStartDates = x.Select(v => v.BookCriteria.StartDate).Distinct().ToArray();

                    // The flag is true whenever the list has any item, because Distinct over a
                    // non-empty list always returns at least one value, even if that value is
                    // null.
                    var isAtLeastOneStartDateExist = uniqueStartDates.Length >= 1;

                    return (isAtLeastOneStartDateExist, isAtLeastOneStartDateExist ? uniqueStartDates.Last() : default(DateTime?));
                })
                .ToPropertyEx(this, vm => vm.StartDateStatus)
                .DisposeWith(Disposal);

            cartItemsObservable
                .Select(x =>
                {
                    var uniqueEndDates = x.Select(v => v.BookCriteria.EndDate).Distinct().ToArray();

                    var isAtLeastOneEndDateExist = uniqueEndDates.Length >= 1;

                    return (isAtLeastOneEndDateExist, isAtLeastOneEndDateExist ? uniqueEndDates.Last() : default(DateTime?));
                })
                .ToPropertyEx(this, vm => vm.EndDateStatus)
                .DisposeWith(Disposal);

            cartItemsObservable
                .Select(x =>
                {
                    // DeliveryLocation values are compared with their own Equals, so the reference
                    // type decides what counts as a duplicate.
                    var uniquePickupDeliveryLocations = x.Select(v => v.BookCriteria.PickupDeliveryLocation).Distinct().ToArray();

                    var isAtLeastOnePickupDeliveryLocationExist = 
                        
                        uniquePickupDeliveryLocations.Length >= 1;

                    return (isAtLeastOnePickupDeliveryLocationExist,
                        isAtLeastOnePickupDeliveryLocationExist
                            ? uniquePickupDeliveryLocations.Last()
                            : null);
                })
                .ToPropertyEx(this, vm => vm.PickupDeliveryLocationStatus)
                .DisposeWith(Disposal);

            cartItemsObservable
                .Select(x =>
                {
                    var uniqueDropOffDeliveryLocations = x.Select(v => v.BookCriteria.DropOffDeliveryLocation).Distinct().ToArray();

                    var isAtLeastOneDropOffDeliveryLocationExist = uniqueDropOffDeliveryLocations.Length >= 1;

                    return (isAtLeastOneDropOffDeliveryLocationExist, isAtLeastOneDropOffDeliveryLocationExist ? uniqueDropOffDeliveryLocations.Last() : null);
                })
                .ToPropertyEx(this, vm => vm.DropOffDeliveryLocationStatus)
                .DisposeWith(Disposal);
            
            cartItemsObservable
                .Select(x =>
                {
                    // KmPackage items are null when the source item had no package id, and null
                    // then takes part in Distinct like any other value.
                    var uniqueKmPackages = x.Select(v => v.BookCriteria.KmPackage).Distinct().ToArray();

                    var isAtLeastOneKmPackageExist = uniqueKmPackages.Length >= 1;

                    return (isAtLeastOneKmPackageExist, isAtLeastOneKmPackageExist ? uniqueKmPackages.Last() : null);
                })
                .ToPropertyEx(this, vm => vm.KmPackageStatus)
                .DisposeWith(Disposal);

            cartItemsObservable
                .Select(x =>
                {
                    var uniquePaymentMethods = x.Select(v => v.BookCriteria.PaymentMethod).Distinct().ToArray();

                    var isAtLeastOnePaymentMethodExist = uniquePaymentMethods.Length >= 1;

                    return (isAtLeastOnePaymentMethodExist,
                        isAtLeastOnePaymentMethodExist ? uniquePaymentMethods.Last() : default(PaymentMethods?));
                })
                .ToPropertyEx(this, vm => vm.PaymentMethodStatus)
                .DisposeWith(Disposal);

            cartItemsObservable
                .Select(x =>
                {
                    // The card code is carried into each recommended booking, not only shown here.
                    var uniqueCardCodes = x.Select(v => v.BookCriteria.CardCode).Distinct().ToArray();

                    var isAtLeastOneCardCodeExist = uniqueCardCodes.Length >= 1;

                    return (isAtLeastOneCardCodeExist, isAtLeastOneCardCodeExist ? uniqueCardCodes.Last() : null);
                })
                .ToPropertyEx(this, vm => vm.CreditCardCodeStatus).DisposeWith(Disposal);

            // Combines the seven status flags into one. Since each flag is true exactly when the
            // list is non-empty, the result follows whether any visible item exists.
            IObservable<bool> singleBookingCriteriaObserver = this.WhenAnyValue(vm => vm.StartDateStatus,
                vm => vm.EndDateStatus,
                vm => vm.PickupDeliveryLocationStatus,
                vm => vm.DropOffDeliveryLocationStatus,
                vm => vm.KmPackageStatus,
                vm => vm.PaymentMethodStatus,
                vm => vm.CreditCardCodeStatus,
                IsThereSingleBookingCriteria);

            // Recommending needs an idle page, room under the request limit, a non-empty criteria
            // set, and at least one item that is not checked out.
            IObservable<bool> recommendOneCommandObserver = NoCommandsIsExecuting
                .CombineLatest(atLeastOneCanBeRecommendedObservable, singleBookingCriteriaObserver, anyItemNotCheckedOutObservable)
                .Select(ReactiveHelpers.CanExecuteCombiner);

            RecommendOneCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteRecommendOneCommand, recommendOneCommandObserver,
                Exceptions);
            
            #endregion

            #region Recommend More-> suggest similar ones upon key criterias

            // Uses the same guard as RecommendOneCommand. The two commands differ only in how many
            // vehicles they ask for.
            IObservable<bool> recommendMoreCommandObserver = NoCommandsIsExecuting
                .CombineLatest(atLeastOneCanBeRecommendedObservable, singleBookingCriteriaObserver, anyItemNotCheckedOutObservable)
                .Select(ReactiveHelpers.CanExecuteCombiner);

            
            RecommendMoreCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteRecommendMoreCommand, recommendMoreCommandObserver,
                Exceptions);


            #endregion

            #region RemoveItemFromCartCommand Initialization

            // Removal is blocked once every cached item has been marked checked out.
            IObservable<bool> removeItemFromCartCommandObserver = NoCommandsIsExecuting
                .CombineLatest(anyItemNotCheckedOutObservable)
                .Select(ReactiveHelpers.CanExecuteCombiner);

            RemoveItemFromCartCommand =
                ReactiveHelpers.CreateCommandFromTask<CartItem>(ExecuteRemoveItemFromCartCommand, removeItemFromCartCommandObserver, Exceptions);

            #endregion

            #region RefreshCartItemsFromCartCommand

            // When the cache is empty this guard is false, because no item is left that is not
            // checked out.
            IObservable<bool> refreshCartItemsFromCartCommandObserver = NoCommandsIsExecuting
                .CombineLatest(anyItemNotCheckedOutObservable)
                .Select(ReactiveHelpers.CanExecuteCombiner);

            RefreshCartItemsFromCartCommand =
                ReactiveHelpers.CreateResultCommandFromTask(ExecuteRefreshCartItemsFromCartCommand, refreshCartItemsFromCartCommandObserver, Exceptions);

            #endregion

            #endregion

            // Every assignment to Cart rebuilds the item list. Failures go to the command's
            // exception stream, and the copy rethrown by Execute is caught here.
            cartObservable
                .Subscribe(async _ =>
                {
                    await RefreshCartItemsFromCartCommand.Execute().Catch(Observable.Return(Enumerable.Empty<CartItem>()));
                })
                .DisposeWith(Disposal);

            // EditDiff matches items by Id. Ids already cached keep their existing instances,
            // including flags such as IsCheckedOut; new Ids are added and missing ones removed. A
            // null result becomes an empty set and clears the cache.
            RefreshCartItemsFromCartCommand.Subscribe(newCartItems => _cartItemsCache.EditDiff(newCartItems ?? Enumerable.Empty<CartItem>(), (first, second) => first.Id == second.Id));

            // Ties the page's busy indicator to the shared executing state.
            SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);

            // Only these five commands' IsExecuting streams are registered. The navigation
            // commands and ClearCartCommand are not among them.
            RegisterNonParallelCommands(
                SendBookingRequestsCommand.IsExecuting,
                RecommendOneCommand.IsExecuting,
                RecommendMoreCommand.IsExecuting,
                RemoveItemFromCartCommand.IsExecuting,
                RefreshCartItemsFromCartCommand.IsExecuting);
        }

        #endregion

        #region HelperMethods

        /// <summary>
        /// Returns true only when all seven status flags are true. The values themselves are not
        /// compared.
        /// </summary>
        private static bool IsThereSingleBookingCriteria(
            (bool status, DateTime? value) startDateStatus,
            (bool status, DateTime? value) endDateStatus,
            (bool status, DeliveryLocation value) pickupDeliveryLocationStatus,
            (bool status, DeliveryLocation value) dropOffDeliveryLocationStatus,
            (bool status, KmPackage value) kmPackageIdStatus,
            (bool status, PaymentMethods? value) paymentMethodStatus,
            (bool status, string value) creditCardCodeStatus)
        {
            var first = startDateStatus.status;
            var second = endDateStatus.status;
            var third = pickupDeliveryLocationStatus.status;
            var fourth = dropOffDeliveryLocationStatus.status;
            var fifth = kmPackageIdStatus.status;
            var sixth = paymentMethodStatus.status;
            var seventh = creditCardCodeStatus.status;

            return first && second && third && fourth && fifth && sixth && seventh;
        }

        /// <summary>
        /// Maps one transaction item into a display item. It copies the booking criteria, turns a
        /// null KmPackageId into a null KmPackage, and then fetches the vehicle details for the
        /// booked period.
        /// </summary>
        private async Task<CartItem> CreateCartItem(BookingCartItem transactionItem)
        {
            var currentCartItem = new CartItem
            {
                Id = transactionItem.Id,
                BookCriteria = new BookingCriteria
                {
                    VehicleCode = transactionItem.VehicleCode,
                    StartDate = transactionItem.BookFrom.DateTime,
                    EndDate = transactionItem.BookTo.DateTime,
                    PickupDeliveryLocation = transactionItem.PickupDeliveryLocation,
                    DropOffDeliveryLocation = transactionItem.DropOffDeliveryLocation,
                    KmPackage = transactionItem.KmPackageId is null ? null : new KmPackage { PackageId = (int)transactionItem.KmPackageId },
                    PaymentMethod = transactionItem.PaymentMethod,
                    CardCode = transactionItem.CardCode
                }
            };

            // The booking range is formatted as ISO 8601 for the details lookup. result.Data is
            // assigned as returned, so a failed lookup that throws fails the whole refresh.
            var result = await _vehicleService.GetVehiclesDetails(transactionItem.VehicleCode, new DateTimeHandler(transactionItem.BookFrom.DateTime, DateFormat.ISO_8601).Value, new DateTimeHandler(transactionItem.BookTo.DateTime, DateFormat.ISO_8601).Value);

            currentCartItem.Vehicle = result.Data;

            currentCartItem.Invoice = transactionItem.ExpectedInvoice;

            return currentCartItem;
        }
        
        #endregion
        
        #region CommandExecutions

        /// <summary>
        /// The parameter named itemToRemove is only used to pass its vehicle's VehicleCode to the
        /// details page.
        /// </summary>
        private async Task ExecuteGoToVehicleDetailsCommand(CartItem itemToRemove) =>
            await this.NavigationService.NavigateAsync("Vehicle_BrowseVehicleDetails",
                new NavigationParameters { { "VehicleCode", itemToRemove.Vehicle.VehicleCode } });

        private async Task ExecuteGoToMyTripsCommand()
        {
            // Reloading Cart rebuilds the list before the page pops back to the driver trips tab.
            Cart = await _cartManager.GetCartItems();

            // pop out of the page.

            await NavigationService.GoBackAsync(new NavigationParameters { { nameof(AppRouteKeys.SelectedTab), "Vehicle_DriverTrip" } });
        }

        /// <summary>
        /// Clears the cart through the manager, reloads Cart so the list becomes empty, and then
        /// leaves the page.
        /// </summary>
        private async Task ExecuteClearCartCommand()
        {
            await _cartManager.ClearCartItems();
            Cart = await _cartManager.GetCartItems();
            await NavigationService.GoBackAsync();
        }

        private async Task ExecuteSendBookingRequestsCommand()
        {
            // Sends every cart item through the manager in a single checkout call.
            var checkOut = await _cartManager.CheckoutCart();

            // A null Items list becomes an empty array. All on an empty array returns true, so an
            // empty checkout result counts as success.
            var checkOutItems = checkOut.Items?.ToArray() ?? Enumerable.Empty<CartItemCheckoutStatus>().ToArray();

            var isCheckOutSuccessful = checkOutItems.All(status => status.IsBooked);

            if (isCheckOutSuccessful)
            {
                // On full success the user sees the confirmation alert, and the cart is then
                // reloaded and the page popped.
                await _pageDialogService.DisplayAlertAsync(CommonAppResource.dalberex, AppResource.dropoffSuccessMessage, Core.FE.XAM.Resources.AppResource.ok);

                Cart = await _cartManager.GetCartItems();

                await NavigationService.GoBackAsync();
            }

            else
            {
                // Maps each item's Id to its outcome. Duplicate Ids in the checkout result make
                // ToDictionary throw.
                var checkOutStatuses = checkOutItems.ToDictionary(ct => ct.Id, ct => (ct.IsBooked, ct.ErrorMessage));

                // Only visible items that have a status are marked. Setting IsCheckedOut triggers
                // the AutoRefresh streams, which enables My Trips and disables the commands that
                // need an unchecked item once none remain.
                foreach (CartItem cartItem in CartItems)
                {
                    if (checkOutStatuses.TryGetValue(cartItem.Id, out var status))
                    {
                        cartItem.IsCheckedOut = true;

                        cartItem.IsSuccessfullyBooked = status.IsBooked;

                        if (!status.IsBooked)
                            cartItem.ErrorMessage = status.ErrorMessage;
                    }
                }
            }
        }

        /// <summary>
        /// Asks for one similar vehicle based on the vehicles and criteria in the cart, and adds it
        /// to the cart if it is not already there.
        /// </summary>
        private async Task ExecuteRecommendOneCommand()
        {
            var uniqueVehicleCodes = CartItems.Select(item => item.Vehicle.VehicleCode).Distinct().ToArray();

            // Picks the last distinct value for two or more values and the first for one, which
            // for a single value is the same element. An empty cart gives null.
            var uniqueVehicleCode = uniqueVehicleCodes.Length switch { >= 2 => uniqueVehicleCodes.Last(), 1 => uniqueVehicleCodes.First(), _ => null };

            var uniqueDailyRates = CartItems.Select(item => item.Vehicle.TripPreferences.DailyRate).Distinct().ToArray();

            var uniqueDailyRate = uniqueDailyRates.Length switch { >= 2 => uniqueDailyRates.Last(), 1 => uniqueDailyRates.First(), _ => default(double?) };

            var uniqueManufactureYears = CartItems.Select(item => item.Vehicle.ManufactureYear).Distinct().ToArray();

            var uniqueManufactureYear = uniqueManufactureYears.Length switch { >= 2 => uniqueManufactureYears.Last(), 1 => uniqueManufactureYears.First(), _ => default(int?) };

            // Transmission types are compared as their integer values.
            var uniqueTransmissionTypes = CartItems.Select(item => (int)item.Vehicle.TransmissionType).Distinct().ToArray();

            var uniqueTransmissionType = uniqueTransmissionTypes.Length switch { >= 2 => uniqueTransmissionTypes.Last(), 1 => uniqueTransmissionTypes.First(), _ => default(int?) };

            // Example: 3 items with a limit of 5 gives Index floor(3/5) = 0, Skip 2 and Take 1. A
            // null limit divides by 1, so Index equals the item count.
            var response = await this._bookingService.GetSimilarVehicles(new SimilarVehiclesRequest
            {
                Index = (int)Math.Floor(CartItems.Count / (double)(RemainingBookingRequestsPossible ?? 1)),
                Skip = Math.Max(0, CartItems.Count - 1),
                Take = 1,
                Criteria = new VehicleCriteria
                {
                    VehicleCode = uniqueVehicleCode,
                    BookFrom = this.StartDateStatus.value is { } ? new DateTimeHandler(this.StartDateStatus.value.Value, DateFormat.ISO_8601).Value : null,
                    BookTo = this.EndDateStatus.value is { } ? new DateTimeHandler(this.EndDateStatus.value.Value, DateFormat.ISO_8601).Value : null,
                    DailyRate = (decimal?)uniqueDailyRate,
                    ManufactureYear = uniqueManufactureYear,
                    TransmissionType = uniqueTransmissionType
                }
            });

            // Collects the vehicle codes already in the visible list, preferring the booking code
            // and skipping blank codes, so a suggestion already in the cart is not added again.
            var alreadyExistingVehicleCodes = this.CartItems.Select(ct => ct.BookCriteria?.VehicleCode ?? ct.Vehicle?.VehicleCode).Where(vc => !String.IsNullOrWhiteSpace(vc)).ToArray();

            // Each new suggestion reuses the cart-wide criteria. The ! operators assume every
            // status value is set; PaymentMethodStatus.value!.Value throws if the payment method
            // is null.
            var tasks = response.Data.SimilarVehicles.Where(sv => !alreadyExistingVehicleCodes.Contains(sv.VehicleCode))
                .Select(similarVehicle => _cartManager.AddToCartItems(new BookCommand()
                {
                    VehicleCode = similarVehicle.VehicleCode,
                    VehicleCodes = new List<string>() { similarVehicle.VehicleCode },
                    BookFrom = new DateTimeHandler(this.StartDateStatus.value!.Value, DateFormat.RFC_3501).Value,
                    BookTo = new DateTimeHandler(this.EndDateStatus.value!.Value, DateFormat.RFC_3501).Value,
                    KmPackageId = this.KmPackageStatus.value?.PackageId,
                    PickupDeliveryLocation = this.PickupDeliveryLocationStatus.value!,
                    DropOffDeliveryLocation = this.DropOffDeliveryLocationStatus.value!,
                    PaymentMethod = this.PaymentMethodStatus.value!.Value,
                    CardCode = this.CreditCardCodeStatus.value!
                })).ToList();

            // Cart is reloaded only if something was added, and only after all additions have
            // finished, so the list is rebuilt once.
            if (tasks.Count > default(int))
            {
                await Task.WhenAll(tasks);
                
                Cart = await _cartManager.GetCartItems();
            }
        }

        /// <summary>
        /// Same flow as ExecuteRecommendOneCommand, but it asks for enough vehicles to fill the
        /// remaining request room.
        /// </summary>
        private async Task ExecuteRecommendMoreCommand()
        {
            var uniqueVehicleCodes = CartItems.Select(item => item.Vehicle.VehicleCode).Distinct().ToArray();

            var uniqueVehicleCode = uniqueVehicleCodes.Length switch { >= 2 => uniqueVehicleCodes.Last(), 1 => uniqueVehicleCodes.First(), _ => null };

            var uniqueDailyRates = CartItems.Select(item => item.Vehicle.TripPreferences.DailyRate).Distinct().ToArray();

            var uniqueDailyRate = uniqueDailyRates.Length switch { >= 2 => uniqueDailyRates.Last(), 1 => uniqueDailyRates.First(), _ => default(double?) };

            var uniqueManufactureYears = CartItems.Select(item => item.Vehicle.ManufactureYear).Distinct().ToArray();

            var uniqueManufactureYear = uniqueManufactureYears.Length switch { >= 2 => uniqueManufactureYears.Last(), 1 => uniqueManufactureYears.First(), _ => default(int?) };

            var uniqueTransmissionTypes = CartItems.Select(item => (int)item.Vehicle.TransmissionType).Distinct().ToArray();

            var uniqueTransmissionType = uniqueTransmissionTypes.Length switch { >= 2 => uniqueTransmissionTypes.Last(), 1 => uniqueTransmissionTypes.First(), _ => default(int?) };

            var response = await this._bookingService.GetSimilarVehicles(new SimilarVehiclesRequest
            {
                Index = (int)Math.Floor(CartItems.Count / (double)(RemainingBookingRequestsPossible ?? 1)),
                Skip = Math.Max(0, CartItems.Count - 1),
                Take = Math.Max((RemainingBookingRequestsPossible ?? 1) - CartItems.Count, 1),
                Criteria = new VehicleCriteria
                {
                    VehicleCode = uniqueVehicleCode,
                    BookFrom = this.StartDateStatus.value is { } ? new DateTimeHandler(this.StartDateStatus.value.Value, DateFormat.ISO_8601).Value : null,
                    BookTo = this.EndDateStatus.value is { } ? new DateTimeHandler(this.EndDateStatus.value.Value, DateFormat.ISO_8601).Value : null,
                    DailyRate = (decimal?)uniqueDailyRate,
                    ManufactureYear = uniqueManufactureYear,
                    TransmissionType = uniqueTransmissionType
                }
            });

            var alreadyExistingVehicleCodes = this.CartItems.Select(ct => ct.BookCriteria?.VehicleCode ?? ct.Vehicle?.VehicleCode).Where(vc => !String.IsNullOrWhiteSpace(vc)).ToArray();

            var tasks = response.Data.SimilarVehicles.Where(sv => !alreadyExistingVehicleCodes.Contains(sv.VehicleCode))
                .Select(similarVehicle => _cartManager.AddToCartItems(new BookCommand()
                {
                    VehicleCode = similarVehicle.VehicleCode,
                    VehicleCodes = new List<string>() { similarVehicle.VehicleCode },
                    BookFrom = new DateTimeHandler(this.StartDateStatus.value!.Value, DateFormat.RFC_3501).Value,
                    BookTo = new DateTimeHandler(this.EndDateStatus.value!.Value, DateFormat.RFC_3501).Value,
                    KmPackageId = this.KmPackageStatus.value?.PackageId,
                    PickupDeliveryLocation = this.PickupDeliveryLocationStatus.value!,
                    DropOffDeliveryLocation = this.DropOffDeliveryLocationStatus.value!,
                    PaymentMethod = this.PaymentMethodStatus.value!.Value,
                    CardCode = this.CreditCardCodeStatus.value!
                })).ToList();

            if (tasks.Count > default(int))
            {
                await Task.WhenAll(tasks);

                Cart = await _cartManager.GetCartItems();
            }
        }

        /// <summary>
        /// Removes the item through the manager, then hides it locally without reloading Cart. The
        /// item stays in _cartItemsCache.
        /// </summary>
        private async Task ExecuteRemoveItemFromCartCommand(CartItem itemToRemove)
        {
            await _cartManager.RemoveCartItems(itemToRemove.Id.ToString());

            // AddOrUpdate on an existing key would emit an update, so the check keeps the
            // removed-Id set from changing when it already holds this Id.
            if (!_removedCartItemsIds.Items.Contains(itemToRemove.Id))
            {
                _removedCartItemsIds.AddOrUpdate(itemToRemove.Id);
            }
        }

        /// <summary>
        /// Rebuilds the display items from Cart.Transaction.Items. A null or empty list returns an
        /// empty sequence, which empties the cache.
        /// </summary>
        private async Task<IEnumerable<CartItem>> ExecuteRefreshCartItemsFromCartCommand()
        {
            var transactionItems = this.Cart?.Transaction?.Items;

            if (transactionItems is null || transactionItems.Count == 0)
            {
                return Enumerable.Empty<CartItem>();
            }

            // Vehicle details are fetched for all items at once. Task.WhenAll keeps the source
            // order, and one failed lookup fails the whole refresh.
            var tasks = transactionItems.Select(transactionItem => CreateCartItem(transactionItem));

            return await Task.WhenAll(tasks);
        }

        #endregion
        
        /// <summary>
        /// Order matters here. MinCartItem is read from the configuration already loaded, the
        /// Engagement group is then ensured before the request limit is read, and Cart is loaded
        /// last, which starts the first list rebuild.
        /// </summary>
        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);
            
            this.Title = AppResource.cart;

            this.MinCartItem = _configurationsManager.Configurations.Vehicle.MinimumNumberOfBookingItemsInCartForCheckout;

            await _configurationsManager.EnsureConfigurationsLoaded(configurationGroup: ConfigurationGroup.EngagementGroup);

            this.RemainingBookingRequestsPossible = _configurationsManager.Configurations.Vehicle.MaximumNumberOfPendingRequestsForDriverAtATime;

            Cart = await _cartManager.GetCartItems();
        }
    }
}
