/*
 * Contexts for choosing a repair location, numbered 0 to 2.
 */
namespace Dalberex.Modules.Vehicle.Enums
{
    public enum RepairLocationMode
    {
        FromEditMode,
        FromListCarMode,
        FromAccidentMode
    }
}
