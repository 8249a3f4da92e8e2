/*
 * Small, independent UI helpers: digit conversion between ASCII and a right-to-left digit set,
 * dimming of visual elements, capped rounding, command state observation, list merging, a date
 * range with change notification, equality comparers and an awaitable lazy task. The types share
 * no state; each is either a static extension holder or a small self-contained class.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reactive.Disposables;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Input;
using Xamarin.Forms;

namespace Core.FE.XAM.Utilities
{
    public static class Singleton<T> where T : new()
    {
        /// <summary>
        /// Lazy&lt;T&gt; built from a factory in its default mode creates the instance once, on the
        /// first read of Instance, even when several threads read it at the same time.
        /// </summary>
        private static readonly Lazy<T> _instance = new Lazy<T>(() => new T());

        public static T Instance => _instance.Value;
    }

    public static class NumbersHandler
    {
        /// <summary>
        /// Digit table indexed by digit value: ASCII digit d maps to the character at position d,
        /// and the reverse conversion uses the position that IndexOf finds.
        /// </summary>
        private const string EasternDigits = "٠١٢٣٤٥٦٧٨٩";

        public static string ConvertToCurrentCulture(this string value)
        {
            // Only right-to-left UI cultures convert; for other cultures, and for null or empty
            // input, the same string is returned unchanged. Non-digit characters are copied as
            // they are, so "12:30" keeps its colon.
            if (string.IsNullOrEmpty(value) || !CultureInfo.CurrentUICulture.TextInfo.IsRightToLeft)
            {
                return value;
            }

            var builder = new StringBuilder(value.Length);
            foreach (char character in value)
            {
                builder.Append(character >= '0' && character <= '9' ? EasternDigits[character - '0'] : character);
            }

            return builder.ToString();
        }

        /// <summary>
        /// Inverse of ConvertToCurrentCulture, applied whatever the culture: a character found in
        /// the table at index i becomes '0' + i, so the table's third character becomes '2'.
        /// </summary>
        public static string ConvertToInvariantCulture(this string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            var builder = new StringBuilder(value.Length);
            foreach (char character in value)
            {
                int index = EasternDigits.IndexOf(character);
                builder.Append(index >= 0 ? (char)('0' + index) : character);
            }

            return builder.ToString();
        }
    }

    public static class VisualElementUtilities
    {
        public const double INACTIVE_OPACITY = 0.5;

        /// <summary>
        /// Dims rather than hides: the element stays laid out and visible at inactiveOpacity (0.5
        /// by default) and ignores touches while inactive. A null element is ignored.
        /// </summary>
        public static void ToggleVisibility(this VisualElement element, bool active, double inactiveOpacity = INACTIVE_OPACITY)
        {
            if (element == null)
            {
                return;
            }

            element.Opacity = active ? 1 : inactiveOpacity;
            element.InputTransparent = !active;
        }
    }

    public static class MathUtilities
    {
        public static float Ceiling(this float value, float max) => (float)Ceiling((double)value, max);

        /// <summary>
        /// Rounds up to one decimal place and then caps at max. For example, 2.31 becomes 24 / 10 =
        /// 2.4, and 4.95 with max 4.5 becomes 5.0 and is capped to 4.5.
        /// </summary>
        public static double Ceiling(this double value, double max) => Math.Min(Math.Ceiling(value * 10) / 10, max);

        /// <summary>
        /// Integers only get the cap, with no rounding step.
        /// </summary>
        public static int Ceiling(this int value, int max) => Math.Min(value, max);
    }

    public static class CommandUtilities
    {
        /// <summary>
        /// Pushes the command's current CanExecute(null) state to onChanged at once and again on
        /// each CanExecuteChanged. Disposing the result removes that same local handler. A null
        /// command yields an empty disposable, and onChanged is then never called.
        /// </summary>
        public static IDisposable WhenCanExecuteChanged(ICommand command, Action<bool> onChanged)
        {
            if (command == null)
            {
                return Disposable.Empty;
            }

            void Handler(object sender, System.EventArgs args) => onChanged(command.CanExecute(null));
            command.CanExecuteChanged += Handler;
            onChanged(command.CanExecute(null));
            return Disposable.Create(() => command.CanExecuteChanged -= Handler);
        }
    }

    public static class StringUtilities
    {
        /// <summary>
        /// Null, empty and whitespace parts are dropped before joining, so Join(", ", "a", null, "
        /// ", "b") gives "a, b". A null array gives an empty string.
        /// </summary>
        public static string Join(string separator, params string[] parts) =>
            string.Join(separator, (parts ?? Array.Empty<string>()).Where(part => !string.IsNullOrWhiteSpace(part)));
    }

    public static class CollectionHandler
    {
        /// <summary>
        /// An oldList that is already a List&lt;T&gt; is changed in place and returned; any other
        /// IList is copied first. Each incoming item replaces the first entry that sameItem
        /// matches, otherwise it is appended. Existing positions keep their order and new items
        /// follow in incoming order. When two incoming items match each other, only the later one
        /// remains.
        /// </summary>
        public static List<T> UpdateMergedList<T>(IList<T> oldList, IEnumerable<T> newList, Func<T, T, bool> sameItem)
        {
            List<T> result = oldList as List<T> ?? new List<T>(oldList ?? Enumerable.Empty<T>());
            List<T> incoming = newList?.ToList() ?? new List<T>();

            foreach (T item in incoming)
            {
                int index = result.FindIndex(old => sameItem(old, item));
                if (index >= 0)
                {
                    result[index] = item;
                }
                else
                {
                    result.Add(item);
                }
            }

            return result;
        }
    }

    public class SelectionRange : INotifyPropertyChanged
    {
        private DateTime _startDate;
        private DateTime _endDate;

        public SelectionRange()
        {
        }

        public SelectionRange(DateTime startDate, DateTime endDate)
        {
            _startDate = startDate;
            _endDate = endDate;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public DateTime StartDate
        {
            get => _startDate;
            set => Set(ref _startDate, value);
        }

        public DateTime EndDate
        {
            get => _endDate;
            set => Set(ref _endDate, value);
        }

        /// <summary>
        /// Inclusive at both ends: a range contains itself, and null is never contained.
        /// </summary>
        public bool Contains(SelectionRange other) => other != null && StartDate <= other.StartDate && EndDate >= other.EndDate;

        /// <summary>
        /// A null argument returns this same instance. Otherwise it returns a new range from the
        /// earlier start to the later end, which also spans any gap, so 1–3 joined with 5–7 gives
        /// 1–7.
        /// </summary>
        public SelectionRange Union(SelectionRange other) =>
            other == null ? this : new SelectionRange(StartDate < other.StartDate ? StartDate : other.StartDate, EndDate > other.EndDate ? EndDate : other.EndDate);

        /// <summary>
        /// Raises PropertyChanged with the calling property's name only when the value really
        /// changes. The constructor writes the fields directly and raises nothing.
        /// </summary>
        private void Set(ref DateTime field, DateTime value, [CallerMemberName] string propertyName = null)
        {
            if (field != value)
            {
                field = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}

namespace Core.FE.XAM.Utilities.Comparers
{
    public sealed class EmptyStringEqualityComparer : IEqualityComparer<string>
    {
        public static EmptyStringEqualityComparer Instance { get; } = new EmptyStringEqualityComparer();

        /// <summary>
        /// Null and empty strings are equal to each other and both hash to 0. Whitespace-only
        /// strings are not treated as empty.
        /// </summary>
        public bool Equals(string x, string y) => string.IsNullOrEmpty(x) ? string.IsNullOrEmpty(y) : x == y;

        public int GetHashCode(string obj) => string.IsNullOrEmpty(obj) ? 0 : obj.GetHashCode();
    }

    public sealed class GenericEqualityComparer<T> : IEqualityComparer<T>
    {
        private readonly Func<T, T, bool> _equals;
        private readonly Func<T, int> _hash;

        public GenericEqualityComparer(Func<T, T, bool> equals, Func<T, int> hash = null)
        {
            _equals = equals;
            _hash = hash;
        }

        public bool Equals(T x, T y)
        {
            // Nulls are settled here, so the equality delegate only ever sees two non-null values.
            if (x == null || y == null)
            {
                return x == null && y == null;
            }

            return _equals(x, y);
        }

        /// <summary>
        /// Without a hash delegate every value hashes to 0, which stays consistent with any
        /// equality delegate.
        /// </summary>
        public int GetHashCode(T obj) => obj == null ? 0 : _hash?.Invoke(obj) ?? 0;
    }
}

namespace Core.FE.XAM.Utilities
{
    /// <summary>
    /// The factory runs once, on the first read of Value or the first await. Every later await
    /// shares the same task, including a faulted one.
    /// </summary>
    public sealed class AsyncLazy<T> : Lazy<System.Threading.Tasks.Task<T>>
    {
        public AsyncLazy(Func<System.Threading.Tasks.Task<T>> factory) : base(factory)
        {
        }

        public System.Runtime.CompilerServices.TaskAwaiter<T> GetAwaiter() => Value.GetAwaiter();
    }
}
