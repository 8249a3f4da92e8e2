/*
 * A view model contract exposing a bonus percentage and an upper trip duration bound in days.
 */
namespace Dalberex.Modules.Vehicle.Interfaces
{
    public interface IBonusViewModel
    {
        double BonusExtraPercentage { get; set; }
        int UpperBoundTripDurationForBonusInDays { get; set; }
    }
}
