/*
 * Signs an invoice on the secure element card. It finds the reader, verifies the PIN, sends a
 * signing APDU built from the invoice, and writes the counters, encrypted internal data and
 * signature from the card's reply into the invoice's response object. Failures are not thrown:
 * each becomes a status code in the caller's error container, and any exception is logged and
 * recorded as a communication failure. GetReader, RunApdu, PINVerify and GetPinStatus come from
 * the base service, and SignInvoiceCommand, which reads _reader.ActiveProtocol, is called only
 * after GetReader has succeeded and the PIN is accepted.
 */
using Microsoft.Extensions.Logging;
using AldeVia.Models.EF;
using AldeVia.Models.Helpers;
using AldeVia.Models.Interfaces;
using AldeVia.Models.Response;
using AldeVia.SecureElement.Models;
using PCSC.Iso7816;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace AldeVia.SecureElement
{
    public class SESignInvoiceService : SEBaseService
    {
        public SESignInvoiceService(ILogger<SESignInvoiceService> logger)
            : base(logger)
        {
        }

        /// <summary>
        /// The caller learns of failure only through errorContainer, and of success only through
        /// the filled-in request.InvoiceRequest.InvoiceResponse.
        /// </summary>
        public async Task SignInvoice(SignInvoiceRequest request, IErrorContainer errorContainer)
        {
            try
            {
                var readerResponse = await GetReader();
                if (!readerResponse.Success)
                {
                    errorContainer.AddError(AldeVia.Models.Response.StatusCode.UnsuccessfulCommunicationWithSecurityElement);
                    return;
                }

                // The PIN check comes before signing; any status other than PinIsCorrect is passed
                // on to the caller as it is and stops the flow.
                var pinStatus = GetPinStatus(await RunApdu(PINVerify(request.Pin)));
                if (pinStatus != AldeVia.Models.Response.StatusCode.PinIsCorrect)
                {
                    errorContainer.AddError(pinStatus);
                    return;
                }

                var responseApdu = await RunApdu(SignInvoiceCommand(request.InvoiceRequest));
                // Status word 69 85 is read as a locked card; any SW1 other than 0x90 counts as
                // failed communication, while SW1 0x90 is taken as success whatever SW2 is.
                if (responseApdu.SW1 == 0x69 && responseApdu.SW2 == 0x85)
                {
                    errorContainer.AddError(AldeVia.Models.Response.StatusCode.SecurityElementIsLocked);
                }
                else if (responseApdu.SW1 != 0x90)
                {
                    errorContainer.AddError(AldeVia.Models.Response.StatusCode.UnsuccessfulCommunicationWithSecurityElement);
                }
                else
                {
                    // echoed header (57), transaction type counter (4), total counter (4), encrypted internal data (256), signature (256)
                    var data = responseApdu.GetData();
                    var invoiceResponse = request.InvoiceRequest.InvoiceResponse;
                    // The two 4-byte big-endian counters sit at offsets 57 and 61. Reverse turns
                    // them around for BitConverter, which reads little-endian on common hardware,
                    // so bytes 00 00 01 02 give 258. Values above 2147483647 come out negative
                    // after the int cast.
                    invoiceResponse.TransactionTypeCounter = (int)BitConverter.ToUInt32(data.Skip(57).Take(4).Reverse().ToArray());
                    invoiceResponse.TotalCounter = (int)BitConverter.ToUInt32(data.Skip(61).Take(4).Reverse().ToArray());
                    // Encrypted data spans bytes 65 to 320 and the signature bytes 321 to 576; if
                    // the reply is shorter, Skip and Take yield fewer bytes instead of throwing.
                    invoiceResponse.EncryptedInternalDataByteArray = data.Skip(65).Take(256).ToArray();
                    invoiceResponse.EncryptedInternalData = Convert.ToBase64String(invoiceResponse.EncryptedInternalDataByteArray);
                    invoiceResponse.SignatureByteArray = data.Skip(321).Take(256).ToArray();
                    invoiceResponse.Signature = Convert.ToBase64String(invoiceResponse.SignatureByteArray);
                }
            }
            catch (Exception ex)
            {
                var message = "Unable to sign invoice on SE";
                _logger.LogError(ex, message);

                errorContainer.AddError(AldeVia.Models.Response.StatusCode.UnsuccessfulCommunicationWithSecurityElement);
            }
        }

        /// <summary>
        /// The payload is built in this order: an 8-byte big-endian Unix time in milliseconds, the
        /// TIN and the buyer id through ToByteArray(20), invoice type and transaction type as one
        /// byte each, a 7-byte total, and the tax item count. Then, for each item, it adds the
        /// category, the first label character as 2 bytes, the rate times 100 as 2 bytes and a
        /// 7-byte amount.
        /// </summary>
        protected CommandApdu SignInvoiceCommand(InvoiceRequest invoiceRequest)
        {
            var invoiceResponse = invoiceRequest.InvoiceResponse;
            var data = new List<byte>();
            // A DateTimeOffset built from a DateTime takes its Kind into account, so a local or
            // unspecified time is converted using the machine's local offset.
            data.AddRange(ConvertUInt64To8ByteBigEndianArray((ulong)new DateTimeOffset(invoiceResponse.SdcDateTime).ToUnixTimeMilliseconds()));
            data.AddRange(invoiceResponse.Tin.ToByteArray(20));
            data.AddRange(invoiceRequest.BuyerId.ToByteArray(20));
            data.Add((byte)invoiceRequest.InvoiceType);
            data.Add((byte)invoiceRequest.TransactionType);
            data.AddRange(ConvertAmountToUInt64_7ByteBigEndianArray(invoiceResponse.TotalAmount));
            // The count is a single byte, so more than 255 tax items would wrap around.
            data.Add((byte)invoiceResponse.TaxItems.Count);
            foreach (var taxItem in invoiceResponse.TaxItems)
            {
                data.Add((byte)taxItem.CategoryType);
                data.AddRange(BitConverter.GetBytes((ushort)taxItem.Label[0]).Reverse());
                // A rate of 20 becomes 2000, sent as 07 D0; the ushort cast drops any fraction
                // left after multiplying by 100, and Label[0] throws on an empty label.
                data.AddRange(BitConverter.GetBytes((ushort)(taxItem.Rate * 100)).Reverse());
                data.AddRange(ConvertAmountToUInt64_7ByteBigEndianArray(taxItem.Amount));
            }

            // Case 4 extended uses extended lengths for both the command data and the expected
            // reply, and the roughly 577-byte reply needs them.
            return new CommandApdu(IsoCase.Case4Extended, _reader.ActiveProtocol)
            {
                CLA = 0x88,
                INS = 0x13,
                P1 = 0x04,
                P2 = 0x00,
                Data = data.ToArray(),
            };
        }
    }
}
