/*
 * One tax category within a tax rate group, with its order, name, type and rates. Its key and
 * group link are JsonIgnored.
 */
using AldeVia.Models.TaxCore;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace AldeVia.Models.EF
{
    [Table("TaxCategory")]
    public class TaxCategory
    {
        [Key]
        [JsonIgnore]
        public int CategoryId { get; set; }

        public int OrderId { get; set; }
        public string Name { get; set; }

        public TaxCategoryType CategoryType { get; set; }

        public List<TaxRate> TaxRates { get; set; }

        [JsonIgnore]
        public TaxRateGroup TaxRateGroup { get; set; }
        [JsonIgnore]
        public int TaxRateGroupId { get; set; }
    }
}
