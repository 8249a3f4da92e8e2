/*
 * Declares a XAML-compiled popup page that inherits its popup behavior from PopupPage through an
 * empty base class.
 */
using Dalberex.Modules.Vehicle.ViewModels.BrowseVehicle.Popups;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.BrowseVehicle.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class PickModelYearPopUp : PickModelYearPopUpBase
    {

    }

    /// <summary>
    /// Adds no members, so the page behaves exactly as PopupPage does.
    /// </summary>
    public class PickModelYearPopUpBase : Rg.Plugins.Popup.Pages.PopupPage
    {
    }
}
