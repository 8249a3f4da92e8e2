/*
 * Extension helpers for dictionaries, commands, exceptions, tasks, collections, values and times.
 * Several of them treat a null receiver as empty instead of throwing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Core.FE.XAM.Utilities;
using Prism.Navigation;
using Prism.Services;

namespace Core.FE.XAM.Extensions
{
    public static class DictionaryExtensions
    {
        /// <summary>
        /// Nested key/value sequences become dotted keys, so {a: {b: 1}} yields a.b = 1; a later
        /// duplicate key overwrites an earlier one.
        /// </summary>
        public static Dictionary<string, object> Flatten(this IDictionary<string, object> properties)
        {
            var result = new Dictionary<string, object>();
            Flatten(properties, null, result);
            return result;
        }

        public static INavigationParameters ToNavigationParameters(this IDictionary<string, object> values)
        {
            var parameters = new NavigationParameters();
            // A null dictionary yields empty parameters.
            foreach (var pair in values ?? new Dictionary<string, object>())
            {
                parameters.Add(pair.Key, pair.Value);
            }

            return parameters;
        }

        /// <summary>
        /// String values are boxed to object and passed through the object overload.
        /// </summary>
        public static INavigationParameters ToNavigationParameters(this IDictionary<string, string> values) =>
            (values ?? new Dictionary<string, string>()).ToDictionary(pair => pair.Key, pair => (object)pair.Value).ToNavigationParameters();

        private static void Flatten(IEnumerable<KeyValuePair<string, object>> properties, string prefix, IDictionary<string, object> result)
        {
            foreach (var pair in properties ?? Enumerable.Empty<KeyValuePair<string, object>>())
            {
                string key = prefix == null ? pair.Key : prefix + "." + pair.Key;
                // Only values implementing IEnumerable<KeyValuePair<string, object>>, such as
                // Dictionary<string, object>, are recursed into; a Dictionary<string, string> is
                // stored as a leaf because the struct pair type has no variance.
                if (pair.Value is IEnumerable<KeyValuePair<string, object>> nested)
                {
                    Flatten(nested, key, result);
                }
                else
                {
                    result[key] = pair.Value;
                }
            }
        }
    }

    public static class CommandExtensions
    {
        /// <summary>
        /// Returns whether the command ran; a null command or a false CanExecute skips execution.
        /// </summary>
        public static bool TryExecuteCommand(this ICommand command, object parameter = null)
        {
            if (command != null && command.CanExecute(parameter))
            {
                command.Execute(parameter);
                return true;
            }

            return false;
        }
    }

    public static class ExceptionExtensions
    {
        public static void Handle(this Exception exception, INavigationService navigationService, IPageDialogService pageDialogService) =>
            ExceptionsHandler.Handle(exception, navigationService, pageDialogService);
    }

    public static class TaskExtensions
    {
        /// <summary>
        /// Fire-and-forget: onCompleted runs only after success, an exception from the task or from
        /// onCompleted goes to onException, and with no onException the exception is swallowed.
        /// </summary>
        public static async void Await(this Task task, Action<Exception> onException = null, Action onCompleted = null)
        {
            try
            {
                await task;
                onCompleted?.Invoke();
            }
            catch (Exception exception)
            {
                onException?.Invoke(exception);
            }
        }
    }

    public static class CollectionExtensions
    {
        /// <summary>
        /// Multiset comparison that counts the items of first and then decrements them per item of
        /// second, so [1,1,2] vs [1,2,1] is true and [1,1,2] vs [1,2,2] fails at the second 2;
        /// nulls are counted apart because Dictionary keys cannot be null.
        /// </summary>
        public static bool IsOrderIndependentEqualTo<T>(this IEnumerable<T> first, IEnumerable<T> second)
        {
            if (first == null || second == null)
            {
                // Two nulls are equal; a single null is not.
                return first == null && second == null;
            }

            var counts = new Dictionary<T, int>();
            int nulls = 0;
            foreach (T item in first)
            {
                if (item == null)
                {
                    nulls++;
                }
                else
                {
                    counts[item] = counts.TryGetValue(item, out int count) ? count + 1 : 1;
                }
            }

            foreach (T item in second)
            {
                if (item == null)
                {
                    nulls--;
                }
                else if (counts.TryGetValue(item, out int count) && count > 0)
                {
                    counts[item] = count - 1;
                }
                else
                {
                    return false;
                }
            }

            // A leftover positive count means first had extra items.
            return nulls == 0 && counts.Values.All(count => count == 0);
        }

        /// <summary>
        /// Sums item hashes with wraparound so order does not matter, consistent with
        /// IsOrderIndependentEqualTo; nulls add 0.
        /// </summary>
        public static int GetOrderIndependentHashCode<T>(this IEnumerable<T> source) =>
            source == null ? 0 : source.Aggregate(0, (hash, item) => unchecked(hash + (item?.GetHashCode() ?? 0)));

        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> source) =>
            new ObservableCollection<T>(source ?? Enumerable.Empty<T>());

        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (T item in source ?? Enumerable.Empty<T>())
            {
                action(item);
            }
        }
    }

    public static class ValueExtensions
    {
        /// <summary>
        /// Null and zero both give false.
        /// </summary>
        public static bool HasNonZeroValue(this decimal? value) => value.HasValue && value.Value != 0;

        /// <summary>
        /// Clamps 12 between 1 and 10 to 10; if min exceeds max, the min test wins for values below
        /// min.
        /// </summary>
        public static T Clamp<T>(this T value, T min, T max) where T : IComparable<T> =>
            value.CompareTo(min) < 0 ? min : value.CompareTo(max) > 0 ? max : value;

        /// <summary>
        /// Rounds up to the next multiple of interval counted in ticks from DateTime.MinValue, so
        /// 10:07 with 15 minutes gives 10:15 and 10:15 stays; a zero or negative interval returns
        /// the date unchanged.
        /// </summary>
        public static DateTime RoundUp(this DateTime date, TimeSpan interval) =>
            interval <= TimeSpan.Zero ? date : new DateTime((date.Ticks + interval.Ticks - 1) / interval.Ticks * interval.Ticks, date.Kind);

        /// <summary>
        /// Enum.IsDefined checks for an exact member, so a flag combination not declared as a
        /// member returns defaultValue.
        /// </summary>
        public static TEnum ConvertToEnum<TEnum>(this int value, TEnum defaultValue = default) where TEnum : struct, Enum =>
            Enum.IsDefined(typeof(TEnum), value) ? (TEnum)Enum.ToObject(typeof(TEnum), value) : defaultValue;

        /// <summary>
        /// Returns (false, null) unless the boxed value is exactly TValue; a boxed int requested as
        /// long fails.
        /// </summary>
        public static (bool Success, TValue? Value) TryGetValueType<TValue>(this object value) where TValue : struct =>
            value is TValue typed ? (true, typed) : (false, null);
    }

    public static class TimeExtensions
    {
        public static TimeSpan Max(this TimeSpan value, TimeSpan other) => value >= other ? value : other;

        public static TimeSpan Min(this TimeSpan value, TimeSpan other) => value <= other ? value : other;

        /// <summary>
        /// Midnight of the date plus time, so a span longer than a day moves into the following
        /// day.
        /// </summary>
        public static DateTime ChangeTime(this DateTime value, TimeSpan time) => value.Date.Add(time);
    }
}
