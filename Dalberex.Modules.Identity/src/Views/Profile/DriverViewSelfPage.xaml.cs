/*
 * Code-behind for a XAML page whose reactive base class is typed to DriverViewSelfPageViewModel.
 */
using Core.FE.XAM.Pages.Reactive;
using Dalberex.Modules.Identity.ViewModels.Profile;

namespace Dalberex.Modules.Identity.Views.Profile {
    public sealed partial class DriverViewSelfPage : ReactiveContentPage<DriverViewSelfPageViewModel> {
        public DriverViewSelfPage() {
            // Builds the markup-declared elements, so it must run before any of them are accessed.
            this.InitializeComponent();
        }
    }
}
