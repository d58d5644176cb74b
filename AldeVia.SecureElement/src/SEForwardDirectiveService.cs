/*
 * Passes a base64-encoded command through to the secure element and reports whether the sum in its
 * reply has reached three quarters of the threshold. The reply carries two 7-byte big-endian
 * amounts, laid out as in SEAmountStatusService and decoded with the same base class helper. A
 * failed reader lookup, a bad status or an exception is reported as an error.
 */
using Microsoft.Extensions.Logging;
using AldeVia.Models.Response;
using PCSC.Iso7816;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace AldeVia.SecureElement
{
    public class SEForwardDirectiveService : SEBaseService
    {
        public SEForwardDirectiveService(ILogger<SEForwardDirectiveService> logger)
            : base(logger)
        {
        }

        public async Task<ServiceResponse<bool>> Forward(string base64Command)
        {
            var response = new ServiceResponse<bool>();

            try
            {
                var readerResponse = await GetReader();
                if (readerResponse.Success)
                {
                    var responseApdu = await RunApdu(ForwardCommand(base64Command));
                    if (responseApdu.SW1 != 0x90)
                    {
                        response.AddError(AldeVia.Models.Response.StatusCode.UnsuccessfulCommunicationWithSecurityElement, "Error forwarding command to SE");
                    }
                    else
                    {
                        var data = responseApdu.GetData();
                        // The first 7 bytes of the reply are the sum and the next 7 the threshold.
                        // Both are raw unscaled integers.
                        var sum = AmountFrom7ByteBigEndianArray(data.Take(7));
                        var threshold = AmountFrom7ByteBigEndianArray(data.Skip(7).Take(7));

                        // The ratio is compared in decimal: sum 750 and threshold 1000 give 0.75,
                        // so the result is true, while 749 gives false. A zero threshold makes the
                        // division throw, and the catch reports it.
                        response.Data = ((decimal)sum / (decimal)threshold) >= 0.75M;
                    }
                }
                else
                {
                    response.AddError(readerResponse.Status);
                }
            }
            catch (Exception ex)
            {
                var message = "Unable to forward command to smart SE";
                _logger.LogError(ex, message);

                response.AddError(AldeVia.Models.Response.StatusCode.UnsuccessfulCommunicationWithSecurityElement, message);
            }

            return response;
        }

        protected CommandApdu ForwardCommand(string base64Command)
        {
            // Case 4 extended: the decoded command is sent and response data is expected. Invalid
            // base64 throws before anything is transmitted, and Forward's catch reports it.
            return new CommandApdu(IsoCase.Case4Extended, _reader.ActiveProtocol)
            {
                CLA = 0x88,
                INS = 0x40,
                P1 = 0x04,
                P2 = 0x00,
                Data = Convert.FromBase64String(base64Command),
            };
        }
    }
}
