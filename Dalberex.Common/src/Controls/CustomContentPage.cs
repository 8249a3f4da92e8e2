/*
 * A ContentView that fills its parent and takes its background from the MainBackgroundColor
 * dynamic resource. Assigning ContentView replaces Content, so the wrapped view can be supplied
 * through binding.
 */
using Xamarin.Forms;

namespace Dalberex.Common.Controls
{
    public class CustomContentPage : Xamarin.Forms.ContentView
    {
        public static readonly BindableProperty ContentViewProperty =
            BindableProperty.Create(nameof(ContentView), typeof(View), typeof(CustomContentPage),
                propertyChanged: (bindable, oldValue, newValue) => ((CustomContentPage)bindable).Content = (View)newValue);

        public CustomContentPage()
        {
            HorizontalOptions = LayoutOptions.FillAndExpand;
            VerticalOptions = LayoutOptions.FillAndExpand;
            // A dynamic resource means the background follows the resource if it changes at run
            // time.
            SetDynamicResource(BackgroundColorProperty, "MainBackgroundColor");
        }

        public View ContentView
        {
            get => (View)GetValue(ContentViewProperty);
            set => SetValue(ContentViewProperty, value);
        }
    }
}
