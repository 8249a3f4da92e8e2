/*
 * A Xamarin.Forms reactive page typed to CarouselImagePreviewPageViewModel, whose layout comes
 * from XAML compiled at build time.
 */
using Core.FE.XAM.Pages.Reactive;
using Dalberex.ViewModels;
using ReactiveUI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class CarouselImagePreviewPage : ReactiveContentPage<CarouselImagePreviewPageViewModel>
    {
        public CarouselImagePreviewPage()
        {
            // Builds the controls declared in the XAML, so no named element exists before this
            // call.
            InitializeComponent();
        }
    }
}
