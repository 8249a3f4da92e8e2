/*
 * Declares private fields referring to the page itself, its main grid and its map control.
 */
using Dalberex.Common.Controls;
using Xamarin.Forms;

namespace Dalberex.Modules.Vehicle.Views.AddVehicle
{
    public partial class ChooseCarLocation
    {
        private ChooseCarLocation ThisPage;
        private Grid MainGrid;
        private ExtMap MapControl;
    }
}
