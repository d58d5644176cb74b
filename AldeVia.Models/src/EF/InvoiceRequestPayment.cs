/*
 * Stores one payment of an invoice request, with the amount as a decimal and the method as a
 * PaymentType value, both converted from the DTO's text.
 */
using AldeVia.Models.DTO;
using System.ComponentModel.DataAnnotations.Schema;
using Newtonsoft.Json;
using AldeVia.Models.Helpers;

namespace AldeVia.Models.EF
{
    [Table("InvoiceRequestPayment")]
    public class InvoiceRequestPayment : BaseEntity
    {
        [JsonIgnore]
        public int InvoiceRequestId { get; set; }
        [JsonIgnore]
        public InvoiceRequest InvoiceRequest { get; set; }

        public decimal Amount { get; set; }
        public PaymentType PaymentType { get; set; }

        #region Constructor

        public InvoiceRequestPayment()
        {

        }

        public InvoiceRequestPayment(InvoiceRequestPaymentDTO data)
            : this()
        {
            // ToDecimal is called with 2 here. ToEnum maps the text to a PaymentType member.
            Amount = data.Amount.ToDecimal(2);
            PaymentType = data.PaymentType.ToEnum<PaymentType>();
        }
        #endregion
    }
}
