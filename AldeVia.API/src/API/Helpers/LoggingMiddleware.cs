/*
 * Wraps each request in a logging scope carrying a fresh GUID as CorrelationId, so every entry
 * logged further down the pipeline for that request shares one identifier.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace AldeVia.Api.Helpers
{
    public class LoggingMiddleware
    {
        private readonly ILogger<LoggingMiddleware> logger;
        private readonly RequestDelegate next;

        public LoggingMiddleware(
            ILogger<LoggingMiddleware> logger,
            RequestDelegate next)
        {
            this.logger = logger;
            this.next = next;
        }

        public async Task Invoke(HttpContext context)
        {
            // The using declaration keeps the scope open until the awaited next delegate
            // completes.
            using var scope = this.logger.BeginScope(new Dictionary<string, object>
            {
                ["CorrelationId"] = Guid.NewGuid().ToString()
            });

            await this.next(context);
        }
    }
}
