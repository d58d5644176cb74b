/*
 * Pairs an optional InvoiceRequest with its InvoiceResponse. ToString gives JSON without null
 * members.
 */
using AldeVia.Models.EF;
using AldeVia.Models.Helpers;

namespace AldeVia.Models.TaxCore
{
    public class AuditData
    {
        public InvoiceRequest? Request { get; set; }
        public InvoiceResponse? Result { get; set; }
        public override string ToString() => this.ToJson();

    }
}
