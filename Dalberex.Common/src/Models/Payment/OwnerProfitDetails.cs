/*
 * Plain settable container of a vehicle's market value, total earnings, depreciation and earnings
 * goals.
 */
namespace Dalberex.Common.Models.Payment
{
    public class OwnerProfitDetails
    {
        #region Properties

        public string VehicleCode { get; set; }

        public double MarketValue { get; set; }

        public double TotalEarnings { get; set; }

        public double Depreciation { get; set; }

        /// <summary>
        /// Each goal entry is nullable, so individual goals can be absent.
        /// </summary>
        public double?[] EarningsGoals { get; set; }

        #endregion
    }
}
