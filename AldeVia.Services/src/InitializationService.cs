/*
 * Runs as a repeating job that acts only while the card reports NotInitialized; otherwise it
 * returns the Soon interval. It tells clients that initialization is under way, fetches and
 * executes TaxCore's initialization commands, and checks the card state again. Once the card
 * reports AllOk it creates any missing audit packages, and it tells clients the result.
 */
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using AldeVia.Models.EF;
using AldeVia.Models.Interfaces;
using AldeVia.TaxCore;

namespace AldeVia.Services
{
    /// <summary>
    /// Gives a card that is not initialized yet the initialization commands of TaxCore.
    /// </summary>
    public class InitializationService : RepeatingService
    {
        public InitializationService(ILogger<InitializationService> logger, IServiceScopeFactory scopeFactory)
            : base(logger, scopeFactory)
        {
        }

        protected override async Task<TimeSpan> Run(IServiceProvider services)
        {
            var secureElementService = services.GetRequiredService<SecureElementService>();
            if (await secureElementService.GetMessageType() != MessageType.NotInitialized)
            {
                return Soon;
            }

            _logger.LogInformation("Initializing the secure element");
            var hub = services.GetRequiredService<IHubContext<MessageHub, IMessageClient>>();
            await hub.Clients.All.ReceiveMessage(MessageType.NotInitialized, null);

            var commandsResponse = await services.GetRequiredService<TaxCoreInitializationCommandService>().Get();
            if (commandsResponse.Success)
            {
                await services.GetRequiredService<ExecuteCommandService>().ExecuteAndReport(commandsResponse.Data!);
            }

            // The state is checked again after execution, so a failed command fetch also ends as
            // InitializationFailed.
            var initialized = await secureElementService.GetMessageType() == MessageType.AllOk;
            if (initialized)
            {
                await services.GetRequiredService<InvoiceService>().CreateMissingAuditPackages();
            }

            await hub.Clients.All.ReceiveMessage(initialized ? MessageType.AllOk : MessageType.InitializationFailed, null);
            // Soon is returned either way, so a failed attempt is tried again on the next pass.
            return Soon;
        }
    }
}
