/*
 * Gives the driver car rating page a non-generic base type that fixes its reactive pop-up page to
 * this view model and a nullable bool result.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using Dalberex.Modules.Vehicle.ViewModels.Rating;
using Core.FE.XAM.Pages.Reactive;
using ReactiveUI;

namespace Dalberex.Modules.Vehicle.Views.Rating
{
    public class DriverRateCarPageBase : ReactiveResultPopUpPage<DriverRateCarPageViewModel, bool?>
    {
        public DriverRateCarPageBase()
        {
        }
    }
}
