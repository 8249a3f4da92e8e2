/*
 * Extends InvoiceLine with a style, a HasLine flag and a PostFix string. The copy constructor
 * copies all twelve line fields from an existing InvoiceLine into a new instance, sets HasLine to
 * false and the style to Default, and leaves PostFix null.
 */
using Dalberex.Common.Enums;

namespace Dalberex.Common.Models.Payment
{
    public sealed class ObservableInvoiceLine : InvoiceLine
    {
        /// <summary>
        /// These three properties lack [Reactive], so changing them raises no change notification;
        /// without JsonProperty, Newtonsoft would use their C# names.
        /// </summary>
        public InvoiceLineStyle InvoiceLineStyle { get; set; }
        public bool HasLine { get; set; }
        public string PostFix { get; set; }

        public ObservableInvoiceLine()
        {
        }
        
        public ObservableInvoiceLine(InvoiceLine invoiceLine) : base()
        {
            // A null invoiceLine throws NullReferenceException here.
            Number = invoiceLine.Number;
            Description = invoiceLine.Description;
            UnitPrice = invoiceLine.UnitPrice;
            Quantity = invoiceLine.Quantity;
            SubTotal = invoiceLine.SubTotal;
            Discount = invoiceLine.Discount;
            Vat = invoiceLine.Vat;
            TypeCode = invoiceLine.TypeCode;
            Category = invoiceLine.Category;
            NetTotal = invoiceLine.NetTotal;
            Title = invoiceLine.Title;
            Rounding = invoiceLine.Rounding;
            HasLine = false;
            InvoiceLineStyle = InvoiceLineStyle.Default;
        }
    }
}
