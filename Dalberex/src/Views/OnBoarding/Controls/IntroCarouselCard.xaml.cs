/*
 * Grid whose content comes entirely from its compiled XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Views.OnBoarding.Controls
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class IntroCarouselCard : Grid
    {
        public IntroCarouselCard()
        {
            // Builds the XAML-declared children; without this the Grid stays empty.
            InitializeComponent();
        }
    }
}
