/*
 * Stores one item-level amount of a response, keyed by ClientId and linked to its InvoiceResponse.
 * Unlike the NotMapped ClientId on InvoiceRequestItem, this ClientId is stored and serialized.
 */
using AldeVia.Models.TaxCore;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations.Schema;
using AldeVia.Models.Helpers;

namespace AldeVia.Models.EF
{
    [Table("InvoiceResponseItem")]
    public class InvoiceResponseItem : BaseEntity
    {
        //EFIRreceipt
        public string ClientId { get; set; }
        public decimal Amount { get; set; }//{ "type": "number", "minimum": -99999999.99, "maximum": 99999999.99 }

        [JsonIgnore]
        public int InvoiceResponseId { get; set; }

        [JsonIgnore]
        public InvoiceResponse InvoiceResponse { get; set; }

    }
}
