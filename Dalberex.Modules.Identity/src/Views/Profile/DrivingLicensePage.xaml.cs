/*
 * Declares a sealed Xamarin.Forms page, typed reactively to DrivingLicensePageViewModel, whose
 * layout comes from its paired XAML file.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Core.FE.XAM.Pages.Reactive;
using Core.FE.XAM.Options;
using Microsoft.AppCenter.Crashes;
using Dalberex.Modules.Identity.ViewModels.Profile;

namespace Dalberex.Modules.Identity.Views.Profile
{
    public sealed partial class DrivingLicensePage : ReactiveContentPage<DrivingLicensePageViewModel>
    {
        public DrivingLicensePage()
        {
            // Builds the XAML-defined visual tree; named elements stay null until this runs.
            this.InitializeComponent();
        }
    }
}
