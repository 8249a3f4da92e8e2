// Stand-in for Xamarin.CommunityToolkit 1.x: AsyncCommand.
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Xamarin.CommunityToolkit.ObjectModel
{
    public class AsyncCommand : ICommand
    {
        private readonly Func<Task> _execute;
        private readonly Action<Exception> _onException;
        private readonly bool _allowsMultipleExecutions;
        private int _executionCount;

        public AsyncCommand(
            Func<Task> execute,
            Action<Exception> onException = null,
            bool allowsMultipleExecutions = true)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _onException = onException;
            _allowsMultipleExecutions = allowsMultipleExecutions;
        }

        public AsyncCommand(Func<Task> execute, Action<Exception> exceptionHandler)
            : this(execute, exceptionHandler, true)
        {
        }

        public event EventHandler CanExecuteChanged;

        public bool IsExecuting => _executionCount > 0;

        /// <summary>
        /// Only the running state decides here; the toolkit's AsyncCommand also accepts a
        /// canExecute delegate, which this stub lacks.
        /// </summary>
        public bool CanExecute(object parameter) => _allowsMultipleExecutions || !IsExecuting;

        public async Task ExecuteAsync()
        {
            _executionCount++;
            if (_executionCount == 1)
            {
                RaiseCanExecuteChanged();
            }

            try
            {
                await _execute().ConfigureAwait(true);
            }
            catch (Exception exception) when (_onException != null)
            {
                _onException(exception);
            }
            finally
            {
                _executionCount--;
                if (_executionCount == 0)
                {
                    RaiseCanExecuteChanged();
                }
            }
        }

        public async void Execute(object parameter)
        {
            if (CanExecute(parameter))
            {
                await ExecuteAsync();
            }
        }

        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }
}
