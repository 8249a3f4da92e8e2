/*
 * Promo data as returned by the user-promos calls, plus the request to activate a promo code.
 * Nearly every field can be null, so readers must handle missing values. Titles and descriptions
 * come in En and Ar variants, and each amount detail ties an amount to a trip duration and vehicle
 * categories.
 */
namespace Dalberex.Modules.Payment.Models.Booking
{
    public class Promo
    {
        public int? Id { get; set; }
        public string TitleEn { get; set; }
        public string TitleAr { get; set; }
        public string DescriptionEn { get; set; }
        public string DescriptionAr { get; set; }
        public string Icon { get; set; }
        public string UserCode { get; set; }
        public string MaximumAmountOfPromo { get; set; }
        public int? Status { get; set; }
        public int? Category { get; set; }
        public int? PromoCodeTypeId { get; set; }
        public string EndDate { get; set; }
        public bool? IsOneUserUse { get; set; }
        public int? UsageTimes { get; set; }
        public decimal[] AllAmounts { get; set; }
        public PromoAmountDetail[] AmountDetails { get; set; }
    }

    public class PromoAmountDetail
    {
        public decimal? Amount { get; set; }
        public int? TripDuration { get; set; }
        public string[] VehicleCategories { get; set; }
    }

    /// <summary>
    /// UserType is a plain int here, and GetUserPromos also takes a user type id as an int.
    /// </summary>
    public class PromoCodeRequest
    {
        public string PromoCode { get; set; }
        public int UserType { get; set; }
    }
}
