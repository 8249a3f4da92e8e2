/*
 * Exposes the current booking-cart transaction through DataService and defines the Cart and
 * CartDetails types that the item listing deserializes into. Items are read from the remote
 * source, added one BookCommand at a time, deleted one at a time or all together, and checked out
 * with a post that has no body. Cart wraps a CartDetails transaction, which holds the status and
 * the item list.
 */
using Core.FE.XAM.Enums;
using Core.FE.XAM.Models;
using Core.FE.XAM.Services;
using Core.FE.XAM.Services.Abstractions.Interfaces;
using Dalberex.Modules.Vehicle.Models.Booking.DriverBooking;
using Newtonsoft.Json;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Dalberex.Modules.Vehicle.Services.BookingCart
{
    class BookingCartService : BaseService, IBookingCartService
    {
        /// <summary>
        /// Every action resolves under "vehicle/booking-cart/current-transaction", so the cart is
        /// addressed by the service path and no cart id is passed.
        /// </summary>
        public BookingCartService(IDataService dataService)
             : base(dataService: dataService, serviceName: "vehicle/booking-cart/current-transaction")
        {
        }

        /// <summary>
        /// Unlike the booking detail getters, this call passes cache: false together with
        /// DataSource.Remote.
        /// </summary>
        public Task<BaseResponse<Cart>> GetCartItems() =>
            DataService.Get<Cart>(
                serviceName: BaseServiceName,
                actionName: "items",
                cache: false,
                dataSource: DataSource.Remote);

        /// <summary>
        /// Posts the whole BookCommand to "items" and returns a Guid.
        /// </summary>
        public Task<BaseResponse<Guid>> AddToCartItems(BookCommand bookCommand) =>
            DataService.Post<Guid>(BaseServiceName, "items", bookCommand);

        public Task<BaseResponse<bool>> DeleteAllCartItems() =>
           DataService.Delete<bool>(BaseServiceName, "items");

        /// <summary>
        /// itemId is placed directly into the path after "items/", so the delete targets that path
        /// segment.
        /// </summary>
        public Task<BaseResponse<bool>> DeleteCartItem(string itemId) =>
           DataService.Delete<bool>(BaseServiceName, $"items/{itemId}");

        /// <summary>
        /// Posts to "items/checkout" with no body.
        /// </summary>
        public Task<BaseResponse<CartCheckout>> CheckoutCart() =>
            DataService.Post<CartCheckout>(BaseServiceName, "items/checkout");
    }

    public sealed partial class Cart : ReactiveObject
    {
        /// <summary>
        /// JsonProperty maps each property to its snake_case wire name, and ReactiveUI.Fody's
        /// Reactive attribute raises property-change notifications for bindings.
        /// </summary>
        [Reactive, JsonProperty(PropertyName = "id")]
        public Guid Id { get; set; }

        [Reactive, JsonProperty(PropertyName = "code")]
        public string Code { get; set; }

        [Reactive, JsonProperty(PropertyName = "creation_date")]
        public DateTimeOffset CreationDate { get; set; }

        [Reactive, JsonProperty(PropertyName = "transaction")]
        public CartDetails Transaction { get; set; }
    }

    /// <summary>
    /// Holds the transaction nested under Cart's "transaction" field; Status and Items describe the
    /// cart's state and contents.
    /// </summary>
    public sealed class CartDetails : ReactiveObject
    {
        [Reactive, JsonProperty(PropertyName = "id")]
        public Guid Id { get; set; }

        [Reactive, JsonProperty(PropertyName = "code")]
        public string Code { get; set; }

        [Reactive, JsonProperty(PropertyName = "creation_date")]
        public DateTimeOffset CreationDate { get; set; }

        [Reactive, JsonProperty(PropertyName = "status")]
        public BookingCartTransactionStatus Status { get; set; }

        [Reactive, JsonProperty(PropertyName = "items")]
        public List<CartItem> Items { get; set; }
    }
}
