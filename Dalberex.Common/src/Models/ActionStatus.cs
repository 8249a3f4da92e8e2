/*
 * Step states, numbered 0 to 3; None is the default value.
 */
namespace Dalberex.Common.Models
{
    public enum ActionStatus
    {
        None,
        Current,
        Completed,
        Skipped
    }
}
