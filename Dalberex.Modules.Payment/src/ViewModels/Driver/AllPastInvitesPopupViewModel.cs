/*
 * Loads the current user's activated referrals when the popup initializes and exposes them as a
 * reactive list for the view. The busy state follows whether any command is executing. Before the
 * list is published, each referral's image name becomes a small-size image URI, or null when
 * blank. On a failed response Referrals is not assigned and keeps whatever it held before.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Managers;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.ViewModels.Reactive;
using Dalberex.Modules.Payment.Models.Booking;
using Dalberex.Modules.Payment.Services;
using Prism.Navigation;
using ReactiveUI.Fody.Helpers;

namespace Dalberex.Modules.Payment.ViewModels.Driver
{
    public sealed class AllPastInvitesPopupViewModel : ReactivePageViewModel
    {
        private readonly IPaymentService _paymentService;

        [Reactive]
        public List<Referral> Referrals { get; set; }

        public AllPastInvitesPopupViewModel(IPaymentService paymentService, INavigationService navigationService,
            ICultureManager cultureManager) : base(navigationService, cultureManager)
        {
            _paymentService = paymentService;
            SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);
        }

        public override async Task InitializeAsync(INavigationParameters parameters)
        {
            await base.InitializeAsync(parameters);
            var response = await _paymentService.GetUserActivatedReferrals();
            if (response.IsSuccess)
            {
                var referrals = response.Data;
                foreach (var referral in referrals)
                    referral.UserImage = string.IsNullOrWhiteSpace(referral.UserImage) ? null :
                        ImageManager.GetImageUri(referral.UserImage, ImageSize.Small)?.OriginalString;

                // The list is assigned once, after every image is rewritten, so the [Reactive]
                // setter raises a single change notification for the finished list.
                Referrals = referrals;
            }
        }
    }
}
