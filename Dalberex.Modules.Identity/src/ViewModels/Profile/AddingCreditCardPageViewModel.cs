/*
 * Backs a page that loads a payment or card-entry URL and reports how the payment or card addition
 * ended. InitializeAsync reads the "PaymentMode" navigation parameter. In InternationalCreditCard
 * mode it requests a secured URL for the invoice number. In every other mode it first copies the
 * configured success and failure URLs and then requests a plain plugin URL; either result is
 * published through PaymentUrl. The four outcome methods each show one alert and then navigate:
 * booking results pop two pages, card results go back one.
 */
using Core.FE.XAM.Enums;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Dalberex.Common.Constants;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Common.Services.Abstractions.Interfaces;
using Dalberex.Modules.Identity.Enums;
using Prism.Navigation;
using Prism.Services;
using ReactiveUI.Fody.Helpers;
using System;
using System.Reactive;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Core.FE.XAM.ViewModels.Reactive;
using Xamarin.Forms;

namespace Dalberex.Modules.Identity.ViewModels.Profile
{
    public sealed class AddingCreditCardPageViewModel : ReactivePageViewModel
    {
        #region PrivateProperties
        private readonly IPageDialogService _pageDialogService;
        private readonly IConfigurationsManager _configurationsManager;
        private readonly ICreditCardService _creditCardService;
        /// <summary>
        /// These two URLs are assigned only in the non-international branch of InitializeAsync, so
        /// in InternationalCreditCard mode they stay null.
        /// </summary>
        internal string PaySuccessUrl;
        internal string PayFailUrl;

        #endregion

        #region Public Properties
        /// <summary>
        /// Set once in InitializeAsync; it becomes None when the "PaymentMode" parameter is absent.
        /// </summary>
        [Reactive] public PaymentModes ViewMode { get; set; }

        [Reactive] public string PaymentUrl { get; set; }

        /// <summary>
        /// If the "InvoiceNumber" parameter is missing, this keeps its previous value (null on a
        /// fresh instance), and that value is still passed to GetPluginSecuredURL.
        /// </summary>
        [Reactive] public string InvoiceNumber { get; set; }
        #endregion

        #region Constructors
        public AddingCreditCardPageViewModel(
            INavigationService navigationService,
            ICultureManager cultureManager,
            IExceptionHandler exceptionHandler,
            IPageDialogService pageDialogService,
            IConfigurationsManager configurationsManager,
            ICreditCardService creditCardService)
            : base(navigationService, cultureManager)
        {
            _pageDialogService = pageDialogService;
            _configurationsManager = configurationsManager;
            _creditCardService = creditCardService;
            // Exceptions raised through the reactive base are forwarded to the injected handler
            // instead of surfacing to the caller.
            Exceptions.Subscribe(exceptionHandler.Handle);
            // IsBusy is driven by the base observable, so it is true while any command is
            // executing.
            SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);
        }

        #endregion

        public async Task OnBookingPaymentSuccess()
        {
            await _pageDialogService.DisplayAlertAsync(null, Resources.AppResource.bookingPaidSuccessfully, Core.FE.XAM.Resources.AppResource.ok);
            // The relative path "../../" pops two pages, leaving both this page and the one
            // beneath it.
            await NavigationService.NavigateAsync("../../");
        }

        public async Task OnBookingPaymentFailed()
        {
            await _pageDialogService.DisplayAlertAsync(null, Resources.AppResource.bookingPaidFailed, Core.FE.XAM.Resources.AppResource.ok);
            await NavigationService.NavigateAsync("../../");
        }

        public async Task OnCreditCardAddSucceeded()
        {
            try
            {
                // The cards are re-synced before the success alert. Any exception from the sync,
                // the alert or GoBackAsync falls into the catch, which shows the failure alert and
                // goes back.
                var response = await _creditCardService.SyncMyCards();
                await _pageDialogService.DisplayAlertAsync(null, Resources.AppResource.creditCardAddedSuccessfully, Core.FE.XAM.Resources.AppResource.ok);
                await NavigationService.GoBackAsync();
            }
            catch
            {
                await OnCreditCardAddFailed();
            }
        }

        public async Task OnCreditCardAddFailed()
        {
            await _pageDialogService.DisplayAlertAsync(null, Resources.AppResource.creditCardAddFailure, Core.FE.XAM.Resources.AppResource.ok);
            await NavigationService.GoBackAsync();
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            // The value is read as a nullable enum, so a missing key yields None rather than an
            // exception.
            ViewMode = parameters.TryGetValue("PaymentMode", out PaymentModes? paymentMode) ?
                paymentMode.Value : PaymentModes.None;

            if (ViewMode == PaymentModes.InternationalCreditCard)
            {
                if (parameters.TryGetValue("InvoiceNumber", out string invoiceNumber))
                {
                    InvoiceNumber = invoiceNumber;
                }
                var paymentUrl = await _creditCardService.GetPluginSecuredURL(InvoiceNumber);
                PaymentUrl = paymentUrl.Data;
            }
            else
            {
                PaySuccessUrl = _configurationsManager.Configurations.Payment.FawryPaySuccessUrl;
                PayFailUrl = _configurationsManager.Configurations.Payment.FawryPayFailUrl;
                var paymentUrl = await _creditCardService.GetPluginURL();
                PaymentUrl = paymentUrl.Data;
            }
        }

        /// <summary>
        /// Captures the digits between "&amp;statusCode=" and the next "&amp;". For example,
        /// "...&amp;statusCode=402&amp;x=1" gives StatusCode "402". The lazy quantifier still takes
        /// the whole digit run because a following "&amp;" is required, so a code at the very end
        /// of the string with no trailing "&amp;" does not match.
        /// </summary>
        internal static readonly Regex InternationalCreditCardUrlPattern =
            new Regex("&statusCode=(?<StatusCode>\\d+?)&", RegexOptions.Compiled);
    }
}
