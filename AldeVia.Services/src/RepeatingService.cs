using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace AldeVia.Services
{
    /// <summary>
    /// A hosted service that does its work in a scope of its own, then waits as long as the work says.
    /// </summary>
    public abstract class RepeatingService : BackgroundService
    {
        protected static readonly TimeSpan Soon = TimeSpan.FromSeconds(10);

        protected readonly ILogger _logger;
        private readonly IServiceScopeFactory _scopeFactory;

        protected RepeatingService(ILogger logger, IServiceScopeFactory scopeFactory)
        {
            _logger = logger;
            _scopeFactory = scopeFactory;
        }

        /// <returns>How long to wait before the next time.</returns>
        protected abstract Task<TimeSpan> Run(IServiceProvider services);

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            while (!stoppingToken.IsCancellationRequested)
            {
                var next = Soon;
                try
                {
                    using var scope = _scopeFactory.CreateScope();
                    next = await Run(scope.ServiceProvider);
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, GetType().Name + " error");
                }

                await Task.Delay(next, stoppingToken);
            }
        }
    }
}
