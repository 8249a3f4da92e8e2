/*
 * A content view with no logic of its own; its layout is built from compiled XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Payment.Views.Controls
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public sealed partial class ReferralInviteCard : ContentView
	{
		public ReferralInviteCard()
		{
			// Creates the controls declared in the XAML, so they exist only after this call.
			InitializeComponent();
		}
	}
}
