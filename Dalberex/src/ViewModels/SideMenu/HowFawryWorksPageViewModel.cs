/*
 * Holds the user's role as an integer, reloaded from user settings each time the page is navigated
 * to, and offers a back-navigation command.
 */
using Core.FE.XAM.Commands;
using Core.FE.XAM.ViewModels.Prism;
using Dalberex.Common.Managers.Abstractions.Interfaces;
using Dalberex.Common.Models;
using Prism.Navigation;
using Prism.Services;
using System;
using System.Threading.Tasks;

namespace Dalberex.ViewModels.SideMenu
{
  
  public sealed class HowFawryWorksPageViewModel : PageViewModel
  {

    private readonly IUserSettingsManager _userSettingsManager;
    private int _userRole;

    public int UserRoles
    {
      get => _userRole;

      set => SetProperty(ref _userRole, value);
    }

    /// <summary>
    /// A new back command is built on every read of this property.
    /// </summary>
    public Prism.Commands.DelegateCommand GoBack => new NavigationCommandHandler(NavigationService).GoBack();

    public HowFawryWorksPageViewModel(INavigationService navigationService,
                                  IUserSettingsManager userSettingsManager,
                                  IPageDialogService pageDialogService)
                                  : base(navigationService, pageDialogService)
    {
      _userSettingsManager = userSettingsManager;
    }


    public override async Task OnNavigation(INavigationParameters parameters, NavigationMode mode)
    {
      var settings = await _userSettingsManager.GetSettings();
      // The enum is stored as its underlying integer value; SetProperty raises a change
      // notification only when that value differs.
      UserRoles = (int) settings.UserRole;
    }
  }
}
