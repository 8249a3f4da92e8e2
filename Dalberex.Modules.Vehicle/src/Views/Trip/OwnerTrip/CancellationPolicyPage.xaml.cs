/*
 * Code-behind for a XAML-defined Xamarin.Forms view, with its markup compiled at build time.
 */
using Dalberex.Modules.Vehicle.ViewModels.Trip.OwnerTrip;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.Trip.OwnerTrip
{	
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CancellationPolicyPage
	{	
		public CancellationPolicyPage ()
		{
			// Builds the elements declared in the XAML; named elements stay null until this runs.
			InitializeComponent ();
		}
	}
}
