/*
 * Code-behind for the alert popup page; the constructor loads its compiled XAML.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms.Xaml;

namespace Dalberex.Common.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class AlertPopup : PopupPage
    {
        public AlertPopup()
        {
            InitializeComponent();
        }
    }
}
