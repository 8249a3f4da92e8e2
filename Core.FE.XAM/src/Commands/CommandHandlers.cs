/*
 * Wraps async work in Prism DelegateCommands that refuse to run again while a run is in progress.
 * Subclasses supply DoHandle, with or without a parameter, and may override DoValidate and
 * AfterHandle. Subscribe builds a command whose CanExecute reads IsRunning. RunAsync flips that
 * flag and notifies the command, shows a loading indicator when the context implements
 * ILoadingIndicatorHolder, and sends exceptions to ExceptionsHandler with services taken from the
 * context. NavigationCommandHandler builds back and route commands that send navigation exceptions
 * to the same handler without a dialog service.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.ViewModels.Abstractions.Interfaces;
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;

namespace Core.FE.XAM.Commands
{
    public abstract class BaseCommandHandlerCore<TContext>
    {
        private bool _isRunning;

        protected BaseCommandHandlerCore(string moduleName, string handlerName, TContext context)
        {
            ModuleName = moduleName;
            HandlerName = handlerName;
            Context = context;
        }

        protected string ModuleName { get; }

        protected string HandlerName { get; }

        protected TContext Context { get; }

        /// <summary>
        /// Null when the context does not implement INavigationServiceHolder; the value goes to
        /// ExceptionsHandler unchanged.
        /// </summary>
        protected INavigationService NavigationService => (Context as INavigationServiceHolder)?.NavigationService;

        protected IPageDialogService PageDialogService => (Context as IPageDialogServiceHolder)?.PageDialogService;

        protected bool IsRunning => _isRunning;

        protected virtual bool DoValidate() => true;

        protected virtual void AfterHandle()
        {
        }

        private protected async Task RunAsync(Func<Task> handle, Action onStateChanged)
        {
            // Stops a second execution, such as a double tap, that arrives before the first
            // finishes, even if CanExecute has not been requeried yet.
            if (_isRunning)
            {
                return;
            }

            _isRunning = true;
            // Raises CanExecuteChanged so bound controls disable while the handler runs.
            onStateChanged();
            var loading = Context as ILoadingIndicatorHolder;
            bool shown = false;
            try
            {
                // A failed validation returns before the indicator is shown; finally still clears
                // the flag, and shown stays false so nothing is hidden.
                if (!DoValidate())
                {
                    return;
                }

                loading?.ShowLoading();
                shown = true;
                await handle();
                AfterHandle();
            }
            catch (Exception exception)
            {
                Debug.WriteLine($"{ModuleName}/{HandlerName}: {exception}");
                // Hides the indicator before the exception is handed to ExceptionsHandler instead
                // of waiting for finally.
                loading?.HideLoading();
                ExceptionsHandler.Handle(exception, NavigationService, PageDialogService);
            }
            finally
            {
                if (shown)
                {
                    loading?.HideLoading();
                }

                // Cleared in finally, so an exception or a failed validation does not leave the
                // command disabled.
                _isRunning = false;
                onStateChanged();
            }
        }
    }

    public abstract class BaseCommandHandler<TContext> : BaseCommandHandlerCore<TContext>
    {
        protected BaseCommandHandler(string moduleName, string handlerName, TContext context) : base(moduleName, handlerName, context)
        {
        }

        protected virtual Task DoHandle() => Task.CompletedTask;

        public DelegateCommand Subscribe()
        {
            DelegateCommand command = null;
            // command is declared first so the lambda can capture it and raise CanExecuteChanged
            // on the same instance.
            command = new DelegateCommand(async () => await RunAsync(DoHandle, () => command.RaiseCanExecuteChanged()), () => !IsRunning);
            return command;
        }
    }

    public abstract class BaseCommandHandler<TContext, TParam> : BaseCommandHandlerCore<TContext>
    {
        protected BaseCommandHandler(string moduleName, string handlerName, TContext context) : base(moduleName, handlerName, context)
        {
        }

        protected abstract Task DoHandle(TParam parameter);

        public DelegateCommand<TParam> Subscribe()
        {
            DelegateCommand<TParam> command = null;
            // The parameter is captured for each execution; CanExecute ignores it and depends only
            // on IsRunning.
            command = new DelegateCommand<TParam>(async parameter => await RunAsync(() => DoHandle(parameter), () => command.RaiseCanExecuteChanged()), _ => !IsRunning);
            return command;
        }
    }

    public class NavigationCommandHandler
    {
        private readonly INavigationService _navigationService;

        public NavigationCommandHandler(INavigationService navigationService)
        {
            _navigationService = navigationService;
        }

        /// <summary>
        /// These commands have no CanExecute predicate and no running flag.
        /// </summary>
        public DelegateCommand GoBack() => new DelegateCommand(async () => await Run(() => _navigationService.GoBackAsync()));

        public DelegateCommand OpenPage(string route, INavigationParameters parameters = null) =>
            new DelegateCommand(async () => await Run(() => _navigationService.NavigateAsync(route, parameters)));

        /// <summary>
        /// The navigation result is awaited but not inspected; only thrown exceptions reach
        /// ExceptionsHandler, with no dialog service.
        /// </summary>
        private async Task Run(Func<Task<INavigationResult>> navigate)
        {
            try
            {
                await navigate();
            }
            catch (Exception exception)
            {
                ExceptionsHandler.Handle(exception, _navigationService, null);
            }
        }
    }
}
