/*
 * Holds the current tax rate group and the full list of groups, both optional.
 */
using AldeVia.Models.EF;

namespace AldeVia.Models.TaxCore
{
    public class TaxRatesResponse
    {
        public TaxRateGroup? CurrentTaxRates { get; set; }
        public List<TaxRateGroup>? AllTaxRates { get; set; }
    }
}
