/*
 * Stores one tax line of a response: category type, label, rate, category name and tax amount.
 * InvoiceResponse.GetTotalTaxAmount sums these Amount values.
 */
using AldeVia.Models.TaxCore;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations.Schema;
using AldeVia.Models.Helpers;

namespace AldeVia.Models.EF
{
    [Table("InvoiceResponseTaxItem")]
    public class InvoiceResponseTaxItem : BaseEntity
    {
        /// <summary>
        /// Hidden from JSON along with the link fields, so serialized tax items show only the
        /// schema fields noted beside them.
        /// </summary>
        [JsonIgnore]
        public int CategoryOrderId { get; set; }

        public int CategoryType { get; set; }//{ "type": "integer", "enum": [ 0, 1 ] }
        public string Label { get; set; }//{ "type": "string" }
        public decimal Amount { get; set; }//{ "type": "number", "minimum": -99999999.99, "maximum": 99999999.99 } 
        public decimal Rate { get; set; }//{ "type": "number" }
        public string CategoryName { get; set; }//{ "type": "string" }

        [JsonIgnore]
        public int InvoiceResponseId { get; set; }
        [JsonIgnore]
        public InvoiceResponse InvoiceResponse { get; set; }
    }
}
