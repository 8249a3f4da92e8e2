/*
 * Sets up a navigation page that hides its own bar, colours the bar from the app theme and copies
 * the root page's title and icon onto itself. The constructors subscribe to the application's
 * theme-change event, and Destroy removes that subscription. Root-page tracking takes two steps
 * around each RootPage change: OnPropertyChanging detaches from the outgoing root, then
 * OnPropertyChanged attaches to the new one and copies its values. Each time CurrentPage changes,
 * that page's bar and back button are hidden.
 */
using System;
using System.ComponentModel;
using Xamarin.Forms;
using Prism.Navigation;

namespace Dalberex.Views.Pages.Custom
{
    public sealed class CustomNavigationPage : NavigationPage, IDestructible
    {
        public CustomNavigationPage(Page root) : base(root)
        {
            NavigationPage.SetHasNavigationBar(this, false);

            SetInitialState();
        }

        public CustomNavigationPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);

            SetInitialState();
        }

        private void SetInitialState()
        {
            // With no Application yet, nothing is subscribed and BarBackgroundColor keeps its
            // default, so later theme changes are not followed.
            if (Xamarin.Forms.Application.Current != null)
            {
                Xamarin.Forms.Application.Current.RequestedThemeChanged +=
                    Current_RequestedThemeChanged;
                SetBarBackgroundColorFromAppTheme(Xamarin.Forms.Application.Current.RequestedTheme);
            }
        }

        private void SetBarBackgroundColorFromAppTheme(OSAppTheme osAppTheme)
        {
            // Unspecified is treated like Light (white); any value outside the three named members
            // throws.
            BarBackgroundColor = osAppTheme switch
            {
                OSAppTheme.Unspecified => Color.White,
                OSAppTheme.Light => Color.White,
                OSAppTheme.Dark => Color.Black,
                _ => throw new ArgumentOutOfRangeException(nameof(osAppTheme), osAppTheme, null)
            };
        }

        private void Current_RequestedThemeChanged(object sender, AppThemeChangedEventArgs e)
        {
            SetBarBackgroundColorFromAppTheme(e.RequestedTheme);
        }

        private void RootPageOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.Equals(e.PropertyName, Page.TitleProperty.PropertyName, StringComparison.Ordinal))
            {
                UpdateTitle();
                // Title and icon are distinct properties, so returning here only skips a
                // comparison that cannot match.
                return;
            }

            if (string.Equals(e.PropertyName, Page.IconImageSourceProperty.PropertyName, StringComparison.Ordinal))
            {
                UpdateIconImageSource();
            }
        }

        private void UpdateTitle()
        {
            if (RootPage is not null)
            {
                Title = RootPage.Title;
            }
        }

        private void UpdateIconImageSource()
        {
            if (RootPage is not null)
            {
                IconImageSource = RootPage.IconImageSource;
            }
        }

        private void UpdateCurrentPageNavigationBarProperties()
        {
            if (CurrentPage is null)
            {
                return;
            }

            NavigationPage.SetHasNavigationBar(CurrentPage, false);
            NavigationPage.SetHasBackButton(CurrentPage, false);
        }

        protected override void OnPropertyChanging(string propertyName = null)
        {
            base.OnPropertyChanging(propertyName);

            // This runs while RootPage still holds the outgoing page, which is the only point
            // where its handler can be removed.
            if (string.Equals(propertyName, RootPageProperty.PropertyName, StringComparison.Ordinal) &&
                RootPage is not null)
            {
                RootPage.PropertyChanged -= RootPageOnPropertyChanged;
            }
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);

            if (string.Equals(propertyName, RootPageProperty.PropertyName, StringComparison.Ordinal))
            {
                if (RootPage is null)
                {
                    return;
                }

                // The handler reacts only to later changes, so the new root's current title and
                // icon are copied right away.
                RootPage.PropertyChanged += RootPageOnPropertyChanged;
                UpdateTitle();
                UpdateIconImageSource();
                return;
            }

            if (string.Equals(propertyName, CurrentPageProperty.PropertyName, StringComparison.Ordinal))
            {
                // Visibility is an attached property on each page, so every newly shown page must
                // be set again.
                UpdateCurrentPageNavigationBarProperties();
            }
        }

        public void Destroy()
        {
            // Removing the handler lets the application event stop referencing this page once
            // Prism destroys it.
            if (Xamarin.Forms.Application.Current != null)
            {
                Xamarin.Forms.Application.Current.RequestedThemeChanged -=
                    Current_RequestedThemeChanged;
            }
        }
    }
}
