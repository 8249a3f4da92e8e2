/*
 * Connects the owner's upcoming-trip page controls to view-model commands and properties in code.
 * Tappable grids and the back area each get a tap recognizer whose Command is bound by path,
 * buttons bind their Command directly, and two elements share one visibility path. The paths
 * resolve against the page's BindingContext.
 */
using Dalberex.Modules.Vehicle.ViewModels.Trip.OwnerTrip;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Dalberex.Modules.Vehicle.Views.Trip.OwnerTrip
{
    using View = Xamarin.Forms.View;
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public sealed partial class OwnerUpcomingTripPage : ContentPage
    {
        /// <summary>
        /// Nested path: the VehicleDetails segment follows renames through nameof, but the
        /// IsStandardInsurance segment is a literal and must be kept in sync by hand.
        /// </summary>
        private const string IsStandardInsurancePath =
            nameof(OwnerUpcomingTripPageViewModel.VehicleDetails) + ".IsStandardInsurance";

        private void ApplyBindings()
        {
            BindTap(LeftContent, nameof(OwnerUpcomingTripPageViewModel.GoBackCommand));
            RenterInfoButton.SetBinding(Button.CommandProperty, nameof(OwnerUpcomingTripPageViewModel.OpenRentersInfoCommand));
            BindTap(RentalAgreementGridBase, nameof(OwnerUpcomingTripPageViewModel.OpenRentalAgreementCommand));
            BindTap(DepositOfTrustGridBase, nameof(OwnerUpcomingTripPageViewModel.OpenDepositOfTrustCommand));
            // The frame and the label below share one path, so both are shown only while
            // IsStandardInsurance is true.
            LoadingFrame.SetBinding(IsVisibleProperty, IsStandardInsurancePath);
            UnsureOfProtectionLabel.SetBinding(IsVisibleProperty, IsStandardInsurancePath);
            BindTap(LegalContractsGridBase, nameof(OwnerUpcomingTripPageViewModel.OpenLegalContractsCommand));
            BindTap(PickUpInspectionGridBase, nameof(OwnerUpcomingTripPageViewModel.OpenPickUpInspectionCommand));
            BindTap(OpenPayPolicyGridBase, nameof(OwnerUpcomingTripPageViewModel.OpenPayPolicyCommand));
            BindTap(OpenCancellationPolicyGridBase, nameof(OwnerUpcomingTripPageViewModel.OpenCancellationPolicyCommand));
            ContactSupportButton.SetBinding(Button.CommandProperty, nameof(OwnerUpcomingTripPageViewModel.ContactSupportCommand));
        }

        /// <summary>
        /// Each call appends a new recognizer, so running ApplyBindings twice leaves two
        /// recognizers per view, each executing the command on a tap.
        /// </summary>
        private static void BindTap(View target, string commandPath)
        {
            var tap = new TapGestureRecognizer();
            // The recognizer takes the target view's BindingContext once it is added, so the path
            // resolves against the same view model as the rest of the page.
            tap.SetBinding(TapGestureRecognizer.CommandProperty, commandPath);
            target.GestureRecognizers.Add(tap);
        }
    }
}
