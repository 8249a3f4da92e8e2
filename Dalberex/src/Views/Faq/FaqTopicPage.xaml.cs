/*
 * Code-behind for a Xamarin.Forms page whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Views.Faq
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FaqTopicPage : ContentPage
    {
        public FaqTopicPage()

        {

            // Builds the XAML-declared controls; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
