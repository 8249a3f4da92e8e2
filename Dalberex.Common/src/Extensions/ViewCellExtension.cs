/*
 * Adds a bindable SelectedBackgroundColor to ViewCell, defaulting to Color.Default; this class
 * stores the color but does not itself apply it when the cell is selected.
 */
using Xamarin.Forms;

namespace Dalberex.Common.Extensions
{
    public sealed class ViewCellExtension : ViewCell
    {
        public static readonly BindableProperty SelectedBackgroundColorProperty =
            BindableProperty.Create(nameof(SelectedBackgroundColor), typeof(Color), typeof(ViewCellExtension),
                Color.Default);

        public Color SelectedBackgroundColor
        {
            get => (Color)GetValue(SelectedBackgroundColorProperty);
            set => SetValue(SelectedBackgroundColorProperty, value);
        }
    }
}
