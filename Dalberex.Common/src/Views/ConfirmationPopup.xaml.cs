/*
 * Code-behind for a XAML view compiled at build time; its constructor only loads that markup.
 */
using Core.FE.XAM.Extensions.Markup;
using Xamarin.Forms.Xaml;
using Dalberex.Common.ViewModels;
using Rg.Plugins.Popup.Animations;

namespace Dalberex.Common.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class ConfirmationPopup
    {
        public ConfirmationPopup()
        {
            // Named XAML elements stay null until this runs.
            InitializeComponent();
        }
    }
}
