/*
 * Runs as a repeating job. While the PIN is still required it returns the base class's Soon
 * interval. Otherwise it submits unfinished audit packages one at a time under the database lock,
 * then runs a card audit if the card asks for one. The next pass waits the minutes in the
 * Audit_IntervalMinutes setting. Hub clients are told when an audit is required and when it
 * completes.
 */
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using AldeVia.Models.EF;
using AldeVia.Models.Interfaces;
using AldeVia.SecureElement;
using AldeVia.TaxCore;

namespace AldeVia.Services
{
    /// <summary>
    /// Every Audit_IntervalMinutes: submits the audit packages TaxCore has not got yet and, when the card asks for an audit,
    /// sends its audit request payload to TaxCore and the proof of audit back to the card.
    /// Until the PIN is entered it looks again every few seconds.
    /// </summary>
    public class AuditRequestPayloadService : RepeatingService
    {
        public AuditRequestPayloadService(ILogger<AuditRequestPayloadService> logger, IServiceScopeFactory scopeFactory)
            : base(logger, scopeFactory)
        {
        }

        protected override async Task<TimeSpan> Run(IServiceProvider services)
        {
            if (services.GetRequiredService<PinService>().IsPinRequired(out _))
            {
                return Soon;
            }

            await SubmitAuditPackages(services);
            await Audit(services);
            // Get<int> returns 0 when the setting is missing, which gives no delay before the next
            // pass.
            return TimeSpan.FromMinutes(services.GetRequiredService<ApplicationSettingsService>().Get<int>(ApplicationSettingsType.Audit_IntervalMinutes));
        }

        private static async Task SubmitAuditPackages(IServiceProvider services)
        {
            // The ids are read into a list first, so the query is finished before each package is
            // submitted and saved.
            var auditPackageIds = services.GetRequiredService<SqliteDbContext>().AuditPackages
                                          .Where(x => x.Status != (int)AuditStatus.Finished)
                                          .Select(x => x.Id)
                                          .ToList();
            foreach (var id in auditPackageIds)
            {
                try
                {
                    // The lock is taken for each package, so other writers can run between
                    // packages. Unlock is in finally, so a throwing submit still releases the
                    // lock, but the exception ends this pass's loop.
                    await DbLockService.Lock();
                    await services.GetRequiredService<AuditPackageService>().SubmitAuditPackage(id);
                }
                finally
                {
                    DbLockService.Unlock();
                }
            }
        }

        private async Task Audit(IServiceProvider services)
        {
            var amountStatusResponse = await services.GetRequiredService<SEAmountStatusService>().IsAudtRequired();
            if (!amountStatusResponse.Success || !amountStatusResponse.Data!.IsAuditRequired)
            {
                return;
            }

            var hub = services.GetRequiredService<IHubContext<MessageHub, IMessageClient>>();
            // Clients are notified before the audit starts, whether or not it then succeeds.
            await hub.Clients.All.ReceiveMessage(MessageType.AuditRequired, null);

            var auditService = services.GetRequiredService<SEAuditService>();
            var startResponse = await auditService.Start();
            // Each step runs only if the previous one succeeded: Start gives the payload, TaxCore
            // returns a proof, and End hands the proof to the card.
            var proofResponse = startResponse.Success
                ? await services.GetRequiredService<TaxCoreSubmitAuditRequestPayloadService>().Submit(startResponse.Data!)
                : null;
            if (proofResponse?.Success == true && (await auditService.End(proofResponse.Data!)).Success)
            {
                _logger.LogInformation("Audit completed");
                await hub.Clients.All.ReceiveMessage(MessageType.AuditCompleted, null);
            }
            else
            {
                // The message takes the error from TaxCore's proof response when there is one,
                // otherwise Start's error; End's response is not part of it.
                _logger.LogError("Audit failed: " + (proofResponse?.Error ?? startResponse.Error));
            }
        }
    }
}
