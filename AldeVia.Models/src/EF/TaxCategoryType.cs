/*
 * Kinds of tax category, with fixed numeric values 0 to 2.
 */
namespace AldeVia.Models.EF
{
    public enum TaxCategoryType
    {
        Tax = 0,
        Deducing = 1,
        Total = 2
    }
}
