/*
 * Code-behind for the vehicle edit menu, where tappable rows and buttons start view-model commands
 * and a few controls reflect view-model state. Each binding is created inside WhenActivated and
 * registered with its disposables, so the set is built on every activation and released on
 * deactivation. Commands take input from Clicked on buttons and from TouchableClicked on Frame
 * rows. IsNewMode drives the visibility of several sections and the car-details button, and
 * InsuranceLabel supplies the insurance row's text.
 */
using Core.FE.XAM.Extensions;
using Core.FE.XAM.Pages.Reactive;
using Core.FE.XAM.Constants;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using ReactiveUI;

using Dalberex.Modules.Vehicle.ViewModels.EditVehicle;

namespace Dalberex.Modules.Vehicle.Views.EditVehicle
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class EditMyVehicleMenuPage : ContentPage
    {
        public EditMyVehicleMenuPage()
        {
            // InitializeComponent must run first because it assigns the named XAML controls, such
            // as BackButton and TouchableCarDetails, that the binding lambdas below read.
            InitializeComponent();
            // Because every binding goes into disposables, ReactiveUI removes them all when the
            // page deactivates, so a later activation does not stack a second copy of each
            // subscription.
            this.WhenActivated(disposables =>
            {
                // A tap on the header image button runs the GoBack command.
                this.ViewModel()
                    .BindCommand(_ => _.GoBack,
                        _ => (BackButton as ImageButton)!,
                        _ => _.Clicked)
                    .DisposeWith(disposables);

                // Each menu row is a Frame whose TouchableClicked event runs the matching open
                // command; no visibility binding is set for these rows here.
                this.ViewModel()
                    .BindCommand(_ => _.OpenCarDetailsPageCommand,
                        _ => (TouchableCarDetails as Frame)!,
                        _ => _.TouchableClicked)
                    .DisposeWith(disposables);

                this.ViewModel()
                    .BindCommand(_ => _.OpenCarDeliveryCommand,
                        _ => (TouchableCarDelivery as Frame)!,
                        _ => _.TouchableClicked)
                    .DisposeWith(disposables);

                this.ViewModel()
                    .BindCommand(_ => _.OpenPhotoPageCommand,
                        _ => (TouchablePhotos as Frame)!,
                        _ => _.TouchableClicked)
                    .DisposeWith(disposables);

                this.ViewModel()
                    .BindCommand(_ => _.OpenDescriptionPageCommand,
                        _ => (TouchableDescription as Frame)!,
                        _ => _.TouchableClicked)
                    .DisposeWith(disposables);

                this.ViewModel()
                    .BindCommand(_ => _.OpenPricingPageCommand,
                        _ => (TouchablePricing as Frame)!,
                        _ => _.TouchableClicked)
                    .DisposeWith(disposables);

                this.ViewModel()
                    .BindCommand(_ => _.OpenLicensePageCommand,
                        _ => (TouchableLicense as Frame)!,
                        _ => _.TouchableClicked)
                    .DisposeWith(disposables);

                this.ViewModel()
                    .BindCommand(_ => _.OpenVehicleInsuranceCommand,
                        _ => (TouchableVehicleInsurance as Frame)!,
                        _ => _.TouchableClicked)
                    .DisposeWith(disposables);

                // One-way binding: the insurance label's text follows InsuranceLabel, and nothing
                // the label does is written back to the view-model.
                this.ViewModel()
                    .OneWayBind(_ => _.InsuranceLabel,
                        _ => (TextVehicleInsurance as Label)!,
                        _ => _.Text)
                    .DisposeWith(disposables);

                this.ViewModel()
                    .BindCommand(_ => _.OpenAvailabilityPageCommand,
                        _ => (TouchableAvailability as Frame)!,
                        _ => _.TouchableClicked)
                    .DisposeWith(disposables);

                // A tap on the video tutorial frame runs VideoTutorialPressed, in the same way as
                // the menu rows.
                this.ViewModel()
                    .BindCommand(_ => _.VideoTutorialPressed,
                        _ => (this.VideoTutorialView as Frame)!,
                        _ => _.TouchableClicked)
                    .DisposeWith(disposables);

                // When IsNewMode is true the photo, description, pricing and include-in-trip
                // sections appear, and when it is false they are hidden together.
                this.ViewModel()
                    .OneWayBind(_ => _.IsNewMode,
                        _ => (PhotoView as View)!,
                        _ => _.IsVisible)
                    .DisposeWith(disposables);

                this.ViewModel()
                    .OneWayBind(_ => _.IsNewMode,
                        _ => (DescriptionView as  View)!,
                        _ => _.IsVisible)
                    .DisposeWith(disposables);

                this.ViewModel()
                    .OneWayBind(_ => _.IsNewMode,
                        _ => (PricingView as View)!,
                        _ => _.IsVisible)
                    .DisposeWith(disposables);

                this.ViewModel()
                    .OneWayBind(_ => _.IsNewMode,
                        _ => (IncludeInTheTripView as View)!,
                        _ => _.IsVisible)
                    .DisposeWith(disposables);

                // This is the same OpenCarDetailsPageCommand that the TouchableCarDetails row
                // runs, so the row and this button start one shared action.
                this.ViewModel()
                    .BindCommand(_ => _.OpenCarDetailsPageCommand,
                        _ => (CarDetailsButton as Button)!,
                        _ => _.Clicked)
                    .DisposeWith(disposables);

                // The car-details button follows IsNewMode too, so it shows and hides along with
                // the sections above.
                this.ViewModel()
                    .OneWayBind(_ => _.IsNewMode,
                        _ => (CarDetailsButton as View)!,
                        _ => _.IsVisible)
                    .DisposeWith(disposables);
            });
        }
    }
}
