/*
 * Closes the generic reactive popup page over SearchLocationAndDatesPageViewModel, with a nullable
 * result tuple holding a flag, a GpsArea and a calendar SelectionRange.
 */
using Core.FE.XAM.Pages.Reactive;
using Dalberex.Modules.Vehicle.Models.Address;
using Dalberex.Modules.Vehicle.ViewModels;
using Syncfusion.SfCalendar.XForms;

namespace Dalberex.Modules.Vehicle.Views
{
    public class SearchLocationAndDatesPageBase : ReactiveResultPopUpPage<SearchLocationAndDatesPageViewModel,
        (bool, GpsArea, SelectionRange)?>
    {
        public SearchLocationAndDatesPageBase()
        {
        }
    }
}
