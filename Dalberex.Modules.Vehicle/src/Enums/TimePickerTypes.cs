/*
 * Which time picker is meant: StartTime 0 or EndTime 1.
 */
namespace Dalberex.Modules.Vehicle.Enums
{
    public enum TimePickerTypes
    {
        StartTime = 0,
        EndTime   = 1
    }
}
