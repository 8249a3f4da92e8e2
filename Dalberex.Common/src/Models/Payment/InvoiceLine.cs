/*
 * Holds one invoice line as read from JSON, with the same Newtonsoft key mapping and ReactiveUI
 * change notifications as InvoiceDetails; ObservableInvoiceLine extends it and copies from it.
 */
using Newtonsoft.Json;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Dalberex.Common.Models.Payment
{
    public class InvoiceLine : ReactiveObject
    {
        [Reactive, JsonProperty("number")] public string Number { get; set; }
        [Reactive, JsonProperty("title")] public string Title { get; set; }
        [Reactive, JsonProperty("description")] public string Description { get; set; }
        [Reactive, JsonProperty("category")] public string Category { get; set; }
        [Reactive, JsonProperty("type_code")] public string TypeCode { get; set; }
        [Reactive, JsonProperty("unit_price")] public decimal? UnitPrice { get; set; }
        /// <summary>
        /// Quantity is a plain int, so a missing quantity key reads as 0, while the money fields
        /// stay null.
        /// </summary>
        [Reactive, JsonProperty("quantity")] public int Quantity { get; set; }
        [Reactive, JsonProperty("sub_total")] public decimal? SubTotal { get; set; }
        [Reactive, JsonProperty("discount")] public decimal? Discount { get; set; }
        [Reactive, JsonProperty("rounding")] public decimal? Rounding { get; set; }
        [Reactive, JsonProperty("vat")] public decimal? Vat { get; set; }
        [Reactive, JsonProperty("net_total")] public decimal? NetTotal { get; set; }
    }
}
