/*
 * Builds ReactiveUI commands from task delegates, with results delivered on the main thread by
 * default, and routes each command's ThrownExceptions to an optional observer through Observe. The
 * remaining members combine can-execute flags and turn errors into fallback or empty streams.
 */
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Threading.Tasks;
using ReactiveUI;

namespace Core.FE.XAM.Utilities
{
    public static class ReactiveHelpers
    {
        public static ReactiveCommand<Unit, Unit> CreateCommandFromTask(Func<Task> execute, IObservable<bool> canExecute = null, IObserver<Exception> errorsObserver = null) =>
            Observe(ReactiveCommand.CreateFromTask(execute, canExecute, RxApp.MainThreadScheduler), errorsObserver);

        /// <summary>
        /// This is the only overload that accepts an output scheduler; passing null falls back to
        /// the main-thread scheduler.
        /// </summary>
        public static ReactiveCommand<Unit, Unit> CreateCommandFromTask(Func<Task> execute, IObservable<bool> canExecute, IObserver<Exception> exceptions, IScheduler outputScheduler = null) =>
            Observe(ReactiveCommand.CreateFromTask(execute, canExecute, outputScheduler ?? RxApp.MainThreadScheduler), exceptions);

        public static ReactiveCommand<TParam, Unit> CreateCommandFromTask<TParam>(Func<TParam, Task> execute, IObservable<bool> canExecute = null, IObserver<Exception> errorsObserver = null) =>
            Observe(ReactiveCommand.CreateFromTask(execute, canExecute, RxApp.MainThreadScheduler), errorsObserver);

        public static ReactiveCommand<Unit, TResult> CreateResultCommandFromTask<TResult>(Func<Task<TResult>> execute, IObservable<bool> canExecute = null, IObserver<Exception> exceptions = null) =>
            Observe(ReactiveCommand.CreateFromTask(execute, canExecute, RxApp.MainThreadScheduler), exceptions);

        public static ReactiveCommand<TParam, TResult> CreateResultCommandFromTask<TParam, TResult>(Func<TParam, Task<TResult>> execute, IObservable<bool> canExecute = null, IObserver<Exception> exceptions = null) =>
            Observe(ReactiveCommand.CreateFromTask(execute, canExecute, RxApp.MainThreadScheduler), exceptions);

        /// <summary>
        /// Shaped for tuples produced by combining two to four can-execute streams; the result is
        /// true only when every flag is true.
        /// </summary>
        public static bool CanExecuteCombiner((bool, bool) values) => values.Item1 && values.Item2;

        public static bool CanExecuteCombiner((bool, bool, bool) values) => values.Item1 && values.Item2 && values.Item3;

        public static bool CanExecuteCombiner((bool, bool, bool, bool) values) => values.Item1 && values.Item2 && values.Item3 && values.Item4;

        /// <summary>
        /// Returns a handler that reports the exception and replaces the failed stream with a
        /// single fallback value, after which the stream completes.
        /// </summary>
        public static Func<Exception, IObservable<T>> ExceptionNullHandler<T>(Action<Exception> handler, T fallback) =>
            exception =>
            {
                handler?.Invoke(exception);
                return Observable.Return(fallback);
            };

        /// <summary>
        /// Reports the exception and returns a stream that completes with no value, so downstream
        /// subscribers see neither an error nor an item.
        /// </summary>
        public static IObservable<Unit> ExceptionHandler(Exception exception, IObserver<Exception> exceptions)
        {
            exceptions?.OnNext(exception);
            return Observable.Empty<Unit>();
        }

        private static ReactiveCommand<TParam, TResult> Observe<TParam, TResult>(ReactiveCommand<TParam, TResult> command, IObserver<Exception> errors)
        {
            if (errors != null)
            {
                // The subscription is not kept; it lasts as long as the command's ThrownExceptions
                // stream does.
                command.ThrownExceptions.Subscribe(errors.OnNext);
            }

            return command;
        }
    }
}
