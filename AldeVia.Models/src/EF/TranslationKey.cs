/*
 * Keys for the translated receipt and message texts, numbered implicitly from zero, so inserting a
 * member shifts the value of every member after it. They cover receipt headings, column titles and
 * totals, then error and email texts. Groups with a suffix, such as TransactionType_,
 * InvoiceType_, PaymentType_ and InvoiceTypeAbreviation_, pair by suffix with the members of the
 * matching enums.
 */
namespace AldeVia.Models.EF
{
    public enum TranslationKey
    {
        TaxNumber,
        Company,
        Store,
        Address,
        District,
        Items,
        Label,

        ThisIsNotFiscalReceipt,

        Cashier,
        PosNumber,
        /// <summary>
        /// Suffixes here and below match the TransactionType, InvoiceType and PaymentType member
        /// names.
        /// </summary>
        TransactionType_Sale,
        TransactionType_Refund,
        InvoiceType_Normal,
        InvoiceType_Proforma,
        InvoiceType_Copy,
        InvoiceType_Training,
        InvoiceType_Advance,
        Name,
        Price,
        QuanityShort,
        Total,
        TotalPurchase,
        PaymentType_Other,
        PaymentType_Cash,
        PaymentType_Card,
        PaymentType_Check,
        PaymentType_WireTransfer,
        PaymentType_Voucher,
        PaymentType_MobileMoney,

        Title,//TaxRate
        Rate,
        Tax,
        TotalTaxAmount,
        SdcDateTime,
        SdcInvoiceNumber,
        InvoiceCounter,
        FiscalReceiptStart,
        FiscalReceiptEnd,

        ReferentDocumentNumber,
        ReferentDocumentDateTime,

        TotalRefund,//Ukupan iznos refundiranja:
        BuyerId,
        InvoiceTypeAbreviation_Normal,
        InvoiceTypeAbreviation_Proforma,
        InvoiceTypeAbreviation_Copy,
        InvoiceTypeAbreviation_Training,
        InvoiceTypeAbreviation_Advance,
        CurrencyCode,
        BuyerCostCenter,
        PosTime,

        /// <summary>
        /// Error and email texts, separate from the receipt layout keys above.
        /// </summary>
        ErrorPinIsRequired,
        ErrorCertificateExpired,
        EmailSubject,
        EmailBody,

        ErrorUnhandled,
        ErrorDirectoryNotFound,
        ErrorUnableToWriteFile,
        ErrorNotInitialized,
        ErrorLicenseExpired
    }
}
