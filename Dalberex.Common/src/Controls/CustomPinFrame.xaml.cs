/*
 * Builds a map pin from its XAML layout, with an image chosen by selection state and the given
 * text.
 */
using FFImageLoading.Forms;
using FFImageLoading.Svg.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Common.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class CustomPinFrame : Grid
    {
        public CustomPinFrame(bool selected, string text)
        {
            // Runs first, since it creates FrameImage and PriceSpan used below.
            InitializeComponent();

            FrameImage.Source = selected ? "selected_map_pin" : "unselected_map_pin";
            PriceSpan.Text = text;

        }
    }
}
