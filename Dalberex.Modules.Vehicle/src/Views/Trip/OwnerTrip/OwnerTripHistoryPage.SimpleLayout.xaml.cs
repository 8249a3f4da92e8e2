/*
 * Builds the owner trip history page in code: a back button, tab buttons sending "Owners" or
 * "Trips" to the tab command, and two lists sharing one grid row. IsTripSelected shows one list
 * and, through the inverse converter, hides the other. Reaching either list's last item runs the
 * load-more command.
 */
#nullable disable

using System;
using System.Collections;
using System.Globalization;
using Dalberex.Common.Extensions;
using Dalberex.Modules.Vehicle.ViewModels.Trip.OwnerTrip;
using Dalberex.Modules.Vehicle.Views.Controls;
using Xamarin.Forms;

namespace Dalberex.Modules.Vehicle.Views.Trip.OwnerTrip
{
    public partial class OwnerTripHistoryPage
    {
        private void InitializeComponent()
        {
            ThisPage = this;

            var backButton = new Button();
            backButton.SetBinding(Button.CommandProperty, nameof(OwnerTripHistoryPageViewModel.GoBackCommand));

            var ownersButton = new Button { CommandParameter = "Owners" };
            ownersButton.SetBinding(Button.CommandProperty, nameof(OwnerTripHistoryPageViewModel.ChangeSelectedTabCommand));

            var tripsButton = new Button { CommandParameter = "Trips" };
            tripsButton.SetBinding(Button.CommandProperty, nameof(OwnerTripHistoryPageViewModel.ChangeSelectedTabCommand));

            var tripsList = new ListView
            {
                HasUnevenRows = true,
                IsPullToRefreshEnabled = true,
                ItemTemplate = new DataTemplate(() => CreateSelectableCell(new OwnerTripNewCard()))
            };
            tripsList.SetBinding(VisualElement.IsVisibleProperty, nameof(OwnerTripHistoryPageViewModel.IsTripSelected));
            tripsList.SetBinding(ListView.RefreshCommandProperty, nameof(OwnerTripHistoryPageViewModel.RefreshTripsCommand));
            tripsList.SetBinding(ItemsView<Cell>.ItemsSourceProperty, nameof(OwnerTripHistoryPageViewModel.OwnerTrips));
            tripsList.SetBinding(ListView.IsRefreshingProperty, nameof(OwnerTripHistoryPageViewModel.IsDriverRequestsListRefreshing));
            tripsList.SetBinding(ListView.SelectedItemProperty, nameof(OwnerTripHistoryPageViewModel.SelectedTrip), BindingMode.TwoWay);
            tripsList.ItemAppearing += OnListItemAppearing;

            var requestsList = new ListView
            {
                HasUnevenRows = true,
                IsPullToRefreshEnabled = true,
                ItemTemplate = new DataTemplate(() => CreateSelectableCell(new OwnerRequestNewCard()))
            };
            requestsList.SetBinding(VisualElement.IsVisibleProperty, nameof(OwnerTripHistoryPageViewModel.IsTripSelected), converter: new InverseBoolConverter());
            requestsList.SetBinding(ListView.RefreshCommandProperty, nameof(OwnerTripHistoryPageViewModel.RefreshDriverRequestsCommand));
            requestsList.SetBinding(ItemsView<Cell>.ItemsSourceProperty, nameof(OwnerTripHistoryPageViewModel.OwnerRequests));
            requestsList.SetBinding(ListView.SelectedItemProperty, nameof(OwnerTripHistoryPageViewModel.SelectedRequest), BindingMode.TwoWay);
            requestsList.SetBinding(ListView.IsRefreshingProperty, nameof(OwnerTripHistoryPageViewModel.IsDriverRequestsListRefreshing));
            requestsList.ItemAppearing += OnListItemAppearing;

            var tabs = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Children = { ownersButton, tripsButton }
            };

            var grid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star }
                }
            };
            grid.Children.Add(backButton, 0, 0);
            grid.Children.Add(tabs, 0, 1);
            grid.Children.Add(tripsList, 0, 2);
            grid.Children.Add(requestsList, 0, 2);

            Content = grid;
        }

        private ViewCell CreateSelectableCell(View card)
        {
            var cell = new ViewCellExtension { View = card };
            // Page resources win over application resources; without either, the cell keeps its
            // default selection color.
            if (Resources.TryGetValue("LightGrayColor", out var color)
                || (Application.Current != null && Application.Current.Resources.TryGetValue("LightGrayColor", out color)))
            {
                cell.SelectedBackgroundColor = (Color)color;
            }
            return cell;
        }

        private void OnListItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            if (!(sender is ListView list) || !(list.ItemsSource is IList items) || items.Count == 0)
                return;

            // Only the current last element, matched by reference, triggers loading: with items
            // [a, b, c], only c appearing does.
            if (!ReferenceEquals(e.Item, items[items.Count - 1]))
                return;

            var command = (BindingContext as OwnerTripHistoryPageViewModel)?.LoadMoreCommand;
            if (command != null && command.CanExecute())
                command.Execute();
        }

        private sealed class InverseBoolConverter : IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // Null or non-bool input converts to true.
                return !(value is bool flag && flag);
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return !(value is bool flag && flag);
            }
        }
    }
}
