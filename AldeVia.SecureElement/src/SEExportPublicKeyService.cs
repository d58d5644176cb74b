/*
 * Exports the public key held by the secure element as raw bytes. Get connects through GetReader,
 * sends the command built by ExportPublicKeyCommand and returns the card's response data. A failed
 * reader lookup, a non-0x90 status or an exception each produces an error instead of data.
 */
using Microsoft.Extensions.Logging;
using AldeVia.Models.Response;
using PCSC.Iso7816;
using System;
using System.Threading.Tasks;

namespace AldeVia.SecureElement
{
    public class SEExportPublicKeyService : SEBaseService
    {
        public SEExportPublicKeyService(ILogger<SEExportPublicKeyService> logger)
            : base(logger)
        {
        }

        public async Task<ServiceResponse<byte[]>> Get()
        {
            var response = new ServiceResponse<byte[]>();

            try 
            {
                var readerResponse = await GetReader();
                if (readerResponse.Success)
                {
                    var responseApdu = await RunApdu(ExportPublicKeyCommand());
                    if (responseApdu.SW1 != 0x90)
                    {
                        response.AddError(AldeVia.Models.Response.StatusCode.UnsuccessfulCommunicationWithSecurityElement, "Error exporting public key from SE");
                    }
                    else
                    {
                        // The bytes are returned as the card sent them; the key format is not
                        // parsed here.
                        response.Data = responseApdu.GetData();
                    }
                }
                else
                {
                    response.AddError(readerResponse.Status);
                }
            }
            catch (Exception ex)
            {
                var message = "Unable to export public key from SE";
                _logger.LogError(ex, message);

                response.AddError(AldeVia.Models.Response.StatusCode.UnsuccessfulCommunicationWithSecurityElement, message);
            }

            return response;
        }

        protected CommandApdu ExportPublicKeyCommand()
        {
            // Extended case 2: no data is sent, and the reply may exceed 256 bytes. It needs
            // _reader to have been set by GetReader.
            return new CommandApdu(IsoCase.Case2Extended, _reader.ActiveProtocol)
            {
                CLA = 0x88,
                INS = 0x07,
                P1 = 0x04,
                P2 = 0x00,
            };
        }
    }
}
