/*
 * One labelled rate inside a tax category. The key and the category link are hidden from JSON.
 */
using Newtonsoft.Json;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace AldeVia.Models.EF
{
    [Table("TaxRate")]
    public class TaxRate
    {
        [Key]
        [JsonIgnore]
        public int TaxRateId { get; set; }
        public string Label { get; set; }
        public decimal Rate { get; set; }

        [JsonIgnore]
        public TaxCategory TaxCategory { get; set; }
        [JsonIgnore]
        public int TaxCategoryId { get; set; }
    }
}
