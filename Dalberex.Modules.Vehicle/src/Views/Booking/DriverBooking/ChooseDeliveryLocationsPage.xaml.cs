/*
 * Keeps the address-entry page's controls in step with its view model while the page is active.
 * The address text, placeholder, street number and building number follow view model properties,
 * and the set-location button follows the command's CanExecute. Every subscription is tied to the
 * activation's disposables, so each one ends when the page deactivates.
 */
using System;
using System.Reactive.Disposables;
using Prism.Navigation;
using ReactiveUI;
using Xamarin.Forms.PancakeView;
using System.Reactive.Linq;
using Core.FE.XAM.Extensions;
using Core.FE.XAM.Gestures.Tap;
using Core.FE.XAM.Pages.Reactive;
using Core.FE.XAM.Resources.Translation;
using Core.FE.XAM.Utilities;
using Core.FE.XAM.ViewModels;
using Dalberex.Common.Models;
using Dalberex.Modules.Vehicle.Models;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Dalberex.Modules.Vehicle.ViewModels.Booking.DriverBooking;
using Xamarin.Forms.Maps;

namespace Dalberex.Modules.Vehicle.Views.Booking.DriverBooking
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public sealed partial class ChooseDeliveryLocationsPage : ReactiveContentPage<ChooseDeliveryLocationsPageViewModel>
	{
		public ChooseDeliveryLocationsPage()
		{
			InitializeComponent();

			this.WhenActivated(disposables =>
			{
				// WhenAnyValue emits the current value on subscribe, so the EditableAddress
				// binding below, subscribed later, sets the text shown at activation; after that,
				// whichever property changes last wins.
				ViewModel.WhenAnyValue(x => x.SearchLocation)
                    .Subscribe(x => EditableSelectedAddress.Text = x)
					.DisposeWith(disposables);

				ViewModel.WhenAnyValue(x => x.EditableAddress)
				.BindTo(this, page => page.EditableSelectedAddress.Text)
				.DisposeWith(disposables);

				ViewModel.WhenAnyValue(x => x.PickupScreenTitle)
				.BindTo(this, page => page.EditableSelectedAddress.Placeholder)
				.DisposeWith(disposables);

				ViewModel.WhenAnyValue(x => x.StreetNumber)
				.BindTo(this, page => page.StreetNumber.Text)
				.DisposeWith(disposables);

				ViewModel.WhenAnyValue(x => x.BuildingNumber)
				.BindTo(this, page => page.BuildingNumber.Text)
				.DisposeWith(disposables);

				const double inactiveOpacity = 0.3;
				// Runs again whenever the command instance changes, and each CanExecute result
				// drives the button, with 0.3 passed as its inactive opacity.
				ViewModel.WhenAnyValue(x => x.SetLocationCommand)
					.Subscribe(x =>
					{
						x.CanExecute
						.Subscribe(canExecute => SetLocationButton.ToggleVisibility(canExecute, inactiveOpacity))
						.DisposeWith(disposables);
					})
					.DisposeWith(disposables);
			});

		}
	}

}
