/*
 * Stores a secure element's identity, service URLs and configuration, together with its audit
 * packages and tax rate groups.
 */
using AldeVia.Models.TaxCore;
using Newtonsoft.Json;
using System.Collections.Generic;
using AldeVia.Models.Helpers;
using System.ComponentModel.DataAnnotations.Schema;

namespace AldeVia.Models.EF
{
    [Table("SecureElement")]
    public class SecureElement : BaseTimestampEntity
    {
        public string Uid { get; set; }

        /// <summary>
        /// True only when the stored integer is exactly 1. Zero and every other value read as
        /// false.
        /// </summary>
        [NotMapped]
        public bool Initialized => InitializedInt == 1;

        [Column("Initialized")]
        public int InitializedInt { get; set; }

        public string NtpServiceUrl { get; set; }

        public string TaxCoreConfiguration { get; set; }
        public string VerificationUrl { get; set; }
        public string TaxCoreApi { get; set; }

        public List<AuditPackage> AuditPackages { get; set; }
        public List<TaxRateGroup> TaxRateGroups { get; set; }
    }
}
