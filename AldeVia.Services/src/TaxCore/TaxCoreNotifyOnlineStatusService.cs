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
    public class TaxCoreNotifyOnlineStatusService : TaxCoreBaseService
    {
        public TaxCoreNotifyOnlineStatusService(ILogger<TaxCoreNotifyOnlineStatusService> logger, IMemoryCache memoryCache, SettingsService settingsService, TaxCoreTokenService tokenService)
            : base(logger, memoryCache, settingsService, tokenService)
        {
        }

        /// <summary>
        /// Tells TaxCore this device is online; the answer is the list of commands waiting for it.
        /// </summary>
        public Task<ServiceResponse<List<Command>>> Notify() => Send<List<Command>>(HttpMethod.Put, "api/v3/sdc/notify-online", s => new { uid = s.Uid });
    }
}
