/*
 * Defines a popup page whose constructor only loads the layout declared in its XAML.
 */
namespace Dalberex.Modules.Vehicle.Views.Booking.DriverBooking.Popups
{
	public sealed partial class CannotDeliverToLocationPopup : global::Rg.Plugins.Popup.Pages.PopupPage
	{
		public CannotDeliverToLocationPopup()
		{
			InitializeComponent();
		}
	}
}
