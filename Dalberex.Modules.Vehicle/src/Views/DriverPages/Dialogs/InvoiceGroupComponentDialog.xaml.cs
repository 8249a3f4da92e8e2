/*
 * Code-behind for a XAML-defined dialog; the XAML is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.DriverPages.Dialogs
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class InvoiceGroupComponentDialog
    {
		public InvoiceGroupComponentDialog ()
		{
			// Builds the XAML-declared elements; this must run before anything uses them.
			InitializeComponent ();
		}
    }
}
