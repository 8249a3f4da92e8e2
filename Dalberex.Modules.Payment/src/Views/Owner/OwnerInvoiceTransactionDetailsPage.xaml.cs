/*
 * Xamarin.Forms page whose content comes entirely from its XAML.
 */
using Xamarin.Forms;

namespace Dalberex.Modules.Payment.Views.Owner
{
	public sealed partial class OwnerInvoiceTransactionDetailsPage : ContentPage
	{
		public OwnerInvoiceTransactionDetailsPage ()
		{
			// Builds the XAML layout; named elements exist only afterward.
			InitializeComponent ();
		}
	}
}
