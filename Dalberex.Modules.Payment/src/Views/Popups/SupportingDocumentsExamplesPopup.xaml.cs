/*
 * Defines a popup page whose layout comes from XAML compiled at build time; the code-behind adds
 * nothing else.
 */
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Payment.Views.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class SupportingDocumentsExamplesPopup : PopupPage
    {
        /// <summary>
        /// InitializeComponent builds the controls declared in the XAML.
        /// </summary>
        public SupportingDocumentsExamplesPopup() => InitializeComponent();
    }
}
