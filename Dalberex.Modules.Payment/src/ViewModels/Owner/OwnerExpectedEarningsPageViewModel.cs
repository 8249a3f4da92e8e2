/*
 * Loads the owner's expected earnings from the payment service each time the page is navigated to.
 * It wraps every returned item in an OwnerExpectedEarning and fills its PaymentStatus text from
 * its numeric Status. Choosing an item stores it in SelectedEarning and then runs
 * SelectedEarningCommand, which is built around this view model.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using Dalberex.Common.Models.Booking.OwnerBooking;
using Dalberex.Modules.Payment.Models.Booking;
using Dalberex.Modules.Payment.Models.Observables;
using Dalberex.Modules.Payment.Resources;
using Dalberex.Modules.Payment.Services;
using Dalberex.Modules.Payment.ViewModels.Commands.Owner;
using Core.FE.XAM.Commands;
using Core.FE.XAM.ViewModels.Prism;

namespace Dalberex.Modules.Payment.ViewModels.Owner
{
    public sealed class OwnerExpectedEarningsPageViewModel : PageViewModel
    {
        public readonly IPaymentService PaymentService;

        private List<OwnerExpectedEarning> _ownerExpectedEarning = new List<OwnerExpectedEarning>();
        public List<OwnerExpectedEarning> OwnerExpectedEarning
        {
            get => _ownerExpectedEarning;
            set => SetProperty(ref _ownerExpectedEarning, value);
        }

        private OwnerExpectedEarning? _selectedEarning;
        public OwnerExpectedEarning SelectedEarning
        {
            get => _selectedEarning;
            set
            {
                // The selection is stored before the command runs, so the handler sees the new
                // value. The command runs on every assignment, even when the same item is set
                // again.
                SetProperty(ref _selectedEarning, value);
                SelectedEarningCommand.Execute();
            }
        }

        private BookingOwner? _ownerBooking;
        public BookingOwner OwnerBooking
        {
            get => _ownerBooking;
            set => SetProperty(ref _ownerBooking, value);
        }

        public DelegateCommand DetailsCommand;

        public DelegateCommand GoBack => new NavigationCommandHandler(NavigationService).GoBack();
        /// <summary>
        /// Each read builds a new handler and command around this view model.
        /// </summary>
        public DelegateCommand SelectedEarningCommand => new SelectedEarningCommandHandler(this).Subscribe();

        public OwnerExpectedEarningsPageViewModel(INavigationService navigationService, IPageDialogService pageDialogService, IPaymentService paymentService)
            : base(navigationService, pageDialogService)
        {
            PaymentService = paymentService;
        }

        public override async Task OnNavigation(INavigationParameters parameters, NavigationMode navigationMode)
        {
            ShowLoading();

            var expectedEarnings = await PaymentService.GetExpectedEarnings();

            // ConvertAll yields a new list, so the setter publishes the whole result in one
            // assignment; the loop below then edits items already in that list.
            OwnerExpectedEarning = expectedEarnings.Data.ConvertAll(b => new OwnerExpectedEarning(b));

            foreach (var ownerEarning in OwnerExpectedEarning)
            {
                // Only Status values 1 to 4 are mapped; any other value leaves PaymentStatus as it
                // was.
                switch (ownerEarning.Status)
                {
                    case 1:
                        // This text comes from the common resource class, while the other cases
                        // use this module's AppResource.
                        ownerEarning.PaymentStatus = Dalberex.Common.Resources.AppResource.pendingAdminApproval;
                        break;

                    case 2:
                        ownerEarning.PaymentStatus = AppResource.pendingDrarinoPayment;
                        break;

                    case 3:
                        ownerEarning.PaymentStatus = AppResource.pendingOwnerApproval;
                        break;

                    case 4:
                        ownerEarning.PaymentStatus = AppResource.pendingPickUp;
                        break;
                }
            }

            HideLoading();
        }
    }
}
