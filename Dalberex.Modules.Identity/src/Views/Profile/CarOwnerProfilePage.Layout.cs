/*
 * Supplies InitializeComponent by setting the page content from BuildProfileLayout.
 */
namespace Dalberex.Modules.Identity.Views.Profile
{
    public partial class CarOwnerProfilePage
    {
        private void InitializeComponent() => Content = BuildProfileLayout();
    }
}
