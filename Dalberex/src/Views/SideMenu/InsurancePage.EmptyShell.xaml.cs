using Xamarin.Forms;
using Dalberex.ViewModels.SideMenu;

namespace Dalberex.Views.SideMenu
{
    public partial class InsurancePage : ContentPage
    {
    }
}
