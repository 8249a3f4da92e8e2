/*
 * Code-behind for a Xamarin.Forms page whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Views.Faq
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FaqQuestionPage : ContentPage
    {
        public FaqQuestionPage()
        {
            // Creates the controls declared in the XAML; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
