/*
 * Plain data holders for the vehicle module: lookup entries that extend BaseLookup with a time of
 * day or a day count, parameter bags passed when setting a location or booking dates, and result
 * shapes for similar vehicles, make and model lists, FAQ entries and reviews. None of these
 * classes holds logic beyond construction defaults. Callers fill the settable properties, while
 * SetDatesParameters and TripDurationLookup fix some values once in their constructors.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.FE.XAM.Utilities;
using Dalberex.Common.Models;
using Dalberex.Modules.Vehicle.Models.Vehicle;

namespace Dalberex.Modules.Vehicle.Models
{
    public sealed class TimeLookup : BaseLookup
    {
        /// <summary>
        /// Time is not a constructor argument, so it stays TimeSpan.Zero until a caller sets it.
        /// </summary>
        public TimeLookup(string name, string code) : base(name, code)
        {
        }

        public TimeSpan Time { get; set; }
    }

    public sealed class TripDurationLookup : BaseLookup
    {
        /// <summary>
        /// NumOfDays has no setter, so the day count given here stays fixed for the object's life.
        /// </summary>
        public TripDurationLookup(string name, string code, int numOfDays) : base(name, code)
        {
            NumOfDays = numOfDays;
        }

        public int NumOfDays { get; }
    }

    public sealed class SimilarVehicle
    {
        public string Make { get; set; }

        public string Model { get; set; }

        public int Year { get; set; }
    }

    public sealed class SetLocationParameters
    {
        /// <summary>
        /// Starts as a new instance, so callers can set its members without a null check unless
        /// they replace it with null.
        /// </summary>
        public LocationSearchCriteria LocationSearchCriteria { get; set; } = new LocationSearchCriteria();

        public bool IsCurrentLocation { get; set; }

        /// <summary>
        /// Both callbacks are null until assigned, so code that invokes them has to check for null
        /// first.
        /// </summary>
        public Func<Task> DoneAction { get; set; }

        public Func<Task> CancelAction { get; set; }
    }

    public sealed class SetDatesParameters
    {
        public Syncfusion.SfCalendar.XForms.SelectionRange BookingDatesRange { get; set; }

        public List<HighSeason> HighSeasons { get; }

        public SetDatesParameters(List<HighSeason> highSeasons)
        {
            // A null list is replaced by an empty one, so HighSeasons is never null; a non-null
            // list is kept as the same instance.
            HighSeasons = highSeasons ?? new List<HighSeason>();
        }
    }

    public sealed class MakeModels
    {
        public string MakeCode { get; set; }

        public List<Common.Models.VehicleLookupsModels.BaseModel> Models { get; set; }

        public string ModelCode { get; set; }

        public string Name { get; set; }

        public string PriceCategoryCode { get; set; }

        public List<Features.Trim> Trims { get; set; }
    }

    public sealed class QuestionAndAnswer
    {
        public string Question { get; set; }

        public string Answer { get; set; }
    }

    public sealed class VehicleReviews
    {
        public int Count { get; set; }

        public List<Common.Models.Specs.VehicleRatesAndReviews> RatesAndReviews { get; set; }
    }
}
