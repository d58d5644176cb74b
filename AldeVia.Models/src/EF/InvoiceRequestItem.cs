/*
 * Holds one invoice line as an entity, turning the DTO's text quantity and prices into decimals
 * and each label string into a child row. Labels reflects those rows back as a plain string list
 * for JSON output, while the rows themselves stay hidden.
 */
using AldeVia.Models.DTO;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using AldeVia.Models.Helpers;

namespace AldeVia.Models.EF
{
    [Table("InvoiceRequestItem")]
    public class InvoiceRequestItem : BaseEntity
    {
        [JsonIgnore]
        public int InvoiceRequestId { get; set; }
        [JsonIgnore]
        public InvoiceRequest InvoiceRequest { get; set; }

        /// <summary>
        /// Both NotMapped and JsonIgnored, so it lasts only for the in-memory lifetime of the
        /// object.
        /// </summary>
        [JsonIgnore]
        [NotMapped]
        public string ClientId { get; set; }

        public string Gtin { get; set; }
        public string Name { get; set; }
        public decimal Quantity { get; set; }
        public decimal UnitPrice { get; set; }
        public decimal TotalAmount { get; set; }

        /// <summary>
        /// Read-only view of ItemLabels. It is null when ItemLabels is null, and has no setter, so
        /// deserializing JSON cannot fill it.
        /// </summary>
        public List<string> Labels => ItemLabels?.Select(x => x.Label).ToList();

        [JsonIgnore]
        public List<InvoiceRequestItemLabel> ItemLabels { get; set; }

        #region Constructor

        public InvoiceRequestItem()
        {

        }

        public InvoiceRequestItem(InvoiceRequestItemDTO data)
            : this()
        {
            Gtin = data.Gtin;
            Name = data.Name;
            // Passes 3 to ToDecimal for the quantity and 2 for both money fields.
            Quantity = data.Quantity.ToDecimal(3);
            UnitPrice = data.UnitPrice.ToDecimal(2);
            TotalAmount = data.TotalAmount.ToDecimal(2);
            ItemLabels = data.Labels?.Select(x => new InvoiceRequestItemLabel(x)).ToList();
            ClientId = data.ClientId;
        }
        #endregion
    }
}
