/*
 * Payment methods with fixed values from 0 (Other) to 6.
 */
namespace AldeVia.Models.EF
{
    public enum PaymentType
    {
        Other = 0,
        Cash = 1,
        Card = 2,
        Check = 3,
        WireTransfer = 4,
        Voucher = 5,
        MobileMoney = 6
    }
}
