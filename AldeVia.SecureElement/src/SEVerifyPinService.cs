/*
 * Checks a PIN against the card and returns the card's answer as a status code in the response
 * data. When the reader or card is not usable, the reader's own status code is added as the error.
 * Exceptions are logged and recorded as a communication failure.
 */
using Microsoft.Extensions.Logging;
using AldeVia.Models.Response;
using System;
using System.Threading.Tasks;

namespace AldeVia.SecureElement
{
    public class SEVerifyPinService : SEBaseService
    {
        public SEVerifyPinService(ILogger<SEVerifyPinService> logger)
            : base(logger)
        {
        }

        public async Task<ServiceResponse<StatusCode>> VerifyPin(int pin)
        {
            var response = new ServiceResponse<StatusCode>();

            try
            {
                var readerResponse = await GetReader();
                if (readerResponse.Success)
                {
                    // A wrong PIN is not an error here: Data carries whatever GetPinStatus
                    // returns, and the caller must compare it.
                    response.Data = GetPinStatus(await RunApdu(PINVerify(pin)));
                }
                else
                {
                    response.AddError(readerResponse.Status);
                }
            }
            catch (Exception ex)
            {
                var message = "Unable to verify PIN on SE";
                _logger.LogError(ex, message);

                response.AddError(AldeVia.Models.Response.StatusCode.UnsuccessfulCommunicationWithSecurityElement, message);
            }

            return response;
        }
    }
}
