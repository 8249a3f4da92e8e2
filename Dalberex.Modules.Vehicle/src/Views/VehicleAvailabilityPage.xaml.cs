/*
 * Code-behind for a page deriving from TabbedContentPage, whose constructor only loads its
 * XAML-declared content.
 */
using Core.FE.XAM.Models.BindableBase;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views
{   
    public partial class VehicleAvailabilityPage : Core.FE.XAM.Pages.TabbedContentPage
    {
        public VehicleAvailabilityPage()
        {
            // XAML-named elements are unset until this call returns.
            InitializeComponent();
        }
    }
}
