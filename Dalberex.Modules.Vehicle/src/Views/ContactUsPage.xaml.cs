/*
 * Declares a contact page compiled from XAML, typed to ContactUsPageViewModel through its reactive
 * base page.
 */
using Core.FE.XAM.Pages.Reactive;
using Dalberex.Modules.Vehicle.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class ContactUsPage : ReactiveContentPage<ContactUsPageViewModel>
    {
        public ContactUsPage()
        {
            // Builds the controls declared in the page's XAML; named elements stay null until this
            // runs.
            InitializeComponent();
        }
    }
}
