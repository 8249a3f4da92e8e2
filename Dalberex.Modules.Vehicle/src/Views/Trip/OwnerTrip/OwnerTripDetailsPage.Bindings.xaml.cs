/*
 * Builds a fixed, ordered set of Xamarin.Forms data bindings for the owner trip details page, each
 * identified only by a property path on the view model.
 */
namespace Dalberex.Modules.Vehicle.Views.Trip.OwnerTrip
{
    using System.Collections.Generic;
    using Xamarin.Forms;

    public partial class OwnerTripDetailsPage : ContentPage
    {
        /// <summary>
        /// Each call allocates fresh Binding objects, so instances are never shared between
        /// targets; with no Source set, each path resolves against the BindingContext of whatever
        /// element it is applied to.
        /// </summary>
        private static IReadOnlyList<BindingBase> CreateTripDetailsBindings()
        {
            // Dotted paths such as "PickupLocation.AddressDetails" walk nested properties, and
            // entries keep the listed order for index-based reads.
            return new BindingBase[]
            {
                new Binding("RegistrationDate"),
                new Binding("RateDriver"),
                new Binding("CallDriver"),
                new Binding("OpenDriverProfile"),
                new Binding("IsTripDetailsIsShown"),
                new Binding("DeliverySectionTitle"),
                new Binding("PickupHeaderTitle"),
                new Binding("PickupLocation.AddressDetails"),
                new Binding("OwnerTripDetail.PickUpDate"),
                new Binding("OwnerTripDetail.DisplayedPickUpDate"),
                new Binding("OpenPickupDeliveryLocationCommand"),
                new Binding("DropOffHeaderTitle"),
                new Binding("DropOffLocation.AddressDetails"),
                new Binding("OwnerTripDetail.DropOffDate"),
                new Binding("OwnerTripDetail.DropOffDate"),
                new Binding("OpenDropOffDeliveryLocationCommand"),
                new Binding("IsTripDetailsIsShown"),
                new Binding("SelectedKmPackage.ExtraKm"),
                new Binding("SelectedKmPackage.Price"),
                new Binding("IsTripDetailsIsShown"),
                new Binding("IsFawryUsed"),
                new Binding("ShowDescriptionCommand"),
                new Binding("InvoiceLines"),
            };
        }
    }
}
