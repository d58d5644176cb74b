/*
 * Supplies the TaxCore authentication token. It serves the token from the memory cache until it
 * expires, and otherwise posts the device UID to the token endpoint. It is built with no token
 * service of its own, so this request carries no token header and gets no 401 retry. The endpoint
 * base is TokenServiceURL when that has a value, else ApiUrl.
 */
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using AldeVia.Models.EF;
using AldeVia.Models.Helpers;
using AldeVia.Models.Response;
using AldeVia.Models.TaxCore;
using AldeVia.Services;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace AldeVia.TaxCore
{
    public class TaxCoreTokenService : TaxCoreBaseService
    {
        public TaxCoreTokenService(ILogger<TaxCoreTokenService> logger, IMemoryCache memoryCache, SettingsService settingsService)
            : base(logger, memoryCache, settingsService, null)
        {
        }

        public async Task<ServiceResponse<string>> GetToken()
        {
            var response = new ServiceResponse<string>();
            if (_memoryCache.TryGetValue(CacheKey.Token, out string token))
            {
                response.Data = token;
                return response;
            }

            var tokenResponse = await Send<TokenResponse>(HttpMethod.Post, "api/v3/sdc/token", s => new { uid = s.Uid },
                                                          s => s.TokenServiceURL.HasValue() ? s.TokenServiceURL : s.ApiUrl);
            if (!tokenResponse.Success)
            {
                response.AddError(tokenResponse.Error);
            }
            else if (!(tokenResponse.Data?.Token).HasValue())
            {
                _logger.LogError("TaxCore answered without a token");
                response.AddError(ManufacturerStatusCode.ServerError, "api/v3/sdc/token");
                response.SetGlobalError("TaxCore answered without a token");
            }
            else
            {
                response.Data = tokenResponse.Data.Token;
                // The token is cached with an absolute expiry at ExpiresAt in UTC. A token that
                // has already expired is still returned but not cached, so the next call asks
                // TaxCore again.
                var expiresAt = tokenResponse.Data.ExpiresAt.ToUniversalTime();
                if (expiresAt > DateTime.UtcNow)
                {
                    _memoryCache.Set(CacheKey.Token, response.Data, new DateTimeOffset(expiresAt));
                }
            }

            return response;
        }
    }
}
