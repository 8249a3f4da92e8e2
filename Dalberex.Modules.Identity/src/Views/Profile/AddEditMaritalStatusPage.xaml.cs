/*
 * Code-behind for a reactive content page bound to its view model; the constructor only loads the
 * XAML layout.
 */
using Core.FE.XAM.Pages.Reactive;
using Dalberex.Modules.Identity.ViewModels.Profile;

namespace Dalberex.Modules.Identity.Views.Profile
{
    public sealed partial class AddEditMaritalStatusPage : ReactiveContentPage<AddEditMaritalStatusPageViewModel>
    {
        public AddEditMaritalStatusPage()
        {
            InitializeComponent();
        }
    }
}
