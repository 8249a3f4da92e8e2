/*
 * Defines a popup page base typed to PickupLocationPopupViewModel and a nullable bool result, with
 * no members beyond its generic base.
 */
using System.Reactive.Linq;
using Core.FE.XAM.Pages.Reactive;
using Dalberex.Modules.Vehicle.ViewModels.Booking.DriverBooking.Popups;
using Prism.Navigation;
using Rg.Plugins.Popup.Pages;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.Booking.DriverBooking.Popups {
	public class PickupLocationPopupBase : ReactiveResultPopUpPage<PickupLocationPopupViewModel, bool?> {
		/// <summary>
		/// Sets nothing itself, so the implicit base constructor does all setup.
		/// </summary>
		public PickupLocationPopupBase() {
		}
	}
}
