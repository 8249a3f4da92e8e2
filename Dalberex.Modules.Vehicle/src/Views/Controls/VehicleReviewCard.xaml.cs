/*
 * A card control built on Grid, with its layout declared in XAML that is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class VehicleReviewCard : Grid
    {
        public VehicleReviewCard()
        {
            // Builds the XAML-declared children; without this call the card renders as an empty
            // grid.
            InitializeComponent();
        }
    }
}
