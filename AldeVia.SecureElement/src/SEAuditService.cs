/*
 * Drives an audit exchange with the secure element. Start and StartLocal send the same start-audit
 * command and return the card's reply, and End sends a payload back to the card. Start also calls
 * the injected SEAmountStatusService to add the card's sum and limit, producing a
 * ProofOfAuditRequest, while StartLocal returns the raw bytes. Each public method connects through
 * GetReader first, and every failure path yields an error on the ServiceResponse. The two command
 * builders depend on _reader having been set by that call.
 */
using Microsoft.Extensions.Logging;
using AldeVia.Models.Response;
using AldeVia.Models.TaxCore;
using PCSC.Iso7816;
using System;
using System.Threading.Tasks;

namespace AldeVia.SecureElement
{
    public class SEAuditService : SEBaseService
    {
        /// <summary>
        /// This is a separate object with its own reader and context fields. Its own GetReader call
        /// runs only after this instance's start command has already gone to the card.
        /// </summary>
        private readonly SEAmountStatusService _amountStatusService;

        public SEAuditService(ILogger<SEAuditService> logger, SEAmountStatusService amountStatusService)
            : base(logger)
        {
            _amountStatusService = amountStatusService;
        }

        public async Task<ServiceResponse<ProofOfAuditRequest>> Start()
        {
            var response = new ServiceResponse<ProofOfAuditRequest>();

            try
            {
                var readerResponse = await GetReader();
                if (readerResponse.Success)
                {
                    var responseApdu = await RunApdu(StartAuditCommand());
                    if (responseApdu.SW1 != 0x90)
                    {
                        response.AddError(AldeVia.Models.Response.StatusCode.UnsuccessfulCommunicationWithSecurityElement, "Error start audit on SE");
                    }
                    else
                    {
                        var result = new ProofOfAuditRequest();
                        // The card's reply is passed on, base64-encoded, as the audit request
                        // payload.
                        result.AuditRequestPayload = Convert.ToBase64String(responseApdu.GetData());

                        // The amount service runs GetReader again, so the reader and card are
                        // selected anew before the amounts are read. The payload already captured
                        // stays in result.
                        var amountStatusResponse = await _amountStatusService.IsAudtRequired();
                        if (amountStatusResponse.Success)
                        {
                            result.Sum = amountStatusResponse.Data.Sum;
                            result.Limit = amountStatusResponse.Data.Limit;

                            response.Data = result;
                        }
                        else
                        {
                            // The amount service's error object replaces this response's error.
                            // Data stays unset even though the start command succeeded on the
                            // card.
                            response.Error = amountStatusResponse.Error;
                        }
                    }
                }
                else
                {
                    response.AddError(readerResponse.Status);
                }
            }
            catch (Exception ex)
            {
                var message = "Unable to start audit on SE";
                _logger.LogError(ex, message);

                response.AddError(AldeVia.Models.Response.StatusCode.UnsuccessfulCommunicationWithSecurityElement, message);
            }

            return response;
        }

        /// <summary>
        /// Sends the same start-audit command as Start, but returns the raw response bytes without
        /// base64 encoding and without the sum and limit.
        /// </summary>
        public async Task<ServiceResponse<byte[]>> StartLocal()
        {
            var response = new ServiceResponse<byte[]>();

            try
            {
                var readerResponse = await GetReader();
                if (readerResponse.Success)
                {
                    var responseApdu = await RunApdu(StartAuditCommand());
                    if (responseApdu.SW1 != 0x90)
                    {
                        response.AddError(AldeVia.Models.Response.StatusCode.UnsuccessfulCommunicationWithSecurityElement, "Error start audit on SE");
                    }
                    else
                    {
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
                var message = "Unable to start audit on SE";
                _logger.LogError(ex, message);

                response.AddError(AldeVia.Models.Response.StatusCode.UnsuccessfulCommunicationWithSecurityElement, message);
            }

            return response;
        }

        /// <summary>
        /// payload must be valid base64. A null or malformed string makes EndAuditCommand throw,
        /// and the catch turns that into an error. Data becomes true only when the card answers
        /// with SW1 0x90.
        /// </summary>
        public async Task<ServiceResponse<bool>> End(string payload)
        {
            var response = new ServiceResponse<bool>();

            try
            {
                var readerResponse = await GetReader();
                if (readerResponse.Success)
                {
                    var responseApdu = await RunApdu(EndAuditCommand(payload));
                    if (responseApdu.SW1 != 0x90)
                    {
                        response.AddError(AldeVia.Models.Response.StatusCode.UnsuccessfulCommunicationWithSecurityElement, "Error end audit on SE");
                    }
                    else
                    {
                        response.Data = true;
                    }
                }
                else
                {
                    response.AddError(readerResponse.Status);
                }
            }
            catch (Exception ex)
            {
                var message = "Unable to end audit on SE";
                _logger.LogError(ex, message);

                response.AddError(AldeVia.Models.Response.StatusCode.UnsuccessfulCommunicationWithSecurityElement, message);
            }

            return response;
        }

        protected CommandApdu StartAuditCommand()
        {
            // Case 2 extended: no command data is sent, and the extended length field allows a
            // reply longer than 256 bytes.
            return new CommandApdu(IsoCase.Case2Extended, _reader.ActiveProtocol)
            {
                CLA = 0x88,
                INS = 0x21,
                P1 = 0x04,
                P2 = 0x00,
            };
        }

        protected CommandApdu EndAuditCommand(string payload)
        {
            // Case 3 extended: the decoded payload is sent and no response data is expected. The
            // extended length allows a payload longer than 255 bytes.
            return new CommandApdu(IsoCase.Case3Extended, _reader.ActiveProtocol)
            {
                CLA = 0x88,
                INS = 0x20,
                P1 = 0x04,
                P2 = 0x00,
                Data = Convert.FromBase64String(payload),
            };
        }
    }
}
