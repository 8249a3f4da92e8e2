/*
 * Adds a bindable IsJustified flag, false by default, to the Xamarin.Forms Label; the class only
 * stores the value.
 */
using Xamarin.Forms;

namespace Dalberex.Common.Extensions
{
    public sealed class LabelExtension : Label
    {
        public static readonly BindableProperty IsJustifiedProperty =
            BindableProperty.Create(nameof(IsJustified), typeof(bool), typeof(LabelExtension), false);

        public bool IsJustified
        {
            get => (bool)GetValue(IsJustifiedProperty);
            set => SetValue(IsJustifiedProperty, value);
        }
    }
}
