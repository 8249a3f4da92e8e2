using Core.FE.XAM.ViewModels.Abstractions.Base.Reactive;
using Dalberex.Common.Models.Payment.BookingInvoice;
using Dalberex.Modules.Vehicle.Models.Specs.Vehicle;
using ReactiveUI.Fody.Helpers;
using System;

namespace Dalberex.Modules.Vehicle.ViewModels
{
    /// <summary>
    /// One vehicle booking in the cart. Properties marked [Reactive] raise change notifications, so
    /// bound views update when a booking result arrives.
    /// </summary>
    public sealed class CartItem : BaseReactiveViewModel 
    {
        #region Properties

        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        /// <value>The identifier.</value>
        [Reactive]
        public Guid Id { get; set; }

        /// <summary>
        /// Gets or sets the book criteria.
        /// </summary>
        /// <value>The book criteria.</value>
        [Reactive]
        public BookingCriteria BookCriteria { get; set; }

        /// <summary>
        /// Gets or sets the vehicle.
        /// </summary>
        /// <value>The vehicle.</value>
        [Reactive]
        public BrowseVehicleDetails Vehicle { get; set; }

        /// <summary>
        /// The expected invoice for this item's criteria. Nothing here recalculates it when
        /// BookCriteria changes.
        /// </summary>
        [Reactive]
        public ExpectedBookingInvoice Invoice { get; set; }

        /// <summary>
        /// Gets or sets the cart item status.
        /// </summary>
        /// <value>The cart item status.</value>
        [Reactive]
        public bool IsCheckedOut { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the vehicle as a part of this cart item was successfully booked.
        /// </summary>
        /// <value><c>null</c> if the server didn't get any respobse from the server to whether or not vehicle was successfuly booked; otherwse <c>true</c> or <c>false</c>.</value>
        [Reactive]
        public bool? IsSuccessfullyBooked { get; set; }

        /// <summary>
        /// Gets or sets the error message.
        /// </summary>
        /// <value>The error message.</value>
        [Reactive]
        public string ErrorMessage { get; set; }
        #endregion Properties
    }
}
