/*
 * Exposes one read-only command for toggling a favorite.
 */
using System.Windows.Input;

namespace Dalberex.Modules.Vehicle.Interfaces
{
    public interface IToggleFavoriteCommander
    {
        ICommand ToggleFavoriteCommand { get; }
    }
}
