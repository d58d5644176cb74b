using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using AldeVia.Models.EF;
using AldeVia.TaxCore;

namespace AldeVia.Services
{
    /// <summary>
    /// Tells TaxCore every Sync_NotifyOnlineMinutes that this L-PFR is online and runs the commands it returns;
    /// until the PIN is entered and TaxCore answers, it tries again every few seconds.
    /// </summary>
    public class NotifyOnlineService : RepeatingService
    {
        public NotifyOnlineService(ILogger<NotifyOnlineService> logger, IServiceScopeFactory scopeFactory)
            : base(logger, scopeFactory)
        {
        }

        protected override async Task<TimeSpan> Run(IServiceProvider services)
        {
            if (services.GetRequiredService<PinService>().IsPinRequired(out _))
            {
                return Soon;
            }

            var notifyResponse = await services.GetRequiredService<TaxCoreNotifyOnlineStatusService>().Notify();
            if (!notifyResponse.Success)
            {
                return Soon;
            }

            if (notifyResponse.Data?.Any() == true)
            {
                await services.GetRequiredService<ExecuteCommandService>().ExecuteAndReport(notifyResponse.Data);
            }

            return TimeSpan.FromMinutes(services.GetRequiredService<ApplicationSettingsService>().Get<int>(ApplicationSettingsType.Sync_NotifyOnlineMinutes));
        }
    }
}
