/*
 * Code-behind for a XAML content view whose markup is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Views.SideMenu
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DriverInstructionsOfUseContentView : ContentView
	{
		public DriverInstructionsOfUseContentView ()
		{
			// Builds the child elements declared in the XAML.
			InitializeComponent ();
		}
	}
}
