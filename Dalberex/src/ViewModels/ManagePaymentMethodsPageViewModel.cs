/*
 * Backs a page where the user picks a payment method and, depending on how the page was opened,
 * saves it as their own preference, applies it to a booking, starts paying an invoice, or hands it
 * back to the previous page. InitializeAsync loads user settings, reads the navigation parameters
 * to choose ViewMode and any preselection, then runs RefreshPaymentMethodsCommand to fetch the
 * user's saved methods. Two reactive pipelines in the constructor turn settings plus saved methods
 * into PaymentMethodsChoices, and keep each choice's IsSelected flag in step with
 * SelectedPaymentMethod and SelectedCard. Tapping a choice updates those two properties, and
 * ChangePaymentMethodCommand then acts on whichever choice is flagged as selected.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.CompilerServices ;
using System.Threading.Tasks;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Models;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.ViewModels.Reactive;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Common.Models;
using Dalberex.Common.Models.Payment.PaymentMethods.Models;
using Dalberex.Common.Services.Abstractions.Interfaces;
using Dalberex.Enums;
using Dalberex.Models;
using Dalberex.Modules.Identity.Enums;
using Dalberex.Modules.Vehicle.Services.Booking;
using Dalberex.Resources;
using Dalberex.Common.Enums.Payment;
using Prism.Common;
using Prism.Navigation;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Dalberex.ViewModels
{
    /// <summary>
    /// Page view model whose state is reactive properties, so every change to settings, fetched
    /// methods or the selection re-runs the constructor's pipelines. All four commands share the
    /// NoCommandsIsExecuting gate and the shared Exceptions stream.
    /// </summary>
    public sealed class ManagePaymentMethodsPageViewModel : ReactivePageViewModel
    {
        /// <summary>
        /// Source of the UserSettings read once in InitializeAsync.
        /// </summary>
        private readonly IUserSettingsManager _userSettingsManager;
        /// <summary>
        /// Used both to fetch the saved methods and to save a new preferred method for the user.
        /// </summary>
        private readonly ICreditCardService _creditCardService    ;
        /// <summary>
        /// Used only in ChangeBookingPaymentMethod mode, together with BookingCode.
        /// </summary>
        private readonly IBookingService    _bookingService       ;

        #region Properties

        /// <summary>
        /// Loaded in InitializeAsync; its country and supporting-document flags decide which
        /// non-card choices appear and with what status.
        /// </summary>
        [Reactive]
        public UserSettings UserSettings { get; set; }

        /// <summary>
        /// Set only when a non-blank "BookingCode" parameter arrives, which also forces
        /// ChangeBookingPaymentMethod mode.
        /// </summary>
        [Reactive]
        public string BookingCode { get; set; }

        /// <summary>
        /// Set from a non-blank "InvoiceNumber" parameter and forwarded when the page switches to
        /// paying an invoice.
        /// </summary>
        [Reactive]
        public string InvoiceNumber { get; set; }

        /// <summary>
        /// Filled by ToPropertyEx from RefreshPaymentMethodsCommand's results; it stays null until
        /// the first fetch succeeds, which keeps PaymentMethodsChoices empty.
        /// </summary>
        [ObservableAsProperty]
        public MyPaymentMethods UserPaymentMethods { get; }

        /// <summary>
        /// The explicit choice; when null the selection pipeline falls back to the fetched
        /// PreferredPaymentMethod.
        /// </summary>
        [Reactive]
        public PaymentMethods? SelectedPaymentMethod { get; set; }
        
        /// <summary>
        /// Code of the chosen saved card; when null the pipeline falls back to the fetched
        /// PreferredCardCode.
        /// </summary>
        [Reactive]
        public string SelectedCard { get; set; }
        
        /// <summary>
        /// Decided once in InitializeAsync and read by ChangePaymentMethodCommand to choose between
        /// saving, reporting back or navigating.
        /// </summary>
        [Reactive]
        public ManagePaymentMethodsPageMode ViewMode { get; set; }

        /// <summary>
        /// Rebuilt as a fresh array whenever UserSettings or UserPaymentMethods change, so the
        /// IsSelected flags set on earlier arrays do not carry over; the selection pipeline sets
        /// them again.
        /// </summary>
        [ObservableAsProperty]
        public SelectableChoice<BasePaymentMethod>[] PaymentMethodsChoices { get; }

        #endregion

        #region Commands

        public ReactiveCommand<Unit, MyPaymentMethods> RefreshPaymentMethodsCommand { get; }

        public ReactiveCommand<SelectableChoice<BasePaymentMethod>, Unit> PaymentMethodSelectedCommand { get; }

        public ReactiveCommand<Unit, Unit> ChangePaymentMethodCommand { get; }
        
        public ReactiveCommand<Unit, Unit> GoToAddCreditCardPageCommand { get; }

        #endregion

        public ManagePaymentMethodsPageViewModel(INavigationService        navigationService
                                               , ICultureManager           cultureManager
                                               , IExceptionHandler         exceptionHandler 
                                               , IUserSettingsManager      userSettingsManager
                                               , ICreditCardService        creditCardService
                                               , IBookingService           bookingService
                                               )
                                                : base(navigationService, cultureManager)
        {
            _userSettingsManager = userSettingsManager;
            _creditCardService = creditCardService;
            _bookingService    = bookingService;

            #region Local Exception Subscription

            // Routes failures from every command created with the shared Exceptions stream to the
            // injected handler, and stops when the view model is disposed.
            Exceptions.Subscribe(exceptionHandler.Handle).DisposeWith(Disposal);

            #endregion

            #region ObservableAsProperty

            // Builds the displayed choices: always Fawry first, then one entry per saved card,
            // then the international card entry when it is available.
            this.WhenAnyValue(vm => vm.UserSettings,
                              vm => vm.UserPaymentMethods)
                .Select(changed =>
                        {
                            // Until both the settings and the first fetch are present the list is
                            // empty, which also keeps the selection pipeline idle.
                            if (changed.Item1 is null || changed.Item2 is null)
                            {
                                return Array.Empty<SelectableChoice<BasePaymentMethod>>();
                            }

                            // When UserCountry is null the null-conditional yields null, "is
                            // false" fails and the supporting-document checks run. Example:
                            // country "US" gives Unavailable; country "EG", document submitted but
                            // not verified gives Pending; not submitted gives NeedsExtraSteps;
                            // submitted and verified gives Available.
                            var fawryStatus = changed.Item1.UserCountry?.Contains("eg",StringComparison.OrdinalIgnoreCase) is false ?
                                                  PaymentMethodStatus.Unavailable :
                                                  changed.Item1.IsSupportingDocumentSubmitted && !changed.Item1.IsSupportingDocumentVerified
                                                      ? PaymentMethodStatus.Pending 
                                                      : changed.Item1.IsSupportingDocumentSubmitted is false 
                                                          ? PaymentMethodStatus.NeedsExtraSteps
                                                          : PaymentMethodStatus.Available;

                            // Available only when UserCountry is set and does not contain "eg" in
                            // any case; a null country leaves it Unavailable, the opposite of the
                            // Fawry branch above.
                            var internationalCreditCardStatus = changed.Item1.UserCountry?.Contains("eg",StringComparison.OrdinalIgnoreCase) is false ?
                                                  PaymentMethodStatus.Available :
                                                  PaymentMethodStatus.Unavailable;
                            
                            // The Fawry entry is added even when Unavailable, so it stays visible;
                            // only Pending and NeedsExtraSteps carry a reason text.
                            var paymentMethodChoices = new List<SelectableChoice<BasePaymentMethod>>
                                                       {
                                                           new SelectableChoice<BasePaymentMethod>
                                                           {
                                                               Data = new FawryPaymentMethod
                                                                      {
                                                                          Status = fawryStatus,
                                                                          Type   = Common.Enums.Payment.PaymentMethods.FawryPOS,
                                                                          UnavailabilityReason = fawryStatus switch
                                                                          {
                                                                              PaymentMethodStatus.Available        => null,
                                                                              PaymentMethodStatus.Pending          => AppResource.supportingDocumentPending,
                                                                              PaymentMethodStatus.NeedsExtraSteps  => AppResource.supportingDocumentNeeded,
                                                                              PaymentMethodStatus.Unavailable      => null,
                                                                              _ => throw new ArgumentOutOfRangeException(nameof(fawryStatus), fawryStatus, null)
                                                                          }
                                                                      }
                                                           }        ,
                                                       };
                            
                            // A null Cards wrapper or null card list adds nothing instead of
                            // throwing. Every saved card is shown as Available and keeps its Code
                            // for matching against SelectedCard.
                            paymentMethodChoices.AddRange(changed.Item2.Cards?.Cards?.Select(cc => new SelectableChoice<BasePaymentMethod>
                                                                                                   {
                                                                                                       Data = new CreditCardPaymentMethod
                                                                                                              {
                                                                                                                  Status = PaymentMethodStatus.Available,
                                                                                                                  Type = Common.Enums.Payment.PaymentMethods.CreditCard,
                                                                                                                  LastFourDigits = cc.LastFourDigits,
                                                                                                                  Brand = cc.Brand,
                                                                                                                  Code = cc.Code
                                                                                                              }
                                                                                                   })                    ?? Enumerable.Empty<SelectableChoice<BasePaymentMethod>>());

                            // The international entry is left out entirely when unavailable,
                            // unlike Fawry.
                            if (internationalCreditCardStatus is not PaymentMethodStatus.Unavailable)
                            {
                                paymentMethodChoices.Add(new SelectableChoice<BasePaymentMethod>
                                                         {
                                                             Data = new InternationalCreditCardPaymentMethod
                                                                    {
                                                                        Status = internationalCreditCardStatus,
                                                                        Type   = Common.Enums.Payment.PaymentMethods.InternationalCreditCard
                                                                    }
                                                         });
                            }

                            return paymentMethodChoices.ToArray();
                        })
                .ToPropertyEx(this, vm => vm.PaymentMethodsChoices, Array.Empty<SelectableChoice<BasePaymentMethod>>())
                .DisposeWith(Disposal);
            
            // Keeps the IsSelected flags in step with the chosen method; it also fires when a new
            // choices array arrives, so a rebuilt list gets its selection back.
            this.WhenAnyValue(vm => vm.UserPaymentMethods,
                              vm => vm.SelectedPaymentMethod,
                              vm => vm.SelectedCard,
                              vm => vm.PaymentMethodsChoices)
                .Subscribe(changed =>
                           {
                               // No choices yet means nothing to mark.
                               if (changed.Item4.Length is 0)
                               {
                                   return;
                               }

                               // Example: SelectedPaymentMethod null and the fetched preference
                               // CreditCard with PreferredCardCode "A" marks only the card whose
                               // Code is "A".
                               var selectedPaymentMethodValue = changed.Item2 ?? changed.Item1?.PreferredPaymentMethod;

                               // The card code is resolved separately, so an explicit method with
                               // no explicit card still matches the preferred card.
                               var selectedCardValue = changed.Item3 ?? changed.Item1?.Cards?.PreferredCardCode;

                               foreach (var selectableChoice in changed.Item4)
                               {
                                   // With no method resolved at all, existing flags are left as
                                   // they are.
                                   if (selectedPaymentMethodValue is not null)
                                   {
                                       switch (selectedPaymentMethodValue)
                                       {
                                           case Common.Enums.Payment.PaymentMethods.FawryPOS:
                                           case Common.Enums.Payment.PaymentMethods.Cash:
                                           case Common.Enums.Payment.PaymentMethods.InternationalCreditCard:
                                               // Non-card methods match on Type alone; Cash is
                                               // never among the built choices, so a Cash selection
                                               // clears every flag.
                                               selectableChoice.IsSelected = selectableChoice.Data.Type == selectedPaymentMethodValue
                                                                          && selectedPaymentMethodValue.HasValue;
                                               break;

                                           case Common.Enums.Payment.PaymentMethods.CreditCard:
                                               // Only the card whose code equals the resolved code,
                                               // compared exactly, is selected; every other choice,
                                               // the Fawry and international entries included, is
                                               // cleared.
                                               selectableChoice.IsSelected = selectableChoice.Data is CreditCardPaymentMethod cc
                                                                          && string.Equals(cc.Code, selectedCardValue, StringComparison.InvariantCulture);
                                               break;
                                   
                                           default: continue;
                                       }
                                   }
                               }
                           })
                .DisposeWith(Disposal);

            #endregion

            #region Command

            // Its result feeds UserPaymentMethods; it cannot start while another of this page's
            // commands runs.
            RefreshPaymentMethodsCommand = ReactiveHelpers.CreateResultCommandFromTask(ExecuteRefreshPaymentMethodsCommand,
                                                                                       NoCommandsIsExecuting,
                                                                                       Exceptions);

            // Each successful fetch replaces UserPaymentMethods, which in turn rebuilds
            // PaymentMethodsChoices.
            RefreshPaymentMethodsCommand.ToPropertyEx(this, vm => vm.UserPaymentMethods)
                                        .DisposeWith(Disposal);

            // Fired when the user taps a choice.
            PaymentMethodSelectedCommand = ReactiveHelpers.CreateCommandFromTask<SelectableChoice<BasePaymentMethod>>(ExecutePaymentMethodSelectedCommand,
                                                                                                                      NoCommandsIsExecuting,
                                                                                                                      Exceptions);

            // Saves or forwards the selection according to ViewMode.
            ChangePaymentMethodCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteChangePaymentMethodCommand,
                                                                               NoCommandsIsExecuting,
                                                                               Exceptions);
            
            // Opens the card page with no parameters, unlike PayBooking mode, which passes the
            // invoice.
            GoToAddCreditCardPageCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteGoToAddCreditCardPageCommand,
                                                                                 NoCommandsIsExecuting,
                                                                                 Exceptions);


            #endregion

            #region BusyStateChangesToNoCommandsIsExecuting

            // Ties the page busy state to whether any registered command is running.
            SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);

            // The four commands listed here are the same ones gated on NoCommandsIsExecuting, so
            // they exclude one another.
            RegisterNonParallelCommands(new[] { RefreshPaymentMethodsCommand.IsExecuting,
                                                PaymentMethodSelectedCommand.IsExecuting,
                                                ChangePaymentMethodCommand.IsExecuting,
                                                GoToAddCreditCardPageCommand.IsExecuting });
            #endregion
        }

        #region Private Methods

        /// <summary>
        /// Returns only the Data part of the service response; a failed call surfaces through the
        /// command's Exceptions stream.
        /// </summary>
        private async Task<MyPaymentMethods> ExecuteRefreshPaymentMethodsCommand()
        {
            return (await _creditCardService.GetMyPaymentMethods()).Data;
        }

        private Task ExecutePaymentMethodSelectedCommand(SelectableChoice<BasePaymentMethod> param)
        {
            // Taps on Pending, NeedsExtraSteps or Unavailable choices are ignored, so the
            // selection does not move to them.
            if (param.Data.Status is not PaymentMethodStatus.Available)
            {
                return Task.CompletedTask;
            }
            
            // Setting this re-runs the selection pipeline at once, before SelectedCard changes
            // below; the following SelectedCard assignment triggers a second pass that settles on
            // the tapped card.
            SelectedPaymentMethod = param.Data.Type;

            switch (param.Data.Type)
            {
                case Common.Enums.Payment.PaymentMethods.FawryPOS :
                    break;
                
                // Only saved cards update SelectedCard; picking another method keeps the previous
                // card code, which matters again if the user returns to CreditCard.
                case Common.Enums.Payment.PaymentMethods.CreditCard :
                    if (param.Data is CreditCardPaymentMethod cc)
                    {
                        SelectedCard = cc.Code;
                    }
                
                    break;
                
                case Common.Enums.Payment.PaymentMethods.InternationalCreditCard :
                    break;
                
                case Common.Enums.Payment.PaymentMethods.Cash :
                    break;
                default:
                    break;
            }
            
            return Task.CompletedTask;
        }

        private async Task ExecuteChangePaymentMethodCommand()
        {
            // Returns early if the choices have not been built yet.
            if (PaymentMethodsChoices.Length is 0)
            {
                return;
            }
            
            // The first flagged choice wins; with nothing flagged the command does nothing.
            var selectedPaymentMethod = PaymentMethodsChoices.FirstOrDefault(selectablePaymentMethod => selectablePaymentMethod.IsSelected);

            if (selectedPaymentMethod is null)
            {
                return;
            }

            // Cards carry their code, the international entry carries none, and every other data
            // type, here only Fawry, maps to FawryPOS.
            var selectedPaymentMethodData = selectedPaymentMethod.Data switch
                                             {
                                                 CreditCardPaymentMethod cc => (Code: cc.Code                              , Type: Common.Enums.Payment.PaymentMethods.CreditCard),
                                                 InternationalCreditCardPaymentMethod intCC => (Code: null                 , Type: Common.Enums.Payment.PaymentMethods.InternationalCreditCard),
                                                 _ =>                                            (Code: null               , Type: Common.Enums.Payment.PaymentMethods.FawryPOS)
                                             };
            
            switch (ViewMode)
            {
                // Stores the method as the user's own preference, then returns to the previous
                // page.
                case ManagePaymentMethodsPageMode.ChangeUserPaymentMethod :
                {
                    var response = await _creditCardService.UpdateUserPaymentMethod(selectedPaymentMethodData.Type, 
                                                                                    selectedPaymentMethodData.Code);
                    
                    var _ = await NavigationService.GoBackAsync();
                    break;
                }
                
                // Saves nothing; the previous page receives the method and card code under the
                // same keys InitializeAsync reads, so reopening this page with them preselects the
                // same choice.
                case ManagePaymentMethodsPageMode.ReportBackPaymentMethod :
                {
                    await NavigationService.GoBackAsync(new NavigationParameters
                                                         {
                                                             { "PaymentMethod", selectedPaymentMethodData.Type },
                                                             { "CreditCardCode", selectedPaymentMethodData.Code }
                                                         });
                    break;
                }

                // Applies the method to the booking identified by BookingCode, then goes back.
                case ManagePaymentMethodsPageMode.ChangeBookingPaymentMethod :
                {
                    var response = await _bookingService.UpdateBookingPaymentMethod(BookingCode,
                                                                                    selectedPaymentMethodData.Type,
                                                                                    selectedPaymentMethodData.Code);
                    
                    var _ = await NavigationService.GoBackAsync();

                    break;
                }

                // Ignores the chosen method and moves on to card payment for the invoice.
                case ManagePaymentMethodsPageMode.PayBooking :
                {
                    await NavigationService.NavigateAsync(nameof(INavigationServiceNames.Identity_CreditCardMethod), new NavigationParameters
                                                                                                                      {
                                                                                                                          { "PaymentMode", PaymentModes.PayNow },
                                                                                                                          { "InvoiceNumber"  , InvoiceNumber   }
                                                                                                                      });
                    break;
                }
                
                case ManagePaymentMethodsPageMode.None :
                    break;
                
                // Any ViewMode value outside the known set is reported as an invalid enum
                // argument.
                default: throw new InvalidEnumArgumentException(nameof(ViewMode), (int) ViewMode, typeof(ManagePaymentMethodsPageMode));
            }
        }

        /// <summary>
        /// Opens the card page, where a new card can be added.
        /// </summary>
        private async Task ExecuteGoToAddCreditCardPageCommand()
        {
            await NavigationService.NavigateAsync(nameof(INavigationServiceNames.Identity_CreditCardMethod));
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Settings are loaded before the refresh at the end, so the choice pipeline has both
        /// inputs once the fetch returns.
        /// </summary>
        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);

            this.UserSettings = await _userSettingsManager.GetSettings();

            var hasBookingCode = false;
            
            var hasInvoiceNumber = false;
            
            var hasReportBackParams = false;

            // Blank or whitespace codes count as absent.
            if (parameters.TryGetValue<string>("BookingCode", out var bookingCode) && !string.IsNullOrWhiteSpace(bookingCode))
            {
                BookingCode = bookingCode;
                hasBookingCode = true;
            }

            if (parameters.TryGetValue<string>("InvoiceNumber", out var invoiceNumber) && !string.IsNullOrWhiteSpace(invoiceNumber))
            {
                InvoiceNumber = invoiceNumber;
                hasInvoiceNumber = true;
            }

            // A "PaymentMethod" key marks the page as opened for report-back, even if its value is
            // null.
            if (parameters.TryGetValue<Common.Enums.Payment.PaymentMethods?>("PaymentMethod", out var paymentMethod))
            {
                SelectedPaymentMethod = paymentMethod;
                hasReportBackParams = true;
            }

            // A "CreditCardCode" key alone is enough for report-back mode; its value is stored
            // unchecked.
            if (parameters.TryGetValue<string>("CreditCardCode", out var creditCardCode))
            {
                SelectedCard = creditCardCode;
                hasReportBackParams = true;
            }

            #region Determine Page Mode
            
            // Precedence is booking code, then invoice number, then report-back keys, then the
            // user's own preference. Example: both BookingCode and InvoiceNumber present gives
            // ChangeBookingPaymentMethod.
            if(hasBookingCode)
            {
                ViewMode = ManagePaymentMethodsPageMode.ChangeBookingPaymentMethod;
            }
            else if(hasInvoiceNumber)
            {
                ViewMode = ManagePaymentMethodsPageMode.PayBooking;
            }
            else if (hasReportBackParams)
            {
                ViewMode = ManagePaymentMethodsPageMode.ReportBackPaymentMethod;
            }
            else 
            {
                ViewMode = ManagePaymentMethodsPageMode.ChangeUserPaymentMethod;
            }
            #endregion

            // Fetched last so ViewMode and any preselection are set before the choices and their
            // flags are built.
            await RefreshPaymentMethodsCommand.Execute();
        }

        /// <summary>
        /// On return from another page, such as after adding a card, the saved methods are fetched
        /// again.
        /// </summary>
        public override async void OnNavigatedTo(INavigationParameters parameters)
        { 
            base.OnNavigatedTo(parameters);
            
            if (parameters.GetNavigationMode() is NavigationMode.Back)
            {
                // Catch replaces a failure with a null result so the awaited call in this async
                // void method does not throw.
                await RefreshPaymentMethodsCommand.Execute().Catch(Observable.Return<MyPaymentMethods>(null));
            }
        }

        #endregion
    }
}
