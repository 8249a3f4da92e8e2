/*
 * Code-behind for a card control that extends StackLayout, with its XAML compiled ahead of time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace Dalberex.Modules.Vehicle.Views.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class BrowsingVehicleCard : StackLayout
    {
        #region Constructors

        public BrowsingVehicleCard()
        {
            // Builds the control's XAML content, which must happen before named child elements are
            // used.
            InitializeComponent();
        }

        #endregion
    }
}
