/*
 * Creates the region view and loads its XAML-defined layout when it is constructed.
 */
using System;
using Dalberex.Modules.Vehicle.ViewModels.Region;
using Prism.Navigation;
using Syncfusion.SfCalendar.XForms;
using Xamarin.CommunityToolkit.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.Regions
{
    public sealed partial class SetDatesRegion : ContentView, IDestructible, IDisposable
    {
        public SetDatesRegion()
        {
            // Named XAML elements stay null until this call runs, so any setup that uses them must
            // come after it.
            InitializeComponent();
        }

    }
}
