/*
 * Content page whose layout comes entirely from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public sealed partial class AutoCareInspectionPage : ContentPage
	{
		public AutoCareInspectionPage()
		{
			// Loads the XAML-declared controls; without it the page is blank.
			InitializeComponent();
		}
	}
}
