/*
 * Code-behind for a Xamarin.Forms page with no logic of its own; its layout comes from the XAML
 * compiled with it.
 */
using Core.FE.XAM.Converters;
using Dalberex.Common.Controls;
using Dalberex.Common.Models;
using Dalberex.Modules.Vehicle.ViewModels.HelpCenter;
using Dalberex.Modules.Vehicle.Resources;
using Prism.Commands;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.HelpCenter
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HelpCenterCarSupportPage : ContentPage
    {
        #region constructor
        public HelpCenterCarSupportPage()
        {
            // Builds the XAML-declared controls, so it must run before any named element is used.
            InitializeComponent();
        }
        #endregion constructor
    }
}
