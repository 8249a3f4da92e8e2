/*
 * Code-behind for a page whose XAML layout is compiled at build time and holds no added logic.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.CommunityToolkit.Effects;

namespace Dalberex.Modules.Payment.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public sealed partial class PromoDetailsPage : ContentPage
	{
		public PromoDetailsPage()
		{
			// Loads the XAML-defined controls; named elements are null until this runs.
			InitializeComponent();
		}
	}
}
