/*
 * Asks TaxCore, with the authentication token, for the initialization commands. The JSON answer is
 * read as a list of commands, and failures come back as the errors Send sets.
 */
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using AldeVia.Models.Response;
using AldeVia.Models.TaxCore;
using AldeVia.Services;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace AldeVia.TaxCore
{
    public class TaxCoreInitializationCommandService : TaxCoreBaseService
    {
        public TaxCoreInitializationCommandService(ILogger<TaxCoreInitializationCommandService> logger, IMemoryCache memoryCache, SettingsService settingsService, TaxCoreTokenService tokenService)
            : base(logger, memoryCache, settingsService, tokenService)
        {
        }

        public Task<ServiceResponse<List<Command>>> Get() => Send<List<Command>>(HttpMethod.Get, "api/v3/sdc/initialization-commands");
    }
}
