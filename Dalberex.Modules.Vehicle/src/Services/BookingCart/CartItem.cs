/*
 * Holds one booking-cart entry in the shape of its snake_case JSON, with [Reactive] properties
 * raising change notifications through ReactiveUI. The pick-up and drop-off addresses arrive as
 * flat fields. Each field is forwarded by a hand-written property into one of two DeliveryLocation
 * objects, which are created lazily on the first non-null value. Those forwarding properties carry
 * no [Reactive], so setting them raises no change notification from this class. Reading a
 * forwarded field before its location exists yields null rather than throwing.
 */
using System;
using Dalberex.Common.Enums.Payment;
using Dalberex.Common.Models.Booking;
using Dalberex.Common.Models.Payment.BookingInvoice;
using Newtonsoft.Json;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Dalberex.Modules.Vehicle.Services.BookingCart
{
    public sealed class CartItem : ReactiveObject
    {
        [Reactive]
        [JsonProperty("id")]
        public Guid Id { get; set; }
        
        [Reactive]
        [JsonProperty("code")]
        public string Code { get; set; }
        
        [Reactive]
        [JsonProperty("creation_date")]
        public DateTimeOffset CreationDate { get; set; }
        
        /// <summary>
        /// Nullable, unlike CreationDate, so an absent or null modification_date deserializes to
        /// null.
        /// </summary>
        [Reactive]
        [JsonProperty("modification_date")]
        public DateTimeOffset? ModificationDate { get; set; }
        
        [Reactive]
        [JsonProperty("book_from")]
        public DateTimeOffset BookFrom { get; set; }
        
        [Reactive]    
        [JsonProperty("book_to")]
        public DateTimeOffset BookTo { get; set; }
        
        [Reactive]
        [JsonProperty("vehicle_code")]
        public string VehicleCode { get; set; }
        
        [Reactive]
        [JsonProperty("payment_method")]
        public PaymentMethods PaymentMethod { get; set; }
        
        [Reactive]
        [JsonProperty("card_code")]
        public string CardCode { get; set; }
        
        /// <summary>
        /// Nullable, so a JSON null or an absent km_package_id leaves the item without a package
        /// id.
        /// </summary>
        [Reactive]
        [JsonProperty("km_package_id")]
        public int? KmPackageId { get; set; }
        
        /// <summary>
        /// Backing object for the seven pick_up_* properties below. It starts null and has a
        /// private setter, so only those setters create it, and once created it is never reset to
        /// null.
        /// </summary>
        public DeliveryLocation PickupDeliveryLocation { get; private set; }
        
        [JsonProperty("pick_up_latitude")]
        public double? PickUpLatitude
        {
            // Reads through the location, e.g. an item with no pick-up data gives null here and in
            // the other six pick_up_* getters.
            get => PickupDeliveryLocation?.Latitude;
            set
            {
                // A non-null value creates the location on first use via ??= and then stores the
                // value. A null value only clears the field on an existing location, so a payload
                // whose pick_up_* fields are all null leaves PickupDeliveryLocation null instead
                // of creating an empty one.
                if (value != null)
                    (PickupDeliveryLocation ??= new DeliveryLocation()).Latitude = value;
                else if (PickupDeliveryLocation != null)
                    PickupDeliveryLocation.Latitude = value;
            }
        }

        [JsonProperty("pick_up_longitude")]
        public double? PickUpLongitude  
        {
            get => PickupDeliveryLocation?.Longitude;
            set
            {
                // Same pattern as latitude. For example, setting longitude 21.0 on a fresh item
                // creates the location, after which latitude still reads null until it is set too.
                if (value != null)
                    (PickupDeliveryLocation ??= new DeliveryLocation()).Longitude = value;
                else if (PickupDeliveryLocation != null)
                    PickupDeliveryLocation.Longitude = value;
            }
        }
        
        [JsonProperty("pick_up_building_number")]
        public string PickUpBuildingNumber
        {
            get => PickupDeliveryLocation?.BuildingNumber;
            set
            {
                if (value != null)
                    (PickupDeliveryLocation ??= new DeliveryLocation()).BuildingNumber = value;
                else if (PickupDeliveryLocation != null)
                    PickupDeliveryLocation.BuildingNumber = value;
            }
        }

        [JsonProperty("pick_up_street_number")]
        public string PickUpStreetNumber
        {
            get => PickupDeliveryLocation?.StreetNumber;
            set
            {
                if (value != null)
                    (PickupDeliveryLocation ??= new DeliveryLocation()).StreetNumber = value;
                else if (PickupDeliveryLocation != null)
                    PickupDeliveryLocation.StreetNumber = value;
            }
        }
        
        [JsonProperty("pick_up_address_details")]
        public string PickUpAddressDetails
        {
            get => PickupDeliveryLocation?.AddressDetails;
            set
            {
                if (value != null)
                    (PickupDeliveryLocation ??= new DeliveryLocation()).AddressDetails = value;
                else if (PickupDeliveryLocation != null)
                    PickupDeliveryLocation.AddressDetails = value;
            }
        }

        /// <summary>
        /// Maps to DeliveryLocation.EditableAddress, not AddressDetails, so the two address-detail
        /// strings are stored separately.
        /// </summary>
        [JsonProperty("pick_up_address_details_editable")]
        public string PickUpAddressDetailsEditable
        {
            get => PickupDeliveryLocation?.EditableAddress;
            set
            {
                if (value != null)
                    (PickupDeliveryLocation ??= new DeliveryLocation()).EditableAddress = value;
                else if (PickupDeliveryLocation != null)
                    PickupDeliveryLocation.EditableAddress = value;
            }
        }
        
        /// <summary>
        /// Clearing the distance to null on an existing location keeps the other pick-up fields
        /// intact.
        /// </summary>
        [JsonProperty("pick_up_address_distance")]
        public double? PickupAddressDistance
        {
            get => PickupDeliveryLocation?.Distance;
            set
            {
                if (value != null)
                    (PickupDeliveryLocation ??= new DeliveryLocation()).Distance = value;
                else if (PickupDeliveryLocation != null)
                    PickupDeliveryLocation.Distance = value;
            }
        }
        
        /// <summary>
        /// Drop-off counterpart of PickupDeliveryLocation, filled by the drop_off_* setters below.
        /// The two locations are created separately and never share an instance, so editing one
        /// leaves the other unchanged.
        /// </summary>
        public DeliveryLocation DropOffDeliveryLocation { get; private set; }
        
        [JsonProperty("drop_off_latitude")]
        public double? DropOffLatitude
        {
            get => DropOffDeliveryLocation?.Latitude;
            set
            {
                // Same lazy creation as the pick-up setters: only a non-null value allocates the
                // drop-off location.
                if (value != null)
                    (DropOffDeliveryLocation ??= new DeliveryLocation()).Latitude = value;
                else if (DropOffDeliveryLocation != null)
                    DropOffDeliveryLocation.Latitude = value;
            }
        }
        
        [JsonProperty("drop_off_longitude")]
        public double? DropOffLongitude
        {
            get => DropOffDeliveryLocation?.Longitude;
            set
            {
                if (value != null)
                    (DropOffDeliveryLocation ??= new DeliveryLocation()).Longitude = value;
                else if (DropOffDeliveryLocation != null)
                    DropOffDeliveryLocation.Longitude = value;
            }
        }
        
        [JsonProperty("drop_off_building_number")]
        public string DropOffBuildingNumber
        {
            get => DropOffDeliveryLocation?.BuildingNumber;
            set
            {
                if (value != null)
                    (DropOffDeliveryLocation ??= new DeliveryLocation()).BuildingNumber = value;
                else if (DropOffDeliveryLocation != null)
                    DropOffDeliveryLocation.BuildingNumber = value;
            }
        }

        [JsonProperty("drop_off_street_number")]
        public string DropOffStreetNumber
        {
            get => DropOffDeliveryLocation?.StreetNumber;
            set
            {
                if (value != null)
                    (DropOffDeliveryLocation ??= new DeliveryLocation()).StreetNumber = value;
                else if (DropOffDeliveryLocation != null)
                    DropOffDeliveryLocation.StreetNumber = value;
            }
        }
        
        [JsonProperty("drop_off_address_details")]
        public string DropOffAddressDetails
        {
            get => DropOffDeliveryLocation?.AddressDetails;
            set
            {
                if (value != null)
                    (DropOffDeliveryLocation ??= new DeliveryLocation()).AddressDetails = value;
                else if (DropOffDeliveryLocation != null)
                    DropOffDeliveryLocation.AddressDetails = value;
            }
        }

        [JsonProperty("drop_off_address_details_editable")]
        public string DropOffAddressDetailsEditable
        {
            get => DropOffDeliveryLocation?.EditableAddress;
            set
            {
                if (value != null)
                    (DropOffDeliveryLocation ??= new DeliveryLocation()).EditableAddress = value;
                else if (DropOffDeliveryLocation != null)
                    DropOffDeliveryLocation.EditableAddress = value;
            }
        }
        
        [JsonProperty("drop_off_address_distance")]
        public double? DropOffAddressDistance
        {
            get => DropOffDeliveryLocation?.Distance;
            set
            {
                // As with every forwarder here, a null that arrives before any drop-off value is
                // ignored, so the getter keeps returning null.
                if (value != null)
                    (DropOffDeliveryLocation ??= new DeliveryLocation()).Distance = value;
                else if (DropOffDeliveryLocation != null)
                    DropOffDeliveryLocation.Distance = value;
            }
        }
        
        /// <summary>
        /// Marked [Reactive], unlike the location forwarders, so replacing the invoice object
        /// notifies observers; changes inside the invoice are not raised by this class.
        /// </summary>
        [Reactive]
        [JsonProperty("expected_invoice")]
        public ExpectedBookingInvoice ExpectedInvoice { get; set; }
    }
}
