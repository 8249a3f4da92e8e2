/*
 * Base page that hides the navigation bar and its back button, and lets a bindable CanGoBack flag
 * decide whether the hardware back button is honoured.
 */
using Xamarin.Forms;

namespace Dalberex.Views.Pages.Custom
{
    public class CustomContentPage : ContentPage
    {
        /// <summary>
        /// Protected, so only derived pages construct it, and each instance turns off the
        /// navigation bar and back button.
        /// </summary>
        protected CustomContentPage()
        {
            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetHasBackButton(this, false);
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the press as handled, so while CanGoBack is false the page
            // stays put.
            if (!CanGoBack)
                return true;

            return base.OnBackButtonPressed();
        }



        /// <summary>
        /// Defaults to true, so back navigation works unless a page or binding clears it.
        /// </summary>
        public static readonly BindableProperty CanGoBackProperty = BindableProperty.Create(
            propertyName: nameof(CanGoBack),
            returnType: typeof(bool),
            declaringType: typeof(ContentPage),
            defaultValue: true,
            defaultBindingMode: BindingMode.OneWay);

        public bool CanGoBack
        {
            get => (bool)GetValue(CanGoBackProperty);
            set => SetValue(CanGoBackProperty, value);
        }

        /// <summary>
        /// Null by default; nothing in this class reads it.
        /// </summary>
        public static readonly BindableProperty TitleViewProperty = BindableProperty.Create(
            propertyName: nameof(TitleView),
            returnType: typeof(View),
            declaringType: typeof(ContentPage),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay);

        public View TitleView
        {
            get => (View)GetValue(TitleViewProperty);
            set => SetValue(TitleViewProperty, value);
        }
    }
}
