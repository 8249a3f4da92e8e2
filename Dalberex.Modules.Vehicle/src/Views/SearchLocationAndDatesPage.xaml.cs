/*
 * Code-behind for a compiled XAML page that builds its controls and exposes an async callback
 * receiving an optional GPS status, area and date range.
 */
using System;
using System.Reactive;
using System.Threading.Tasks;
using Core.FE.XAM.Pages;
using Core.FE.XAM.Pages.Abstractions.Interfaces;
using Dalberex.Modules.Vehicle.Models.Address;
using Syncfusion.SfCalendar.XForms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class SearchLocationAndDatesPage
        : SearchLocationAndDatesPageBase, IResultPageViewModel<(bool GpsStatus, GpsArea GpsArea, SelectionRange BookingTimespanSelection)?>
    {
        public SearchLocationAndDatesPage()
        {
            // Builds the XAML-declared controls, so it must run before they are used.
            InitializeComponent();
        }

        /// <summary>
        /// The tuple is nullable, so the callback may receive null instead of a selection.
        /// </summary>
        public Func<(bool GpsStatus, GpsArea GpsArea, SelectionRange BookingTimespanSelection)?, Task> DismissAction { get; set; }
    }
}
