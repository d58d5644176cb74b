/*
 * Reports the results of executed commands to TaxCore in one authenticated PUT, and success simply
 * yields true.
 */
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using AldeVia.Models.Response;
using AldeVia.Models.TaxCore;
using AldeVia.Services;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace AldeVia.TaxCore
{
    public class TaxCoreNotifyCommandProcessedService : TaxCoreBaseService
    {
        public TaxCoreNotifyCommandProcessedService(ILogger<TaxCoreNotifyCommandProcessedService> logger, IMemoryCache memoryCache, SettingsService settingsService, TaxCoreTokenService tokenService)
            : base(logger, memoryCache, settingsService, tokenService)
        {
        }

        public Task<ServiceResponse<bool>> Notify(IEnumerable<CommandExecutionResult> results)
        {
            // The results are materialized once here. A body rebuilt after a 401 retry therefore
            // holds the same items, and a lazy sequence isn't enumerated twice.
            var list = results.ToList();
            return Send<bool>(HttpMethod.Put, "api/v3/sdc/commands", _ => list);
        }
    }
}
