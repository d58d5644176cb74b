/*
 * Entity for the AuditPackage table. Newtonsoft.Json serializes only Key, Iv and Payload, because
 * Id and every other property here carry JsonIgnore.
 */
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;

namespace AldeVia.Models.EF
{
    [Table("AuditPackage")]
    public class AuditPackage : BaseEntity
    {
        public string Key { get; set; }

        public string Iv { get; set; }

        public string Payload { get; set; }

        [JsonIgnore]
        public int? Status { get; set; }
        [JsonIgnore]
        public string? Name { get; set; }
        [JsonIgnore]
        public AuditStatus? AuditStatus { get; set; }
        [JsonIgnore]
        public InvoiceRequest? InvoiceRequest { get; set; }
        /// <summary>
        /// SecureElementId is non-nullable, so under EF conventions every package row must
        /// reference a SecureElement.
        /// </summary>
        [JsonIgnore]
        public SecureElement SecureElement { get; set; }
        [JsonIgnore]
        public int SecureElementId { get; set; }
    }
}
