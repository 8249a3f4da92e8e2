/*
 * Code-behind for a XAML content view whose reactive base class types it to
 * SetUserRoleRegionViewModel.
 */
using Core.FE.XAM.Pages.Reactive;
using Xamarin.Forms.Xaml;
using Dalberex.Modules.Identity.ViewModels.Profile.Regions;
namespace Dalberex.Modules.Identity.Views.Profile.Regions
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public sealed partial class SetUserRoleRegion : ReactiveContentView<SetUserRoleRegionViewModel>
	{
		public SetUserRoleRegion ()
		{
			// Loads this view's XAML, which the XamlCompilation attribute has compiled at build
			// time.
			InitializeComponent ();
		}
	}
}
