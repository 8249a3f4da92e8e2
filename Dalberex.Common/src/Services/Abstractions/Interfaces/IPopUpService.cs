/*
 * Shows a pop-up at a Prism route with optional parameters and awaits a typed result;
 * DismissActionKey exposes a key.
 */
using Prism.Navigation;
using System.Threading.Tasks;

namespace Dalberex.Common.Services.Abstractions.Interfaces
{
    public interface IPopUpService
    {
        string DismissActionKey { get; }
        Task<T> ShowResultPopUpAsync<T>(string route, INavigationParameters navigationParameters = null);
    }
}
