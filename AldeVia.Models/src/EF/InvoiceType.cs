/*
 * Invoice kinds with fixed values from 0 (Normal) to 4 (Advance).
 */
namespace AldeVia.Models.EF
{
    public enum InvoiceType
    {
        Normal = 0,
        Proforma = 1,
        Copy = 2,
        Training = 3,
        Advance = 4
    }
}
