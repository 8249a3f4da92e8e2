/*
 * Builds a header view as a four-column grid: a back button, a centered bold title, a menu button
 * and a right button. Each child binds to this view's own bindable properties with the view itself
 * as binding source, so setting Title, TitleColor, IconSource, ShowMenuIcon or ShowRightIcon
 * updates the children directly. The back button pops a modal page first if any is open. Otherwise
 * it pops the navigation stack, but only when more than one page is on it.
 */
using System;
using Xamarin.Forms;

namespace Core.FE.XAM.Components.CustomControls
{
    public class CustomHeader : Xamarin.Forms.ContentView
    {
        public static readonly BindableProperty TitleProperty = BindableProperty.Create(nameof(Title), typeof(string), typeof(CustomHeader));

        public static readonly BindableProperty IconSourceProperty = BindableProperty.Create(nameof(IconSource), typeof(ImageSource), typeof(CustomHeader));

        public static readonly BindableProperty TitleColorProperty = BindableProperty.Create(nameof(TitleColor), typeof(Color), typeof(CustomHeader), Color.Default);

        /// <summary>
        /// Defaults to true, so the right button shows unless it is turned off.
        /// </summary>
        public static readonly BindableProperty ShowRightIconProperty = BindableProperty.Create(nameof(ShowRightIcon), typeof(bool), typeof(CustomHeader), true);

        /// <summary>
        /// Defaults to true, so the menu button shows unless it is turned off.
        /// </summary>
        public static readonly BindableProperty ShowMenuIconProperty = BindableProperty.Create(nameof(ShowMenuIcon), typeof(bool), typeof(CustomHeader), true);

        public CustomHeader()
        {
            var back = new ImageButton { BackgroundColor = Color.Transparent, WidthRequest = 40, HeightRequest = 40, AutomationId = "HeaderBack" };
            // The binding source is the header itself, not its BindingContext, so the icon follows
            // IconSource even when the page supplies another BindingContext.
            back.SetBinding(ImageButton.SourceProperty, new Binding(nameof(IconSource), source: this));
            back.Clicked += OnBackClicked;

            var title = new Label { VerticalTextAlignment = TextAlignment.Center, HorizontalTextAlignment = TextAlignment.Center, FontAttributes = FontAttributes.Bold };
            title.SetBinding(Label.TextProperty, new Binding(nameof(Title), source: this));
            title.SetBinding(Label.TextColorProperty, new Binding(nameof(TitleColor), source: this));

            // The menu and right buttons get no Clicked handler or image here; only their
            // visibility is bound.
            var menu = new ImageButton { BackgroundColor = Color.Transparent, WidthRequest = 40, HeightRequest = 40 };
            menu.SetBinding(IsVisibleProperty, new Binding(nameof(ShowMenuIcon), source: this));

            var right = new ImageButton { BackgroundColor = Color.Transparent, WidthRequest = 40, HeightRequest = 40 };
            right.SetBinding(IsVisibleProperty, new Binding(nameof(ShowRightIcon), source: this));

            // The back column is auto-sized, the title column takes the remaining width as a star
            // column, and the menu and right columns are auto-sized.
            var grid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };
            grid.Children.Add(back, 0, 0);
            grid.Children.Add(title, 1, 0);
            grid.Children.Add(menu, 2, 0);
            grid.Children.Add(right, 3, 0);
            Content = grid;
        }

        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        public ImageSource IconSource
        {
            get => (ImageSource)GetValue(IconSourceProperty);
            set => SetValue(IconSourceProperty, value);
        }

        public Color TitleColor
        {
            get => (Color)GetValue(TitleColorProperty);
            set => SetValue(TitleColorProperty, value);
        }

        public bool ShowRightIcon
        {
            get => (bool)GetValue(ShowRightIconProperty);
            set => SetValue(ShowRightIconProperty, value);
        }

        public bool ShowMenuIcon
        {
            get => (bool)GetValue(ShowMenuIconProperty);
            set => SetValue(ShowMenuIconProperty, value);
        }

        /// <summary>
        /// async void because it is an event handler; the pop is awaited inside the handler only.
        /// </summary>
        private async void OnBackClicked(object sender, System.EventArgs e)
        {
            INavigation navigation = Navigation;
            // Without a navigation object the tap does nothing.
            if (navigation == null)
            {
                return;
            }

            // Modal pages are popped first: with one modal open, back closes it even if the
            // navigation stack also holds pages.
            if (navigation.ModalStack.Count > 0)
            {
                await navigation.PopModalAsync();
            }
            else if (navigation.NavigationStack.Count > 1)
            {
                // A count of 1 means only the root page remains, so nothing is popped and the tap
                // does nothing.
                await navigation.PopAsync();
            }
        }
    }
}
