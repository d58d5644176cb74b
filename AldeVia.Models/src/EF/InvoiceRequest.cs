/*
 * Stores a received invoice request as an EF entity, built from InvoiceRequestDTO by turning its
 * text fields into enums, decimals, dates and child rows. The two dates live in nullable DateTime
 * properties that are not mapped. Each has a JsonIgnored text twin bound to the real column, which
 * formats through ToIso8601 and parses back with DateTime.Parse. Payments, items and options
 * become child entities through their own DTO constructors. Navigation links to the response and
 * audit package are kept out of JSON.
 */
using AldeVia.Models.DTO;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using AldeVia.Models.Helpers;
using System.ComponentModel.DataAnnotations;

namespace AldeVia.Models.EF
{
    [Table("InvoiceRequest")]
    public class InvoiceRequest : BaseTimestampEntity
    {
        /// <summary>
        /// Not stored itself. DateAndTimeOfIssueText moves the value to and from the
        /// DateAndTimeOfIssue column.
        /// </summary>
        [NotMapped]
        public DateTime? DateAndTimeOfIssue { get; set; }

        /// <summary>
        /// Column-facing form of the date. The setter parses any text that passes HasValue and
        /// nulls the date otherwise, so text that cannot be parsed makes DateTime.Parse throw.
        /// JsonIgnore keeps only the DateTime form in serialized output.
        /// </summary>
        [JsonIgnore]
        [Column("DateAndTimeOfIssue")]
        public string DateAndTimeOfIssueText
        {
            get => DateAndTimeOfIssue.ToIso8601();
            set
            {
                if (value.HasValue())
                {
                    this.DateAndTimeOfIssue = DateTime.Parse(value);
                }
                else
                {
                    this.DateAndTimeOfIssue = null;
                }
            }
        }

        public string Cashier { get; set; }
        public string BuyerId { get; set; }
        public string BuyerCostCenterId { get; set; }
        public InvoiceType InvoiceType { get; set; }
        public TransactionType TransactionType { get; set; }
        public List<InvoiceRequestPayment> Payment { get; set; }
        public string InvoiceNumber { get; set; }
        public string ReferentDocumentNumber { get; set; }

        [NotMapped]
        public DateTime? ReferentDocumentDT { get; set; }

        /// <summary>
        /// Same text round trip as DateAndTimeOfIssueText, for the referent document's date.
        /// </summary>
        [JsonIgnore]
        [Column("ReferentDocumentDT")]
        public string ReferentDocumentDTText
        {
            get => ReferentDocumentDT.ToIso8601();
            set
            {
                if (value.HasValue())
                {
                    this.ReferentDocumentDT = DateTime.Parse(value);
                }
                else
                {
                    this.ReferentDocumentDT = null;
                }
            }
        }

        public InvoiceRequestOptions Options { get; set; }
        public List<InvoiceRequestItem> Items { get; set; }

        #region Constructor

        public InvoiceRequest()
        {

        }

        /// <summary>
        /// Each nested collection is mapped only when present: null Payment or Items stay null, and
        /// Options is built only when supplied.
        /// </summary>
        public InvoiceRequest(InvoiceRequestDTO data)
            : this()
        {
            ReturnItemTaxes = data.ReturnItemTaxes;
            DateAndTimeOfIssue = data.DateAndTimeOfIssue.ToUniversalDateTime();
            Cashier = data.Cashier;
            BuyerId = data.BuyerId;
            BuyerCostCenterId = data.BuyerCostCenterId;
            this.InvoiceType = data.InvoiceType.ToEnum<InvoiceType>();
            this.TransactionType = data.TransactionType.ToEnum<TransactionType>();
            this.Payment = data.Payment?.Select(x => new InvoiceRequestPayment(x)).ToList();
            InvoiceNumber = data.InvoiceNumber;
            ReferentDocumentNumber = data.ReferentDocumentNumber;
            ReferentDocumentDT = data.ReferentDocumentDT.ToUniversalDateTime();
            // The check is needed because InvoiceRequestOptions' constructor reads data's members
            // directly and would fail on null.
            if (data.Options != null)
            {
                this.Options = new InvoiceRequestOptions(data.Options);
            }
            this.Items = data.Items?.Select(x => new InvoiceRequestItem(x)).ToList();

        }
        #endregion

        /// <summary>
        /// Copied from the DTO but marked NotMapped, so it lives only in memory and is never
        /// written to the table.
        /// </summary>
        [NotMapped]
        public bool? ReturnItemTaxes { get; set; }

        /// <summary>
        /// Sums the items' TotalAmount, or returns 0 when Items is null. For example, items of
        /// 100.00 and 50.50 give 150.50.
        /// </summary>
        public decimal GetTotalAmount()
        {
            return Items?.Sum(x => x.TotalAmount) ?? 0;
        }

        /// <summary>
        /// Both navigations are JsonIgnored, so serializing a request does not pull in its response
        /// or audit package.
        /// </summary>
        [JsonIgnore]
        public InvoiceResponse InvoiceResponse { get; set; }

        [JsonIgnore]
        public AuditPackage AuditPackage { get; set; }
    }
}
