/*
 * Page typed to StaticHtmlViewerPageViewModel through the reactive base class, with its XAML
 * compiled at build time; the constructor only loads the layout.
 */
using Core.FE.XAM;
using Core.FE.XAM.Pages.Reactive;

using Dalberex.ViewModels;

using Prism.Navigation;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class StaticHtmlViewerPage : ReactiveContentPage<StaticHtmlViewerPageViewModel>
    {
        public StaticHtmlViewerPage() { this.InitializeComponent(); }
    }
}
