using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using AldeVia.Models.EF;
using AldeVia.Models.Response;
using AldeVia.Models.TaxCore;
using AldeVia.Services;
using System.Net.Http;
using System.Threading.Tasks;

namespace AldeVia.TaxCore
{
    public class TaxCoreSubmitAuditPackageService : TaxCoreBaseService
    {
        public TaxCoreSubmitAuditPackageService(ILogger<TaxCoreSubmitAuditPackageService> logger, IMemoryCache memoryCache, SettingsService settingsService, TaxCoreTokenService tokenService)
            : base(logger, memoryCache, settingsService, tokenService)
        {
        }

        /// <summary>
        /// Sends the encrypted package (key, iv, payload); the answer carries its status and the pending commands.
        /// </summary>
        public Task<ServiceResponse<AuditDataStatus>> Submit(AuditPackage auditPackage) => Send<AuditDataStatus>(HttpMethod.Post, "api/v3/sdc/audit", _ => auditPackage);
    }
}
