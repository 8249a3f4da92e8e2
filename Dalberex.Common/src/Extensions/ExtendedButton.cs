/*
 * Adds a bindable HorizontalTextAlignment property, Center by default, to the Xamarin.Forms
 * Button; this class only stores the value.
 */
using Xamarin.Forms;

namespace Dalberex.Common.Extensions
{
    public sealed class ExtendedButton : Button
    {
        public static readonly BindableProperty HorizontalTextAlignmentProperty =
            BindableProperty.Create(nameof(HorizontalTextAlignment), typeof(TextAlignment), typeof(ExtendedButton), TextAlignment.Center);

        public TextAlignment HorizontalTextAlignment
        {
            get => (TextAlignment)GetValue(HorizontalTextAlignmentProperty);
            set => SetValue(HorizontalTextAlignmentProperty, value);
        }
    }
}
