using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.FE.XAM.Utilities;
using Dalberex.Common.Models;
using Dalberex.Modules.Vehicle.Models.Vehicle;

namespace Dalberex.Modules.Vehicle.Models
{
    public sealed class TimeLookup
    {
        public int Code { get; set; }

        public TimeSpan Time { get; set; }
    }

    public sealed class TripDurationLookup
    {
        public int Code { get; set; }

        public int NumOfDays { get; set; }
    }

    public sealed class SimilarVehicle
    {
        public string Make { get; set; }

        public string Model { get; set; }

        public int Year { get; set; }
    }

    public sealed class SetLocationParameters
    {
        public LocationSearchCriteria LocationSearchCriteria { get; set; } = new LocationSearchCriteria();

        public bool IsCurrentLocation { get; set; }

        public Func<Task> DoneAction { get; set; }

        public Func<Task> CancelAction { get; set; }
    }

    public sealed class SetDatesParameters
    {
        public SelectionRange BookingDatesRange { get; set; }

        public List<HighSeason> HighSeasons { get; }

        public SetDatesParameters(List<HighSeason> highSeasons)
        {
            HighSeasons = highSeasons ?? new List<HighSeason>();
        }
    }

    public sealed class MakeModels
    {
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
