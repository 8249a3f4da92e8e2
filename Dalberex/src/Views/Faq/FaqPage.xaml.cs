/*
 * Code-behind for a page whose XAML is compiled at build time.
 */
using Xamarin.Forms.Xaml;

namespace Dalberex.Views.Faq
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FaqPage
    {
        public FaqPage()
        {
            // Loads the XAML content; named elements exist only after this.
            InitializeComponent();
        }
    }
}
