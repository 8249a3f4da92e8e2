/*
 * Code-behind for a reactive content page that points its web view at a fixed checkout address
 * when constructed.
 */
using Dalberex.Modules.Identity.ViewModels;
using Core.FE.XAM.Pages.Reactive;

namespace Dalberex.Modules.Identity.Views
{
    public sealed partial class WebViewTest : ReactiveContentPage<WebViewTestViewModel>
    {
        public WebViewTest()
        {
            InitializeComponent();
            // Must follow InitializeComponent, because the WebView element exists only after the
            // XAML loads.
            WebView.Source = "https://atfawry.fawrystaging.com/ECommercePlugin/checkout.jsp";
        }
    }
}
