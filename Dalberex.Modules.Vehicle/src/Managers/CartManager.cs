/*
 * Exposes cart operations by calling IBookingCartService and unwrapping each BaseResponse to its
 * Data value. It holds no state beyond the injected service, so every call goes straight to the
 * service.
 */
using Core.FE.XAM.Models;
using Dalberex.Modules.Vehicle.Managers.Abstractions.Interfaces;
using Dalberex.Modules.Vehicle.Models.Booking.DriverBooking;
using Dalberex.Modules.Vehicle.Services.BookingCart;
using System.Threading.Tasks;

namespace Dalberex.Modules.Vehicle.Managers;

internal class CartManager : ICartManager
{
    private readonly IBookingCartService _bookingCartService;

    public CartManager(IBookingCartService bookingCartService)
    {
        _bookingCartService = bookingCartService;
    }

    public async Task<Cart> GetCartItems()
    {
        BaseResponse<Cart> cart = await _bookingCartService.GetCartItems();
        return cart.Data;
    }

    /// <summary>
    /// Passes the service task through without awaiting it, so callers await the service operation
    /// directly.
    /// </summary>
    public Task AddToCartItems(BookCommand cartItemToAdd)
    {
        return _bookingCartService.AddToCartItems(cartItemToAdd);
    }

    public async Task<bool> RemoveCartItems(string id)
    {
        BaseResponse<bool> response = await _bookingCartService.DeleteCartItem(id);
        return response.Data;
    }

    public async Task ClearCartItems()
    {
        // The service response is awaited and then discarded.
        await _bookingCartService.DeleteAllCartItems();
    }

    public async Task<CartCheckout> CheckoutCart()
    {
        BaseResponse<CartCheckout> response = await _bookingCartService.CheckoutCart();
        return response.Data;
    }
}
