/*
 * Asynchronous cart operations: read the cart, add a booking command as an item and get back its
 * Guid, delete one item by id or all items, and check the cart out.
 */
using Core.FE.XAM.Models;
using Dalberex.Modules.Vehicle.Models.Booking.DriverBooking;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Dalberex.Modules.Vehicle.Services.BookingCart
{
    public interface IBookingCartService
    {
        Task<BaseResponse<Cart>> GetCartItems();

        Task<BaseResponse<Guid>> AddToCartItems(BookCommand bookCommand);

        Task<BaseResponse<bool>> DeleteAllCartItems();

        Task<BaseResponse<bool>> DeleteCartItem(string itemId);

        Task<BaseResponse<CartCheckout>> CheckoutCart();
    }
}
