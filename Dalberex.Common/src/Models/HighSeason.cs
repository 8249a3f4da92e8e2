/*
 * Models a high-season period with a duration and with start and end dates that arrive from JSON
 * as strings. ReactiveUI pipelines parse those strings into DateTime properties. The parsed
 * properties are left out of serialization and recomputed whenever a string changes.
 */
using System;
using System.Reactive.Linq;
using ReactiveUI.Fody.Helpers;
using ReactiveUI;
using Newtonsoft.Json;
using Core.FE.XAM.Enums;
using Core.FE.XAM.Utilities;

namespace Dalberex.Common.Models
{
    public sealed class HighSeason : ReactiveObject
    {
        [Reactive, JsonProperty("duration")]
        public int Duration { get; set; }

        #region start_date
        [Reactive, JsonProperty("start_date")]
        public string? StartDateString { get; set; }

        [ObservableAsProperty, JsonIgnore]
        public DateTime StartDate { get; }
        #endregion start_date

        #region end_date
        [Reactive, JsonProperty("end_date")]
        public string? EndDateString { get; set; }

        [ObservableAsProperty, JsonIgnore]
        public DateTime EndDate { get; }
        #endregion end_date

        #region Constructors
        public HighSeason()
        {
            StartDateString = null;
            EndDateString = null;

            // WhenAnyValue emits the current value on subscription, so StartDate is set during
            // construction. A null or blank string gives DateTime.MinValue. Any other string is
            // parsed by DateTimeHandler from the date format.
            this.WhenAnyValue(vm => vm.StartDateString)
                .Select(startDateString => !string.IsNullOrWhiteSpace(startDateString) ? new DateTimeHandler(startDateString, sourceFormat: DateFormat.Date, destinationFormat: DateFormat.DateTime).Date : DateTime.MinValue)
                .ToPropertyEx(this, vm => vm.StartDate, DateTime.MinValue);

            // A blank end string gives DateTime.MaxValue, so a season with both strings unset
            // spans every possible date.
            this.WhenAnyValue(vm => vm.EndDateString)
                .Select(endDateString => !string.IsNullOrWhiteSpace(endDateString) ? new DateTimeHandler(endDateString, sourceFormat: DateFormat.Date, destinationFormat: DateFormat.DateTime).Date : DateTime.MaxValue)
                .ToPropertyEx(this, vm => vm.EndDate, DateTime.MaxValue);
        }
        #endregion Constructors
    }
}
