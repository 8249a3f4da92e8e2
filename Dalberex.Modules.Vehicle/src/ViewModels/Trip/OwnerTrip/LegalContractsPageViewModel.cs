/*
 * Backs a page of legal documents. It offers back navigation and opens fixed PDF documents outside
 * the app through the Xamarin.Essentials Launcher. Each command property is expression-bodied, so
 * every read builds a new command. OnNavigation does no work and returns an already completed
 * task.
 */
using System;
using Core.FE.XAM.Commands;
using Core.FE.XAM.Models.Base;
using Core.FE.XAM.ViewModels.Prism;

using Prism.Commands;
using Prism.Navigation;
using Prism.Services;

using Xamarin.Essentials;

namespace Dalberex.Modules.Vehicle.ViewModels.Trip.OwnerTrip
{
  public sealed class LegalContractsPageViewModel : PageViewModel
  {
    public LegalContractsPageViewModel(
      INavigationService navigationService,
      IPageDialogService pageDialogService) : base(navigationService, pageDialogService)
    {
    }

    public DelegateCommand GoBackCommand => new NavigationCommandHandler(NavigationService).GoBack();

    public DelegateCommand<RentalAgreementType?> OpenRentalAgreementCommand => new DelegateCommand<RentalAgreementType?>
    (
      async rentalAgreementType =>
      {
        // HostInsurance and OwnInsurance each open their own document. A null parameter, or any
        // other value, falls to default and throws ArgumentOutOfRangeException inside the async
        // handler.
        switch (rentalAgreementType)
        {
          case RentalAgreementType.HostInsurance:
            await Launcher.OpenAsync(new Uri("http://docs.rentals.example:60/DOC-RA-HOST.pdf"));
            break;
          case RentalAgreementType.OwnInsurance:
            await Launcher.OpenAsync(new Uri("http://docs.rentals.example:60/DOC-RA-PERS.pdf"));
            break;
          default:
            throw new ArgumentOutOfRangeException(nameof(rentalAgreementType), rentalAgreementType, null);
        }
      }
    );

    public DelegateCommand OpenDepositOfTrustCommand => new DelegateCommand
    (
      async () => await Launcher.OpenAsync(new Uri("https://storage.rentals.example/Docs/Deposit_of_Trust.pdf"))
    );

    /// <summary>
    /// Returning a completed task lets navigation proceed with no page-specific loading.
    /// </summary>
    public override System.Threading.Tasks.Task OnNavigation(INavigationParameters parameters, NavigationMode mode) => System.Threading.Tasks.Task.FromResult(0);
  }
}
