/*
 * Lets a user enter a promo code and activate it through the booking events service. Editing
 * PromoCode re-evaluates whether AddPromoCodeCommand may run. Running it reads the user's role
 * from settings, maps it to a domain role and sends the code. On a true result it returns to the
 * previous page with a flag and shows a success popup; otherwise it shows an error popup.
 */
using System;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.ViewModels.Reactive;
using Dalberex.Common.Enums;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Common.Resources;
using Dalberex.Modules.Payment.Models.Booking;
using Dalberex.Modules.Payment.Services;
using Prism.Navigation;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using PaymentResources = Dalberex.Modules.Payment.Resources.AppResource;

namespace Dalberex.Modules.Payment.ViewModels
{
    public sealed class AddPromoCodePageViewModel : ReactivePageViewModel
    {
        #region Fields
        
        readonly IUserSettingsManager _userSettingsManager;
        readonly IBookingEventsService _bookingEventsService;
        
        #endregion
        
        #region Properties
        
        /// <summary>
        /// As a [Reactive] property its changes reach WhenAnyValue, so every edit re-checks whether
        /// the command can run.
        /// </summary>
        [Reactive]
        public string PromoCode { get; set; }
        
        #endregion
        #region Commands
        
        public ReactiveCommand<Unit, Unit> AddPromoCodeCommand { get; }
        
        #endregion

        public AddPromoCodePageViewModel(INavigationService navigationService,
            ICultureManager cultureManager,
            IExceptionHandler exceptionHandler, IUserSettingsManager userSettingsManager,
            IBookingEventsService bookingEventsService)
            : base(navigationService, cultureManager)
        {
            _userSettingsManager = userSettingsManager;
            _bookingEventsService = bookingEventsService;
            // Subscribes the shared Exceptions stream to the injected handler, which is also given
            // to the command below; the subscription is tied to Disposal.
            Exceptions.Subscribe(exceptionHandler.Handle)
                .DisposeWith(Disposal);
            
            // Whitespace-only input such as "   " yields false and keeps the command disabled;
            // CombineLatest emits nothing until both PromoCode and NoCommandsIsExecuting have
            // produced a value.
            var canCommandExecute = this.WhenAnyValue(vm => vm.PromoCode)
                .Select(promoCode => !string.IsNullOrWhiteSpace(promoCode))
                .CombineLatest(NoCommandsIsExecuting)
                .Select(ReactiveHelpers.CanExecuteCombiner);

            AddPromoCodeCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteAddPromoCodeCommand,
                canCommandExecute, Exceptions);
            SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);
            RegisterNonParallelCommands(AddPromoCodeCommand.IsExecuting);
        }

        private async Task ExecuteAddPromoCodeCommand()
        {
            var userSettings =
                await _userSettingsManager.GetSettings();
            // Collapses four app roles into two domain roles: Driver and CarOwner become User,
            // while GuestOwner, Guest and any other value become Guest. For example, a CarOwner
            // sends UserType equal to (int)DomainUserRole.User.
            var userRole = userSettings.UserRole switch
            {
                UserRole.Driver => DomainUserRole.User,
                UserRole.CarOwner => DomainUserRole.User,
                UserRole.GuestOwner => DomainUserRole.Guest,
                UserRole.Guest => DomainUserRole.Guest,
                //Default guest
                _ => DomainUserRole.Guest
            };
            var response = await _bookingEventsService.ActivateUserPromoCode(new PromoCodeRequest()
            {
                PromoCode = PromoCode,
                UserType = (int) userRole
            });
            var result = response.Data;
            // Data is read as the success flag; no other part of the response is checked.
            if (result)
            {
               // Goes back first, passing IsCodeApplied = true to the previous page, and then
               // opens the popup; the error branch leaves the user on this page to edit the code.
               await NavigationService.GoBackAsync(new NavigationParameters
                {
                   {"IsCodeApplied", true}
               });
               await NavigationService.NavigateAsync("AlertPopup", new NavigationParameters()
               {
                   {"Title", AppResource.congratulations},
                   {"Message", PaymentResources.promoCodeSuccessful},
                   {"PrimaryButtonText", AppResource.okay}
               });
            }
            else
            {
                await NavigationService.NavigateAsync("AlertPopup", new NavigationParameters()
                {
                    {"Title", AppResource.error},
                    {"Message", PaymentResources.promoCodeUnsuccessful},
                    {"PrimaryButtonText", AppResource.okay}
                });
            }
        }
    }
}
