/*
 * Deletes old InvoiceRequest rows on a timer, first fifteen minutes after start and then once a
 * day. The age limit in days is read from application settings on each run. Each run gets its own
 * correlation id in the log scope.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using AldeVia.Models.EF;
using AldeVia.Models.Helpers;

namespace AldeVia.Services
{
    public class CleanupService : IHostedService, IDisposable
    {
        private Timer? _timer = null;
        private readonly ILogger _logger;
        private readonly IServiceScopeFactory _scopeFactory;

        public CleanupService(ILogger<CleanupService> logger, IServiceScopeFactory scopeFactory)
        {
            _logger = logger;
            _scopeFactory = scopeFactory;
        }

        public async Task Execute()
        {
            _logger.BeginScope(new Dictionary<string, object>
            {
                ["CorrelationId"] = Guid.NewGuid().ToString()
            });

            try
            {
                using var scope = _scopeFactory.CreateScope();
                var db = scope.ServiceProvider.GetRequiredService<SqliteDbContext>();
                var applicationSettingsService = scope.ServiceProvider.GetRequiredService<ApplicationSettingsService>();
                var cleanupRequestsDays = applicationSettingsService.Get<int>(ApplicationSettingsType.Cleanup_DeleteRequestOlderThanDays);
                // For example, a setting of 30 puts the cutoff 30 days before now. The cutoff is
                // passed as ISO 8601 text.
                var targetTime = DateTime.Now.AddDays(-cleanupRequestsDays).ToIso8601();
                // Doubled braces leave a literal {0}, which ExecuteSqlRaw binds to targetTime as a
                // parameter. Rows whose Id matches an AuditPackage Id with a status other than
                // Finished are kept.
                var query = $"DELETE FROM InvoiceRequest WHERE TimeCreated < {{0}} AND Id NOT IN(SELECT Id FROM AuditPackage WHERE Status <> {(int)AuditStatus.Finished});";
                db.Database.ExecuteSqlRaw(query, targetTime);
                await db.SaveChangesAsync();

                _logger.LogInformation($"Deleting requests before '{targetTime}'");
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Cleanup Service error");
            }
        }

        public Task StartAsync(CancellationToken stoppingToken)
        {
            _logger.LogInformation("Cleanup Service running.");
            _timer = new Timer(DoWork, null, TimeSpan.FromMinutes(15), TimeSpan.FromDays(1));
            return Task.CompletedTask;
        }

        /// <summary>
        /// Timer callback declared async void. Execute catches the errors from its database work.
        /// </summary>
        private async void DoWork(object? state)
        {
            _logger.LogInformation("Cleanup Service is working.");
            await Execute();
        }

        public Task StopAsync(CancellationToken stoppingToken)
        {
            _logger.LogInformation("Cleanup Service is stopping.");
            // Stops further callbacks; a run already in progress is not awaited.
            _timer?.Change(Timeout.Infinite, 0);
            return Task.CompletedTask;
        }

        public void Dispose()
        {
            _timer?.Dispose();
        }
    }
}
