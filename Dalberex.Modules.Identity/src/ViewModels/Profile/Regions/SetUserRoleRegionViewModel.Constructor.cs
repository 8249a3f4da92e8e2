/*
 * Wires a synchronous, ungated command for picking a UserRole. Exceptions thrown by
 * ExecuteChooseRoleCommand go to the exception handler, and that subscription is tied to Disposal.
 */
using System;
using System.Reactive.Disposables;
using Core.FE.XAM.Utilities.Abstractions.Interfaces;
using Dalberex.Common.Enums;
using ReactiveUI;

namespace Dalberex.Modules.Identity.ViewModels.Profile.Regions
{
    public partial class SetUserRoleRegionViewModel
    {
        public SetUserRoleRegionViewModel(IExceptionHandler exceptionHandler)
        {
            _exceptionHandler = exceptionHandler;

            ChooseRoleCommand = ReactiveCommand.Create<UserRole>(ExecuteChooseRoleCommand);
            ChooseRoleCommand.ThrownExceptions.Subscribe(_exceptionHandler.Handle).DisposeWith(Disposal);
        }
    }
}
