/*
 * Exposes a read-only IsGuest flag for any object that holds guest state.
 */
namespace Dalberex.Common.Interfaces
{
    public interface IIsGuestHolder
    {
        bool IsGuest { get; }
    }
}
