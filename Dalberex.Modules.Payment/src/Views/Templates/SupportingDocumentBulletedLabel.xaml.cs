/*
 * StackLayout template whose content is declared in its XAML markup; this code-behind only loads
 * that markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Payment.Views.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class SupportingDocumentBulletedLabel : StackLayout
    {
		public SupportingDocumentBulletedLabel()
        {
			// Builds the children declared in XAML; without this call the layout stays empty.
			InitializeComponent();
        }
    }
}
