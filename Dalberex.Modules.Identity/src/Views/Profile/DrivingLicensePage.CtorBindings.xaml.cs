/*
 * Binds the driving licence page's selfie loader and save button to view-model members by name,
 * once the XAML-built controls exist.
 */
using Core.Enums.Media;
using Core.FE.XAM.Pages.Reactive;
using Core.FE.XAM.Validations;
using Prism.Commands;
using ReactiveUI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Dalberex.Modules.Identity.ViewModels.Profile;


namespace Dalberex.Modules.Identity.Views.Profile
{
    [XamlCompilation ( XamlCompilationOptions.Compile )]
    public sealed partial class DrivingLicensePage : ReactiveContentPage<DrivingLicensePageViewModel>
    {
        public DrivingLicensePage ( )
        {
            // This must run first because it creates the named controls used below.
            this.InitializeComponent ( );

            // These bindings have no source, so they resolve against the binding context the
            // controls inherit from the page; nameof keeps the paths matched to view-model
            // renames.
            this.LicenseSelfieImage.SetBinding (
                BorderLoader.CommandProperty
                , nameof ( DrivingLicensePageViewModel.ValidateSelfieImageRequiredCommand )
            );

            this.LicenseSelfieImage.SetBinding (
                BorderLoader.ValidatableObjectProperty
                , nameof ( DrivingLicensePageViewModel.SelfieLicenseImagePath )
            );

            // The view model supplies both the button's label and its action.
            this.SaveButton.SetBinding ( Button.TextProperty , nameof ( DrivingLicensePageViewModel.SaveButtonText ) );
            this.SaveButton.SetBinding ( Button.CommandProperty , nameof ( DrivingLicensePageViewModel.SubmitLicenseCommand ) );
        }
    }
}
