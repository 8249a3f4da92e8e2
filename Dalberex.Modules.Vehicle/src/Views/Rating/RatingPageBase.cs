/*
 * Popup page base tying the rating view model to a nullable boolean result.
 */
namespace Dalberex.Modules.Vehicle.Views.Rating
{
    public class RatingPageBase : Core.FE.XAM.Pages.Reactive.ReactiveResultPopUpPage<Dalberex.Modules.Vehicle.ViewModels.Rating.RatingPageViewModel,  bool?>
    {
        public RatingPageBase()
        {
        }
    }
}
