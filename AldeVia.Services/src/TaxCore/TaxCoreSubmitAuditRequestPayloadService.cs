/*
 * Posts a proof-of-audit request to TaxCore with the authentication token and returns the
 * proofOfAudit string read from the JSON answer.
 */
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using AldeVia.Models.Helpers;
using AldeVia.Models.Response;
using AldeVia.Models.TaxCore;
using AldeVia.Services;
using Newtonsoft.Json.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace AldeVia.TaxCore
{
    public class TaxCoreSubmitAuditRequestPayloadService : TaxCoreBaseService
    {
        public TaxCoreSubmitAuditRequestPayloadService(ILogger<TaxCoreSubmitAuditRequestPayloadService> logger, IMemoryCache memoryCache, SettingsService settingsService, TaxCoreTokenService tokenService)
            : base(logger, memoryCache, settingsService, tokenService)
        {
        }

        /// <summary>
        /// Sends the card's audit request payload; Data is the proof of audit (base64), to be forwarded to the card as it is.
        /// </summary>
        public async Task<ServiceResponse<string>> Submit(ProofOfAuditRequest request)
        {
            var response = new ServiceResponse<string>();
            var proofResponse = await Send<JObject>(HttpMethod.Post, "api/v3/sdc/audit-proof", _ => request);
            if (!proofResponse.Success)
            {
                // Errors from Send are passed on unchanged.
                response.AddError(proofResponse.Error);
            }
            else if (!((string?)proofResponse.Data?["proofOfAudit"]).HasValue())
            {
                // A success answer without a usable proofOfAudit value is reported as a server
                // error on that field, with the same text logged and set as the global error.
                _logger.LogError("TaxCore answered without a proof of audit");
                response.AddError(ManufacturerStatusCode.ServerError, "proofOfAudit");
                response.SetGlobalError("TaxCore answered without a proof of audit");
            }
            else
            {
                // The property is read a second time; the check above has already established that
                // Data and the value are present.
                response.Data = (string)proofResponse.Data["proofOfAudit"];
            }

            return response;
        }
    }
}
