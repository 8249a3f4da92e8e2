using Core.FE.XAM.Pages.Reactive;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Dalberex.Modules.Identity.ViewModels.Profile;

namespace Dalberex.Modules.Identity.Views.Profile
{
    public sealed partial class AddEditProfessionStatusPage : ReactiveContentPage<AddEditProfessionStatusPageViewModel>
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="AddEditProfessionStatusPage"/> class.
        /// </summary>
        public AddEditProfessionStatusPage()
        {
            // Builds the controls declared in the page's XAML markup; it must run before anything
            // in the page touches those controls.
            InitializeComponent();
        }
    }
}
