/*
 * Implements GetInvoicesAsync on the partial TripService by requesting trip_invoices through
 * DataService.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Dalberex.Common.Models.Payment;

namespace Dalberex.Modules.Vehicle.Services.Trips
{
    public partial class TripService
    {
        public async Task<List<TransactionInvoices>> GetInvoicesAsync()
        {
            var response = await DataService.Get<List<TransactionInvoices>>(BaseServiceName, "trip_invoices");
            // A null response or null Data gives an empty list, so callers never receive null.
            return response?.Data ?? new List<TransactionInvoices>();
        }
    }
}
