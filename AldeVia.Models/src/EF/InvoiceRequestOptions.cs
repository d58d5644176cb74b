/*
 * Stores a request's two textual option flags as a row linked to its InvoiceRequest. The flags are
 * copied from InvoiceRequestOptionsDTO as text, without parsing.
 */
using AldeVia.Models.DTO;
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations.Schema;

namespace AldeVia.Models.EF
{
    [Table("InvoiceRequestOptions")]
    public class InvoiceRequestOptions : BaseEntity
    {
        [JsonIgnore]
        public InvoiceRequest InvoiceRequest { get; set; }

        public string OmitQRCodeGen { get; set; }
        public string OmitTextualRepresentation { get; set; }
        #region Constructor

        public InvoiceRequestOptions()
        {

        }

        /// <summary>
        /// Copies only the two flags. The DTO's JournalWidth is not carried over.
        /// </summary>
        public InvoiceRequestOptions(InvoiceRequestOptionsDTO data)
            : this()
        {
            OmitQRCodeGen = data.OmitQRCodeGen;
            OmitTextualRepresentation = data.OmitTextualRepresentation;
        }
        #endregion
    }
}
