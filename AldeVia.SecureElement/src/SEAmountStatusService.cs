/*
 * Reads two amounts from the secure element, a running sum and a limit, by sending one command
 * after GetReader in the base class has connected to a card. The response data is split into two
 * consecutive 7-byte big-endian fields, and the base helper turns each into an unsigned integer. A
 * failed reader lookup, a non-success status word or an exception becomes an error on the returned
 * ServiceResponse instead of propagating. SEAuditService calls IsAudtRequired to attach these
 * amounts to an audit request.
 */
using Microsoft.Extensions.Logging;
using PCSC.Iso7816;
using System;
using System.Linq;
using System.Threading.Tasks;
using AldeVia.Models.Response;
using AldeVia.SecureElement.Models;

namespace AldeVia.SecureElement
{
    public class SEAmountStatusService : SEBaseService
    {
        public SEAmountStatusService(ILogger<SEAmountStatusService> logger)
            : base(logger)
        {
        }

        public async Task<ServiceResponse<AuditRequiredResponse>> IsAudtRequired()
        {
            var response = new ServiceResponse<AuditRequiredResponse>();

            try
            {
                var readerResponse = await GetReader();
                if (readerResponse.Success)
                {
                    var responseApdu = await RunApdu(GetAmountStatus());
                    // In ISO 7816, SW1 0x90 means the card completed the command. SW2 is not
                    // checked, so any 0x90xx reply counts as success.
                    if (responseApdu.SW1 != 0x90)
                    {
                        response.AddError(AldeVia.Models.Response.StatusCode.UnsuccessfulCommunicationWithSecurityElement, "Error getting amount");
                    }
                    else
                    {
                        var data = responseApdu.GetData();

                        // Bytes 0-6 hold the sum and bytes 7-13 the limit. For example, a sum
                        // field of 00 00 00 00 00 30 3A gives Sum 12346. The values are the raw
                        // integers the card sends.
                        response.Data = new AuditRequiredResponse
                        {
                            Sum = AmountFrom7ByteBigEndianArray(data.Take(7)),
                            Limit = AmountFrom7ByteBigEndianArray(data.Skip(7).Take(7))
                        };
                    }
                }
                else
                {
                    response.AddError(readerResponse.Status);
                }
            }
            catch (Exception ex)
            {
                var message = "Unable to get amount from SE";
                _logger.LogError(ex, message);

                response.AddError(AldeVia.Models.Response.StatusCode.UnsuccessfulCommunicationWithSecurityElement, message);
            }

            return response;
        }

        /// <summary>
        /// This is ISO case 2 short: no command data is sent and response data is expected. It
        /// reads _reader.ActiveProtocol, so it must only be built after GetReader has set _reader.
        /// </summary>
        protected CommandApdu GetAmountStatus()
        {
            return new CommandApdu(IsoCase.Case2Short, _reader.ActiveProtocol)
            {
                CLA = 0x88,
                INS = 0x14,
                P1 = 0x04,
                P2 = 0x00,
            };
        }
    }
}
