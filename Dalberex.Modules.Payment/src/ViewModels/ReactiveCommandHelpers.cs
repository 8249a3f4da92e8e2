/*
 * Exception handler for command pipelines. It pushes the exception to the observer when there is
 * one, then returns an empty sequence, so the failing pipeline completes instead of rethrowing.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;

namespace Dalberex.Modules.Payment.ViewModels
{
    internal static class ReactiveCommandHelpers
    {
        public static IObservable<Unit> ReportAndCompleteException(Exception exception, IObserver<Exception> exceptions)
        {
            exceptions?.OnNext(exception);
            return Observable.Empty<Unit>();
        }
    }
}
