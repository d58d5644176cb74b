/*
 * Transaction direction: Sale (0) or Refund (1).
 */
namespace AldeVia.Models.EF
{
    public enum TransactionType
    {
        Sale = 0,
        Refund = 1
    }
}
