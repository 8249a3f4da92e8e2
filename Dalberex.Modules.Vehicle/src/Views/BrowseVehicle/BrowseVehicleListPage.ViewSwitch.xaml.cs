/*
 * Switches the page's main container between a list card and a map card. Each tap handler first
 * makes sure both cards exist by reusing the cached field, adopting a card already in the layout,
 * or building a new one. It then swaps the shown card in place or appends the target, and runs the
 * matching view model command.
 */
using System;
using System.Linq;
using Core.FE.XAM.Extensions;
using Core.FE.XAM.Pages.Reactive;
using Dalberex.Modules.Vehicle.ViewModels;
using Dalberex.Modules.Vehicle.Views.DriverPages.Controls;

namespace Dalberex.Modules.Vehicle.Views.BrowseVehicle {
	public sealed partial class BrowseVehicleListPage : ReactiveTabbedContentPage< BrowsingVehiclesPageViewModel > {
		private void OnViewMapButtonTapped(object sender, EventArgs e) {
			TrySetBrowseCard();
			TrySetBrowseOnMap();

			// If the map card is already shown, nothing is swapped and ViewMapCommand is not run.
			if (MainContainerLayout.Children.OfType< BrowseOnMap >().FirstOrDefault() != null) {
				return;
			}

			var currentlyDisplayedCard = MainContainerLayout.Children.OfType< BrowseCard >().FirstOrDefault();
			if (currentlyDisplayedCard != null) {
				// Inserting at the old card's index before removing it keeps the slot among the
				// other children, and batching groups both changes into one layout update.
				var index = MainContainerLayout.Children.IndexOf(currentlyDisplayedCard);
				MainContainerLayout.BatchBegin();

				if (index >= 0) {
					MainContainerLayout.Children.Insert(index, _browseOnMapCard);
				}

				MainContainerLayout.Children.Remove(currentlyDisplayedCard);
				MainContainerLayout.BatchCommit();
				SetPositionCorrectly(_browseOnMapCard);
			} else {
				// When neither card is shown yet, the map card is appended at the end.
				MainContainerLayout.Children.Add(_browseOnMapCard);
				SetPositionCorrectly(_browseOnMapCard);
			}

			ViewModel?.ViewMapCommand.TryExecuteCommand();
		}

		private void OnViewListButtonTapped(object sender, EventArgs e) {
			TrySetBrowseOnMap();
			TrySetBrowseCard();

			// This is the same swap as the map handler with the roles reversed, and an already
			// shown list also skips ViewListCommand.
			if (MainContainerLayout.Children.OfType< BrowseCard >().FirstOrDefault() != null) {
				return;
			}

			var currentlyDisplayedCard = MainContainerLayout.Children.OfType< BrowseOnMap >().FirstOrDefault();
			if (currentlyDisplayedCard != null) {
				var index = MainContainerLayout.Children.IndexOf(currentlyDisplayedCard);
				MainContainerLayout.BatchBegin();

				if (index >= 0) {
					MainContainerLayout.Children.Insert(index, _browseCard);
				}

				MainContainerLayout.Children.Remove(currentlyDisplayedCard);
				MainContainerLayout.BatchCommit();
				SetPositionCorrectly(_browseCard);
			} else {
				MainContainerLayout.Children.Add(_browseCard);
				SetPositionCorrectly(_browseCard);
			}

			ViewModel?.ViewListCommand.TryExecuteCommand();
		}

		private void TrySetBrowseCard() {
			if (_browseCard != null) {
				SetPositionCorrectly(_browseCard);

				return;
			}

			// A card already in the layout is adopted rather than duplicated, so later type
			// lookups find this same instance.
			var cardOnLayout = MainContainerLayout.Children.OfType< BrowseCard >().FirstOrDefault();
			if (cardOnLayout != null) {
				_browseCard = cardOnLayout;
			} else {
				_browseCard = new BrowseCard {
					Margin = 0,
					VerticalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand,
					HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand,
					Padding = 0,
					ViewShouldHidden = FiltersGrid
				};
			}

			SetPositionCorrectly(_browseCard);
		}

		private void TrySetBrowseOnMap() {
			if (_browseOnMapCard != null) {
				SetPositionCorrectly(_browseOnMapCard);

				return;
			}

			// The lookup matches the list card's, but the map card is built without
			// ViewShouldHidden.
			var cardOnLayout = MainContainerLayout.Children.OfType< BrowseOnMap >().FirstOrDefault();
			if (cardOnLayout != null) {
				_browseOnMapCard = cardOnLayout;
			} else {
				_browseOnMapCard = new BrowseOnMap {
					Margin = 0,
					VerticalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand,
					HorizontalOptions = Xamarin.Forms.LayoutOptions.FillAndExpand,
					Padding = 0
				};
			}

			SetPositionCorrectly(_browseOnMapCard);
		}
	}
}
