/*
 * Asynchronous cart operations: read the Cart, add a BookCommand, remove an item by id with a bool
 * result, clear the cart, and check out to a CartCheckout.
 */
using System.Threading.Tasks;
using Dalberex.Modules.Vehicle.Models.Booking.DriverBooking;
using Dalberex.Modules.Vehicle.Services.BookingCart;

namespace Dalberex.Modules.Vehicle.Managers.Abstractions.Interfaces
{
    public interface ICartManager
    {
        Task<Cart> GetCartItems();

        Task AddToCartItems(BookCommand cartItemToAdd);

        Task<bool> RemoveCartItems(string id);

        Task ClearCartItems();

        Task<CartCheckout> CheckoutCart();
    }   
}
