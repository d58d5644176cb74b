/*
 * Stores a revision of tax rate groups, tied to a secure element, with a list of categories.
 * ValidFrom round-trips through an ISO-8601 text column.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using AldeVia.Models.Helpers;

namespace AldeVia.Models.EF
{
    [Table("TaxRateGroup")]
    public class TaxRateGroup
    {
        [Key]
        [JsonIgnore]
        public int Id { get; set; }
        public int GroupId { get; set; }

        [NotMapped]
        public DateTime ValidFrom { get; set; }

        [JsonIgnore]
        [Column("ValidFrom")]
        public string ValidFromText
        {
            get => ValidFrom.ToIso8601();
            set
            {
                // Parses with no empty check, so null or empty text throws, unlike the nullable
                // date setters elsewhere.
                this.ValidFrom = DateTime.Parse(value);
            }
        }

        [JsonIgnore]
        public string TimeCreated { get; set; } = DateTime.Now.ToIso8601();

        public List<TaxCategory> TaxCategories { get; set; }

        [JsonIgnore]
        public SecureElement SecureElement { get; set; }
        [JsonIgnore]
        public int SecureElementId { get; set; }
    }
}
