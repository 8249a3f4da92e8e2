/*
 * Code-behind for a Xamarin.Forms page whose reactive base class is typed to
 * ContactUsPageViewModel.
 */
using Dalberex.Modules.Identity.ViewModels;
using Core.FE.XAM.Pages.Reactive;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace Dalberex.Modules.Identity.Views
{
    public sealed partial class ContactUsPage : ReactiveContentPage<ContactUsPageViewModel>
    {
        public ContactUsPage()
        {
            // Loads the page's XAML; named elements exist only after this call.
            InitializeComponent();
        }
    }
}
