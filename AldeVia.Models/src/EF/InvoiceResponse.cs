/*
 * Holds the signed result returned for an invoice request, persisted through EF and serialized to
 * JSON. SdcDateTime round-trips through a JsonIgnored ISO-8601 text column. Byte-array forms of
 * the internal data and signature sit beside their stored string forms but are neither mapped nor
 * serialized. Per-item amounts and tax items are child rows, and GetTotalTaxAmount totals the tax
 * rows.
 */
using AldeVia.Models.TaxCore;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using AldeVia.Models.Helpers;

namespace AldeVia.Models.EF
{
    [Table("InvoiceResponse")]
    public class InvoiceResponse : BaseEntity
    {
        /// <summary>
        /// RequestId and PosInvoiceNumber are stored but hidden from JSON output.
        /// </summary>
        [JsonIgnore]
        public string RequestId { get; set; }
        [JsonIgnore]
        public string PosInvoiceNumber { get; set; }

        public string RequestedBy { get; set; }

        /// <summary>
        /// Non-nullable, so the text setter turns empty column text into DateTime.MinValue rather
        /// than null, unlike the dates on InvoiceRequest.
        /// </summary>
        [NotMapped]
        public DateTime SdcDateTime { get; set; }

        [JsonIgnore]
        [Column("SdcDateTime")]
        public string SdcDateTimeText
        {
            get => SdcDateTime.ToIso8601();
            set
            {
                if (value.HasValue())
                {
                    this.SdcDateTime = DateTime.Parse(value);
                }
                else
                {
                    SdcDateTime = DateTime.MinValue;
                }
            }
        }
        public string InvoiceCounter { get; set; }
        public string InvoiceCounterExtension { get; set; }//{ "type": "string" },
        public string InvoiceNumber { get; set; }
        public string VerificationUrl { get; set; }//{ "type": "string" },
        public string VerificationQRCode { get; set; }//{ "type": "string" },
        public string Journal { get; set; }

        public string SignedBy { get; set; }//{ "type": "string" },
        /// <summary>
        /// Not mapped and JsonIgnored. Only the string properties beside these byte arrays reach
        /// the table or the JSON.
        /// </summary>
        [NotMapped]
        [JsonIgnore]
        public byte[] EncryptedInternalDataByteArray { get; set; }
        public string EncryptedInternalData { get; set; }//{ "type": "string" },
        [NotMapped]
        [JsonIgnore]
        public byte[] SignatureByteArray { get; set; }
        public string Signature { get; set; }//{ "type": "string" },
        public int TotalCounter { get; set; }//{ "type": "integer", "minimum": 0, "maximum": 99999999999 },
        public int TransactionTypeCounter { get; set; }//{ "type": "integer", "minimum": 0, "maximum": 99999999999 },
        public decimal TotalAmount { get; set; }//{ "type": "number", "minimum": -999999999.99, "maximum": 999999999.99 }
        public int TaxGroupRevision { get; set; }//"type": "integer", "minimum": 0, "maximum": 99999
        public string BusinessName { get; set; }//EFIRreceipt
        public string Tin { get; set; }//EFIRreceipt
        public string LocationName { get; set; }//EFIRreceipt
        public string Address { get; set; }//EFIRreceipt
        public string District { get; set; }//EFIRreceipt
        public string Mrc { get; set; }//EFIRreceipt
        /// <summary>
        /// Sums the Amount of every tax item, returning 0 when TaxItems is null. For example, 3.33
        /// and 1.67 give 5.00.
        /// </summary>
        public decimal GetTotalTaxAmount()
        {
            return this.TaxItems?.Sum(x => x.Amount) ?? 0;
        }
        /// <summary>
        /// Every new instance starts with "success" until a caller overwrites it.
        /// </summary>
        public string Messages { get; set; } = "success";

        [JsonIgnore]
        public InvoiceRequest InvoiceRequest { get; set; }
        /// <summary>
        /// Left null by default, unlike TaxItems below.
        /// </summary>
        public List<InvoiceResponseItem> Items { get; set; }
        /// <summary>
        /// Starts as an empty list, so GetTotalTaxAmount returns 0 on a fresh response.
        /// </summary>
        public List<InvoiceResponseTaxItem> TaxItems { get; set; } = new List<InvoiceResponseTaxItem>();//EFIRreceipt

        public InvoiceResponse()
        {

        }
    }
}
