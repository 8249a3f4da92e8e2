/*
 * Runs a command's observable and discards its values. Any exception goes to exceptionHandler
 * together with the Exceptions observer. DefaultIfEmpty lets the await finish with Unit when
 * nothing is emitted, instead of throwing for an empty sequence.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace Dalberex.Modules.Payment.ViewModels.Driver
{
    public sealed partial class DriverReferralCodePageViewModel
    {
        private async Task InvokeCommand<T>(IObservable<T> execution, Func<Exception, IObserver<Exception>, IObservable<Unit>> exceptionHandler) =>
            await execution
                .Select(_ => Unit.Default)
                .Catch<Unit, Exception>(exception => exceptionHandler(exception, Exceptions))
                .DefaultIfEmpty();
    }
}
