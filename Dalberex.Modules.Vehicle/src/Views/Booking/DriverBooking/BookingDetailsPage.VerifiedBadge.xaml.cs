/*
 * Shows or hides a verified icon in the page's toolbar as the accepted state changes, tagging it
 * by AutomationId so it can be found again.
 */
using Core.FE.XAM.Pages.Reactive;
using Dalberex.Common.Services.Funds;
using Dalberex.Modules.Vehicle.Models.Navigation.DriverBooking;
using Dalberex.Modules.Vehicle.ViewModels.Booking.DriverBooking;
using ReactiveUI;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.Booking.DriverBooking
{
	public sealed partial class BookingDetailsPage : ReactiveContentPage<BookingDetailsPageViewModel>
	{
		private void OnAcceptedChanged(bool isAccepted)
		{
			if (isAccepted is true)
			{
				// The else branch finds this item by this AutomationId, so the two strings must
				// stay identical.
				ToolbarItems.Add(new ToolbarItem
				{
					AutomationId = "AcceptedToolbarItem",
					IconImageSource = "verified.png",
				});
			}
			else
			{
				// Only the first matching item is removed, and nothing changes when none is
				// present.
				var toRemove = ToolbarItems.FirstOrDefault(toolbarItem => toolbarItem.AutomationId == "AcceptedToolbarItem");
				if (toRemove is not null)
				{
					ToolbarItems.Remove(toRemove);
				}
			}
		}
	}
}
