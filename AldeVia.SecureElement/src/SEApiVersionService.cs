/*
 * Asks the secure element for its API version and formats it as a dotted string of three numbers.
 * GetReader selects and connects a card, RunApdu sends the command, and any failure is recorded on
 * the ServiceResponse rather than thrown.
 */
using Microsoft.Extensions.Logging;
using AldeVia.Models.Response;
using PCSC.Iso7816;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace AldeVia.SecureElement
{
    public class SEApiVersionService : SEBaseService
    {
        public SEApiVersionService(ILogger<SEApiVersionService> logger)
            : base(logger)
        {
        }

        public async Task<ServiceResponse<string>> GetVersion()
        {
            var response = new ServiceResponse<string>();

            try
            {
                var readerResponse = await GetReader();
                if (readerResponse.Success)
                {
                    var responseApdu = await RunApdu(GetApiVersion());
                    // The version is read only when SW1 is 0x90. Any other status leaves Data
                    // unset and adds an error.
                    if (responseApdu.SW1 != 0x90)
                    {
                        response.AddError(AldeVia.Models.Response.StatusCode.UnsuccessfulCommunicationWithSecurityElement, "Error getting api version");
                    }
                    else
                    {
                        var data = responseApdu.GetData();
                        // The data holds three 4-byte big-endian integers. Each is reversed into
                        // the little-endian order BitConverter reads on a little-endian host, so
                        // 00 00 00 01 | 00 00 00 02 | 00 00 00 0A yields "1.2.10". Fewer than 12
                        // bytes makes ToInt32 throw, and the catch reports that as a communication
                        // error.
                        response.Data =
                            $"{BitConverter.ToInt32(data.Take(4).Reverse().ToArray())}.{BitConverter.ToInt32(data.Skip(4).Take(4).Reverse().ToArray())}.{BitConverter.ToInt32(data.Skip(8).Take(4).Reverse().ToArray())}";
                    }
                }
                else
                {
                    response.AddError(readerResponse.Status);
                }
            }
            catch (Exception ex)
            {
                var message = "Unable to get api version SE";
                _logger.LogError(ex, message);

                response.AddError(AldeVia.Models.Response.StatusCode.UnsuccessfulCommunicationWithSecurityElement, message);
            }

            return response;
        }

        /// <summary>
        /// Case 2 short, with no data sent. It needs _reader to have been set by GetReader.
        /// </summary>
        private CommandApdu GetApiVersion()
        {
            return new CommandApdu(IsoCase.Case2Short, _reader.ActiveProtocol)
            {
                CLA = 0x88,
                INS = 0x09,
                P1 = 0x04,
                P2 = 0x00,
            };
        }
    }
}
