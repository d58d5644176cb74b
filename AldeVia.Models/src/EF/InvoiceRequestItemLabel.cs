/*
 * Stores a single label of an invoice item as its own row, linked to the item by
 * InvoiceRequestItemId. InvoiceRequestItem creates these from the DTO's label strings.
 */
using AldeVia.Models.DTO;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;
using AldeVia.Models.Helpers;

namespace AldeVia.Models.EF
{
    [Table("InvoiceRequestItemLabel")]
    public class InvoiceRequestItemLabel : BaseEntity
    {
        /// <summary>
        /// The key and navigation are JsonIgnored, so a label serializes as its Label text alone.
        /// </summary>
        [JsonIgnore]
        public int InvoiceRequestItemId { get; set; }
        [JsonIgnore]
        public InvoiceRequestItem InvoiceRequestItem { get; set; }

        public string Label { get; set; }

        #region Constructor

        public InvoiceRequestItemLabel()
        {

        }

        public InvoiceRequestItemLabel(string data)
            : this()
        {
            Label = data;
        }

        #endregion
    }
}
