/*
 * Rx helpers: filters that keep true or non-null values, and a WhenAnyValue that pairs one watched
 * property with a second value read at each change.
 */
using System;
using System.Linq.Expressions;
using System.Reactive.Linq;
using ReactiveUI;

namespace Dalberex.Views
{
    public static class ObservableExtensions
    {
        public static IObservable<bool> WhereTrue(this IObservable<bool> source) => source.Where(value => value);

        public static IObservable<T> WhereTrue<T>(this IObservable<T> source) where T : class => source.Where(value => value != null);

        public static IObservable<(T1, T2)> WhenAnyValue<TSender, T1, T2>(this TSender sender, Expression<Func<TSender, T1>> property1, Expression<Func<TSender, T2>> selector)
        {
            var select = selector.Compile();
            // Only property1 is watched; the selector runs again on each change, so a change to
            // its value alone emits nothing.
            return WhenAnyMixin.WhenAnyValue(sender, property1).Select(value => (value, select(sender)));
        }
    }
}
