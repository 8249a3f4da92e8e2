/*
 * Adds to the partial Cart class a read-only view of its transaction's items.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Dalberex.Modules.Vehicle.Services.BookingCart
{
    public sealed partial class Cart
    {
        /// <summary>
        /// Not serialized by Json.NET; yields null when Transaction is null.
        /// </summary>
        [JsonIgnore]
        public List<CartItem> Checkouts => Transaction?.Items;
    }
}
