/*
 * Popup page whose constructor only loads the layout declared in its XAML.
 */
using Rg.Plugins.Popup.Pages;

namespace Dalberex.Modules.Payment.Views.Driver
{
    public sealed partial class AllPromosPopup : PopupPage
    {
        public AllPromosPopup()
        {
            InitializeComponent();
        }
    }
}
