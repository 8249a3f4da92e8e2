/*
 * Converts between DateTime values and strings through a table of named patterns keyed by
 * DateFormat, and offers static helpers for time spans, day ranges, overlap checks and range
 * merging. Every public constructor funnels into one private constructor that stores the date, the
 * pattern and whether the pattern is a machine format. Value renders with the invariant culture.
 * Localized renders with the current culture and replaces machine formats with a readable display
 * pattern. A default DateTime means no date throughout: failed parsing returns default, and Value
 * and Localized then return null.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Core.FE.XAM.Enums;

namespace Core.FE.XAM.Utilities
{
    public class DateTimeHandler
    {
        /// <summary>
        /// Used by Localized in place of any machine format, so a time of 14:05 appears as 02:05 PM
        /// next to the day, short month name and year.
        /// </summary>
        private const string DisplayFormat = "dd MMM yyyy, hh:mm tt";

        /// <summary>
        /// Many enum members share one pattern. A member missing from this table is not an error,
        /// because Format falls back to the Iso pattern.
        /// </summary>
        private static readonly Dictionary<DateFormat, string> _formats = new Dictionary<DateFormat, string>
        {
            [DateFormat.Iso] = "yyyy-MM-ddTHH:mm:ss",
            [DateFormat.ISO_8601] = "yyyy-MM-ddTHH:mm:ss",
            [DateFormat.StandardIso] = "yyyy-MM-ddTHH:mm:ss",
            [DateFormat.Server] = "yyyy-MM-ddTHH:mm:ss",
            [DateFormat.ServerFormat] = "yyyy-MM-ddTHH:mm:ss",
            [DateFormat.ApiDateTimeFormat] = "yyyy-MM-ddTHH:mm:ss",
            [DateFormat.Submit] = "yyyy-MM-ddTHH:mm:ss",
            [DateFormat.RFC_3501] = "yyyy-MM-ddTHH:mm:ss",
            [DateFormat.InvariantDateTimeSeconds] = "yyyy-MM-ddTHH:mm:ss",
            [DateFormat.FromServerToDate] = "yyyy-MM-ddTHH:mm:ss",
            [DateFormat.Unformatted] = "yyyy-MM-ddTHH:mm:ss",
            [DateFormat.FullUTC] = "yyyy-MM-ddTHH:mm:ss.fffZ",
            [DateFormat.Universal] = "yyyy-MM-ddTHH:mm:ss.fffZ",
            [DateFormat.ServerUniversal] = "yyyy-MM-ddTHH:mm:ss.fffZ",
            [DateFormat.Timestamp] = "yyyyMMddHHmmssfff",
            [DateFormat.IsoBasic] = "yyyy-MM-dd",
            [DateFormat.DateOnly] = "yyyy-MM-dd",
            [DateFormat.dateOnly] = "yyyy-MM-dd",
            [DateFormat.DateOnlyApi] = "yyyy-MM-dd",
            [DateFormat.DataFormat] = "yyyy-MM-dd",
            [DateFormat.YearMonthDay] = "yyyy-MM-dd",
            [DateFormat.Date] = "dd/MM/yyyy",
            [DateFormat.DD_MM_YYYY] = "dd/MM/yyyy",
            [DateFormat.DayMonthYear] = "dd/MM/yyyy",
            [DateFormat.Formatted] = "dd/MM/yyyy",
            [DateFormat.Profile] = "dd/MM/yyyy",
            [DateFormat.VerificationDateFormat] = "dd/MM/yyyy",
            [DateFormat.FullSlash] = "dd/MM/yyyy",
            [DateFormat.LocalDate] = "dd/MM/yyyy",
            [DateFormat.Minimum] = "d/M/yyyy",
            [DateFormat.HijriNormal] = "dd MMMM yyyy",
            [DateFormat.MangoDate] = "dd MMM yyyy",
            [DateFormat.mmddyyyy] = "MM/dd/yyyy",
            [DateFormat.mmddyyyy_From_DatePicker] = "MM/dd/yyyy",
            [DateFormat.mmddyyyy_From_Server] = "MM/dd/yyyy",
            [DateFormat.MonthDateYearTime] = "MM/dd/yyyy hh:mm tt",
            [DateFormat.Time] = "hh:mm tt",
            [DateFormat.ShortTime] = "h:mm tt",
            [DateFormat.hhmmtt] = "hh:mm tt",
            [DateFormat.Hour12_h_mm_space_a] = "h:mm tt",
            [DateFormat.HourTimeFormat] = "HH:mm",
            [DateFormat.MinutesConst] = "mm",
            [DateFormat.DateTime] = "dd/MM/yyyy hh:mm tt",
            [DateFormat.DateTimeFormat] = "dd/MM/yyyy hh:mm tt",
            [DateFormat.DateTimeFull] = "dddd dd/MM/yyyy hh:mm tt",
            [DateFormat.FullDateTime] = "yyyy-MM-ddTHH:mm:ss",
            [DateFormat.Ticks12] = "dd/MM/yyyy hh:mm tt",
            [DateFormat.DateTimeShort_H] = "dd MMM, HH:mm",
            [DateFormat.DateTimeShort_ddd_h] = "ddd dd MMM, h:mm tt",
            [DateFormat.FullDateAndDayName] = "dddd, dd MMMM yyyy",
            [DateFormat.FullDayOfTheWeek] = "dddd",
            [DateFormat.LongM_MMMM_d_space_hmm_a] = "MMMM d h:mm tt",
            [DateFormat.YearLong_MMMM_d_dddd_space_hmm_a_ss] = "yyyy MMMM d dddd h:mm:ss tt",
            [DateFormat.MonthYear] = "MMMM yyyy",
            [DateFormat.MonthFormat] = "MMMM",
            [DateFormat.MonthDayTwoDigit] = "MMM dd",
            [DateFormat.UtilityMonthDayFormat] = "MMM d",
            [DateFormat.Custom] = "yyyy-MM-ddTHH:mm:ss"
        };

        /// <summary>
        /// Formats meant for exchange with other systems. Localized never shows them to the user
        /// and uses DisplayFormat instead; every other format, and any custom pattern, is shown as
        /// written.
        /// </summary>
        private static readonly HashSet<DateFormat> _machineFormats = new HashSet<DateFormat>
        {
            DateFormat.Iso, DateFormat.ISO_8601, DateFormat.StandardIso, DateFormat.Server, DateFormat.ServerFormat, DateFormat.ApiDateTimeFormat,
            DateFormat.Submit, DateFormat.RFC_3501, DateFormat.InvariantDateTimeSeconds, DateFormat.FromServerToDate, DateFormat.Unformatted,
            DateFormat.FullUTC, DateFormat.Universal, DateFormat.ServerUniversal, DateFormat.Timestamp, DateFormat.FullDateTime, DateFormat.Custom
        };

        private readonly string _format;
        private readonly bool _isMachineFormat;

        /// <summary>
        /// The machine flag comes from the target format, so choosing Server here makes Localized
        /// use DisplayFormat.
        /// </summary>
        public DateTimeHandler(DateTime date, DateFormat targetFormat = DateFormat.Iso)
            : this(date, Format(targetFormat), _machineFormats.Contains(targetFormat))
        {
        }

        /// <summary>
        /// A null date becomes default, so Value and Localized both return null instead of failing.
        /// </summary>
        public DateTimeHandler(DateTime? date, DateFormat targetFormat = DateFormat.Iso)
            : this(date ?? default, targetFormat)
        {
        }

        /// <summary>
        /// A custom pattern is never treated as a machine format, so Localized renders it unchanged
        /// with the current culture.
        /// </summary>
        public DateTimeHandler(DateTime date, string customFormat)
            : this(date, customFormat, false)
        {
        }

        /// <summary>
        /// Parses with the source format and renders with the destination format. With the
        /// defaults, an ISO string is shown as "dd/MM/yyyy hh:mm tt". Unparseable input leaves Date
        /// at default, so Value is null.
        /// </summary>
        public DateTimeHandler(string value, DateFormat sourceFormat = DateFormat.Iso, DateFormat destinationFormat = DateFormat.DateTime)
            : this(Parse(value, sourceFormat), Format(destinationFormat), _machineFormats.Contains(destinationFormat))
        {
        }

        private DateTimeHandler(DateTime date, string format, bool isMachineFormat)
        {
            Date = date;
            _format = format;
            _isMachineFormat = isMachineFormat;
        }

        /// <summary>
        /// ZeroStart includes the start day in RangeToListDateTime; OneStart skips it.
        /// </summary>
        public enum DaysRangeType
        {
            ZeroStart,
            OneStart
        }

        public DateTime Date { get; }

        /// <summary>
        /// The invariant culture keeps digits and month names stable for storage and transmission,
        /// whatever the device language.
        /// </summary>
        public string Value => Date == default ? null : Date.ToString(_format, CultureInfo.InvariantCulture);

        /// <summary>
        /// Applies the current culture first, then passes the text through ConvertToCurrentCulture.
        /// </summary>
        public string Localized =>
            Date == default ? null : Date.ToString(_isMachineFormat ? DisplayFormat : _format, CultureInfo.CurrentCulture).ConvertToCurrentCulture();

        public override string ToString() => Value;

        public static TimeSpan? ToTimeSpan(string value, DateFormat format)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return null;
            }

            // A plain time such as "14:30" parses directly. Something like "02:30 PM" fails here,
            // falls through to Parse with the given pattern (for example "hh:mm tt") and yields
            // the time of day 14:30.
            if (TimeSpan.TryParse(value.ConvertToInvariantCulture(), CultureInfo.InvariantCulture, out TimeSpan timeSpan))
            {
                return timeSpan;
            }

            DateTime date = Parse(value, format);
            // A value that cannot be parsed gives a default date and so returns null rather than a
            // zero TimeSpan.
            return date == default ? null : date.TimeOfDay;
        }

        /// <summary>
        /// The days component is not part of the pattern, so 1 day 2 hours renders as "02:00:00".
        /// </summary>
        public static string FromTimeSpan(TimeSpan timeSpan) => timeSpan.ToString(@"hh\:mm\:ss", CultureInfo.InvariantCulture);

        /// <summary>
        /// Strict comparisons mean ranges that only touch do not count: one ending at 10:00 and
        /// another starting at 10:00 do not intersect.
        /// </summary>
        public static bool IsIntersected(DateTime firstStart, DateTime firstEnd, DateTime secondStart, DateTime secondEnd) =>
            firstStart < secondEnd && secondStart < firstEnd;

        /// <summary>
        /// Works on date parts only and is lazy, so it runs when enumerated. From the 1st to the
        /// 3rd, ZeroStart yields the 1st, 2nd and 3rd, and OneStart yields the 2nd and 3rd. If to
        /// is before from, days is negative and nothing is yielded.
        /// </summary>
        public static IEnumerable<DateTime> RangeToListDateTime(DateTime from, DateTime to, DaysRangeType type = DaysRangeType.ZeroStart)
        {
            int days = (to.Date - from.Date).Days;
            for (int offset = type == DaysRangeType.ZeroStart ? 0 : 1; offset <= days; offset++)
            {
                yield return from.Date.AddDays(offset);
            }
        }

        /// <summary>
        /// Rounds partial days up and never returns less than 1: 25 hours gives 2, and zero or
        /// negative spans give 1.
        /// </summary>
        public static int GetDaysCount(DateTime from, DateTime to) => Math.Max(1, (int)Math.Ceiling((to - from).TotalDays));

        /// <summary>
        /// Sorts by start, then folds each range into the last merged one when it starts no later
        /// than the day after that range's end. A range ending on the 5th and one starting on the
        /// 6th therefore become one range. A null list yields an empty result.
        /// </summary>
        public static IEnumerable<SelectionRange> UnionSelectionRanges(List<SelectionRange> ranges)
        {
            var merged = new List<SelectionRange>();
            foreach (SelectionRange range in (ranges ?? new List<SelectionRange>()).OrderBy(r => r.StartDate))
            {
                SelectionRange last = merged.LastOrDefault();
                if (last != null && range.StartDate <= last.EndDate.AddDays(1))
                {
                    merged[merged.Count - 1] = last.Union(range);
                }
                else
                {
                    // Adds a new SelectionRange built from the start and end dates, so the merged
                    // list does not hold the input objects as separate entries.
                    merged.Add(new SelectionRange(range.StartDate, range.EndDate));
                }
            }

            return merged;
        }

        /// <summary>
        /// Returns the days missing between the earliest and latest input day. Times are dropped
        /// and duplicates collapse in the set, so inputs on the 1st, 3rd and 5th yield the 2nd and
        /// 4th.
        /// </summary>
        public static IEnumerable<DateTime> DifferenceBetweenTwoDateTimeList(List<DateTime> dates)
        {
            if (dates == null || dates.Count == 0)
            {
                return Enumerable.Empty<DateTime>();
            }

            var present = new HashSet<DateTime>(dates.Select(date => date.Date));
            DateTime first = present.Min();
            DateTime last = present.Max();
            return RangeToListDateTime(first, last, DaysRangeType.ZeroStart).Where(date => !present.Contains(date));
        }

        /// <summary>
        /// An unknown format uses the Iso pattern, both for rendering and for exact parsing.
        /// </summary>
        private static string Format(DateFormat format) => _formats.TryGetValue(format, out string value) ? value : _formats[DateFormat.Iso];

        /// <summary>
        /// Tries three parses in order: an exact match with the source pattern, a general invariant
        /// parse, then a general current-culture parse. If all of them fail, the result is default.
        /// </summary>
        private static DateTime Parse(string value, DateFormat sourceFormat)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return default;
            }

            string invariant = value.ConvertToInvariantCulture();
            if (DateTime.TryParseExact(invariant, Format(sourceFormat), CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out DateTime exact))
            {
                return exact;
            }

            // RoundtripKind keeps a trailing Z or offset meaningful, and a UTC result is converted
            // to local time so it matches dates parsed by the other branches.
            if (DateTime.TryParse(invariant, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces | DateTimeStyles.RoundtripKind, out DateTime parsed))
            {
                return parsed.Kind == DateTimeKind.Utc ? parsed.ToLocalTime() : parsed;
            }

            return DateTime.TryParse(invariant, CultureInfo.CurrentCulture, DateTimeStyles.AllowWhiteSpaces, out parsed) ? parsed : default;
        }
    }
}
