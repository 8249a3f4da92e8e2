/*
 * Turns one service request into a cached observable for the page view models' Load helpers.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Core.FE.XAM.Models;

namespace Dalberex.Modules.Vehicle.ViewModels
{
    internal static class ServiceObservables
    {
        /// <summary>
        /// A null or blank key returns default without calling request. Otherwise a null response,
        /// or any exception, also becomes default, and the exception is pushed to exceptions.
        /// Replay(1).AutoConnect starts the work on the first subscription and gives later
        /// subscribers the cached value without repeating it.
        /// </summary>
        public static IObservable<T> Load<T>(Func<Task<BaseResponse<T>>> request, string key, IObserver<Exception> exceptions) =>
            (key == null || key.Trim().Length == 0 ? Observable.Return(default(T)) : Observable.FromAsync(request).Select(response => response == null ? default : response.Data))
                .Catch<T, Exception>(exception =>
                {
                    exceptions.OnNext(exception);
                    return Observable.Return(default(T));
                })
                .Replay(1)
                .AutoConnect();
    }
}
