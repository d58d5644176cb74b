/*
 * Carries an invoice request as it arrives on the wire, with dates, enum choices, amounts and
 * quantities all held as text. The InvoiceRequest entity constructor reads this object and
 * converts each field into a typed value or a child entity. The nested item, options and payment
 * DTOs are mapped the same way by their own entity constructors. ToString gives the request's
 * Newtonsoft JSON, including every nested list and object.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace AldeVia.Models.DTO
{
    public class InvoiceRequestDTO
    {
        public string RequestId { get; set; }
        /// <summary>
        /// InvoiceRequest's constructor passes this text through ToUniversalDateTime, and
        /// ReferentDocumentDT gets the same treatment.
        /// </summary>
        public string DateAndTimeOfIssue { get; set; }
        public string Cashier { get; set; }
        public string BuyerId { get; set; }
        public string BuyerCostCenterId { get; set; }
        /// <summary>
        /// Converted with ToEnum&lt;InvoiceType&gt; in the entity constructor. TransactionType
        /// below is handled the same way with ToEnum&lt;TransactionType&gt;.
        /// </summary>
        public string InvoiceType { get; set; }
        public string TransactionType { get; set; }
        /// <summary>
        /// May be null. The entity constructor uses ?. here, so a null list leaves the entity's
        /// Payment null instead of empty.
        /// </summary>
        public List<InvoiceRequestPaymentDTO> Payment { get; set; }
        public string InvoiceNumber { get; set; }
        public string ReferentDocumentNumber { get; set; }
        public string ReferentDocumentDT { get; set; }

        public InvoiceRequestOptionsDTO Options { get; set; }
        /// <summary>
        /// A null list leaves the entity's Items null, and InvoiceRequest.GetTotalAmount then
        /// returns 0.
        /// </summary>
        public List<InvoiceRequestItemDTO> Items { get; set; }

        public int? JournalWidth { get; set; }

        public bool? ReturnItemTaxes { get; set; }
        public string NonFiscalText { get; set; }


        public override string ToString()
        {
            // JsonConvert.SerializeObject walks the whole object graph, so the output includes
            // items, payments and options.
            return JsonConvert.SerializeObject(this);
        }
    }

    public class InvoiceRequestItemDTO
    {
        public string ClientId { get; set; }

        public string Gtin { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// InvoiceRequestItem passes 3 to ToDecimal for Quantity, and 2 for UnitPrice and
        /// TotalAmount.
        /// </summary>
        public string Quantity { get; set; }
        public string UnitPrice { get; set; }
        public string TotalAmount { get; set; }
        /// <summary>
        /// Each string becomes one InvoiceRequestItemLabel row.
        /// </summary>
        public List<string> Labels { get; set; }
    }

    public class InvoiceRequestOptionsDTO
    {
        public string OmitQRCodeGen { get; set; }
        public string OmitTextualRepresentation { get; set; }

        public int? JournalWidth { get; set; }
    }

    public class InvoiceRequestPaymentDTO
    {
        /// <summary>
        /// InvoiceRequestPayment converts this with ToDecimal(2), and PaymentType with
        /// ToEnum&lt;PaymentType&gt;.
        /// </summary>
        public string Amount { get; set; }
        public string PaymentType { get; set; }
    }
}
