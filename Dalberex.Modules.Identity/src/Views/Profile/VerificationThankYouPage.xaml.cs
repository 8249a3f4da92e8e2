/*
 * Code-behind page whose constructor only builds its XAML-declared content.
 */
namespace Dalberex.Modules.Identity.Views.Profile
{
    public sealed partial class VerificationThankYouPage
    {
        public VerificationThankYouPage()
        {
            InitializeComponent();
        }
    }
}
