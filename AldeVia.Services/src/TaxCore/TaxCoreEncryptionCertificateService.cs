/*
 * Fetches TaxCore's encryption certificate with an authenticated GET. It loads the certificate
 * from the base64 text in the answer's certificate property.
 */
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using AldeVia.Models.Response;
using AldeVia.Services;
using Newtonsoft.Json.Linq;
using System;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

namespace AldeVia.TaxCore
{
    public class TaxCoreEncryptionCertificateService : TaxCoreBaseService
    {
        public TaxCoreEncryptionCertificateService(ILogger<TaxCoreEncryptionCertificateService> logger, IMemoryCache memoryCache, SettingsService settingsService, TaxCoreTokenService tokenService)
            : base(logger, memoryCache, settingsService, tokenService)
        {
        }

        public async Task<ServiceResponse<X509Certificate2>> Get()
        {
            var response = new ServiceResponse<X509Certificate2>();
            var certificateResponse = await Send<JObject>(HttpMethod.Get, "api/v3/sdc/encryption-certificate");
            // Transport and HTTP errors from Send are passed on as they are.
            if (!certificateResponse.Success)
            {
                response.AddError(certificateResponse.Error);
                return response;
            }

            try
            {
                // A missing property, invalid base64 or an unreadable certificate all throw here.
                // Each becomes a ServerError naming certificate, with the exception message as the
                // global error.
                response.Data = X509CertificateLoader.LoadCertificate(Convert.FromBase64String((string)certificateResponse.Data["certificate"]));
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "TaxCore sent an unreadable encryption certificate");
                response.AddError(ManufacturerStatusCode.ServerError, "certificate");
                response.SetGlobalError(ex.Message);
            }

            return response;
        }
    }
}
