/*
 * Fetches the tax rates from TaxCore with an authenticated GET on a path outside the sdc group,
 * reading the answer as a TaxRatesResponse.
 */
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using AldeVia.Models.Response;
using AldeVia.Models.TaxCore;
using AldeVia.Services;
using System.Net.Http;
using System.Threading.Tasks;

namespace AldeVia.TaxCore
{
    public class TaxCoreTaxRatesService : TaxCoreBaseService
    {
        public TaxCoreTaxRatesService(ILogger<TaxCoreTaxRatesService> logger, IMemoryCache memoryCache, SettingsService settingsService, TaxCoreTokenService tokenService)
            : base(logger, memoryCache, settingsService, tokenService)
        {
        }

        public Task<ServiceResponse<TaxRatesResponse>> Get() => Send<TaxRatesResponse>(HttpMethod.Get, "api/v3/tax-rates");
    }
}
