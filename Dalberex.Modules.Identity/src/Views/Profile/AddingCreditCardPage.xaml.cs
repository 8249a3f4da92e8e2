/*
 * Watches the payment web view's navigation and turns recognised result URLs into calls on the
 * view model. In international credit card mode the URL must match the view model's static
 * pattern, and a StatusCode group equal to "200" means success. In every other mode the URL is
 * compared, by case-insensitive prefix, with the success URL first and then the fail URL. A
 * recognised URL cancels the navigation and awaits the booking-payment or card-add handler that
 * fits the mode and outcome.
 */
using System;
using Core.FE.XAM.Pages.Reactive;
using Dalberex.Modules.Identity.Enums;
using Dalberex.Modules.Identity.ViewModels.Profile;
using Xamarin.Forms;

namespace Dalberex.Modules.Identity.Views.Profile
{
    public sealed partial class AddingCreditCardPage : ReactiveContentPage<AddingCreditCardPageViewModel>
    {
        public AddingCreditCardPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// async void because it is an event handler; it returns early when there is no view model
        /// or no URL.
        /// </summary>
        private async void OnPaymentWebViewNavigating(object sender, WebNavigatingEventArgs e)
        {
            var viewModel = ViewModel;

            if (viewModel is null || string.IsNullOrEmpty(e.Url))
            {
                return;
            }

            bool? succeeded = null;

            // The branches are exclusive: in international mode a URL that misses the pattern is
            // never checked against the success or fail URLs.
            if (viewModel.ViewMode == PaymentModes.InternationalCreditCard)
            {
                var match = AddingCreditCardPageViewModel.InternationalCreditCardUrlPattern.Match(e.Url);

                if (match.Success)
                {
                    succeeded = match.Groups["StatusCode"].Value == "200";
                }
            }
            else if (!string.IsNullOrEmpty(viewModel.PaySuccessUrl) && e.Url.StartsWith(viewModel.PaySuccessUrl, StringComparison.OrdinalIgnoreCase))
            {
                succeeded = true;
            }
            else if (!string.IsNullOrEmpty(viewModel.PayFailUrl) && e.Url.StartsWith(viewModel.PayFailUrl, StringComparison.OrdinalIgnoreCase))
            {
                succeeded = false;
            }

            // Null means the URL is neither a success nor a failure, so the web view loads it
            // normally.
            if (succeeded is null)
            {
                return;
            }

            // Stops the web view from loading the recognised result URL before the handler is
            // awaited.
            e.Cancel = true;

            if (viewModel.ViewMode == PaymentModes.InternationalCreditCard)
            {
                await (succeeded.Value ? viewModel.OnBookingPaymentSuccess() : viewModel.OnBookingPaymentFailed());
            }
            else
            {
                await (succeeded.Value ? viewModel.OnCreditCardAddSucceeded() : viewModel.OnCreditCardAddFailed());
            }
        }
    }
}
