/*
 * Pop-up view model that lets the user pick a UserRole and hands it back through a dismiss
 * callback. Initialize takes the callback from the navigation parameters under the pop-up
 * service's key. OnNavigatedTo creates the shared SetUserRoleParameters if it is absent and passes
 * it to the view shown inside the pop-up's region, so the chosen role ends up in this instance.
 * SelectCommand is enabled only while a role is set and no command is running, and it invokes the
 * callback with that role.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Core.FE.XAM.Managers.Abstractions.Interfaces;
using Core.FE.XAM.Pages.Abstractions.Interfaces;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Core.FE.XAM.ViewModels.Reactive;
using Dalberex.Common.Enums;
using Dalberex.Common.Services.Abstractions.Interfaces;
using Dalberex.Modules.Identity.Models;
using Prism.Navigation;
using Prism.Regions;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Dalberex.Modules.Identity.ViewModels.Login
{
    public class SelectUserRolePopUpViewModel : ReactivePageViewModel, IResultPageViewModel<UserRole?>
    {
        private readonly IRegionManager _regionManager;
        private readonly IPopUpService _popUpService;

        [Reactive]
        public SetUserRoleParameters UserRoleParameters { get; set; }

        public ReactiveCommand<Unit, Unit> SelectCommand { get; private set; }

        public SelectUserRolePopUpViewModel(
            INavigationService navigationService,
            ICultureManager cultureManager,
            IRegionManager regionManager,
            IPopUpService popUpService,
            IExceptionHandler exceptionHandler
        ) : base(navigationService, cultureManager)
        {
            _regionManager = regionManager;
            _popUpService = popUpService;

            // Exceptions from the commands go to the injected handler; the subscription ends when
            // Disposal is disposed.
            Exceptions.Subscribe(exceptionHandler.Handle).DisposeWith(Disposal);

            // The nested property path re-evaluates when the UserRoleParameters object is replaced
            // as well as when its role changes; a null role disables the command.
            var executeSelectCommandCanExecute = NoCommandsIsExecuting
                .CombineLatest(
                    this.WhenAnyValue(vm => vm.UserRoleParameters.UserRole, ValidateUserRole)
                )
                .Select(ReactiveHelpers.CanExecuteCombiner);

            SelectCommand = ReactiveHelpers.CreateCommandFromTask(ExecuteSelectCommand, executeSelectCommandCanExecute, Exceptions);

            SetIsBusyFromIsNoCommandsExecutingObservable(NoCommandsIsExecuting);
            RegisterNonParallelCommands(SelectCommand.IsExecuting);
        }

        private async Task ExecuteSelectCommand()
        {
            // The callback is taken and cleared before awaiting, so a second execution finds null
            // and completes without invoking it again; a null callback yields an already completed
            // task.
            var dismissAction = DismissAction;
            DismissAction = null;

            await (dismissAction?.Invoke(UserRoleParameters.UserRole) ?? Task.CompletedTask);
        }

        private bool ValidateUserRole(UserRole? userRole) => userRole != null;

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            // If no value is found under the key, DismissAction stays as it was.
            if (parameters.TryGetValue(_popUpService.DismissActionKey, out Func<UserRole?, Task> dismissAction))
                DismissAction = dismissAction;
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            base.OnNavigatedTo(parameters);

            _regionManager.RequestNavigate(
                "SelectUserRolePopUpMainContentRegion",
                "Identity_SetUserRoleRegion",
                new NavigationParameters
                {
                    {
                        nameof(SetUserRoleParameters),
                        UserRoleParameters ?? (UserRoleParameters = new SetUserRoleParameters())
                    }
                }
            );
        }

        /// <summary>
        /// Cleared by the first successful select so the result is delivered only once.
        /// </summary>
        public Func<UserRole?, Task> DismissAction { get; set; }
    }
}
