/*
 * Applies the commands TaxCore sends to the database record of the card now in the reader, saving
 * each command on its own, and then reports a success result for each command back to TaxCore. The
 * card's UID comes from its exported certificate, and SecureElementService.Get is called with it
 * before the row is read. The cached card entry is removed at the end so later reads see the new
 * values. Hub clients are told that commands are in progress and, when a forwarded directive
 * returns true, that audit storage is almost full.
 */
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using AldeVia.Models.EF;
using AldeVia.Models.Helpers;
using AldeVia.Models.Interfaces;
using AldeVia.Models.Response;
using AldeVia.Models.TaxCore;
using AldeVia.SecureElement;
using AldeVia.TaxCore;
using CacheKey = AldeVia.Models.EF.CacheKey;

namespace AldeVia.Services
{
    public class ExecuteCommandService
    {
        private readonly ILogger _logger;
        private readonly SqliteDbContext _context;
        private readonly IMemoryCache _memoryCacheService;
        private readonly SecureElementService _secureElementService;
        private readonly SEExportCertificateService _exportCertificateService;
        private readonly SEForwardDirectiveService _forwardDirectiveService;
        private readonly IHubContext<MessageHub, IMessageClient> _hub;
        private readonly TaxCoreNotifyCommandProcessedService _notifyCommandProcessedService;

        public ExecuteCommandService(ILogger<ExecuteCommandService> logger, SqliteDbContext context, IMemoryCache memoryCacheService,
            SecureElementService secureElementService, SEExportCertificateService exportCertificateService,
            SEForwardDirectiveService forwardDirectiveService, IHubContext<MessageHub, IMessageClient> hub,
            TaxCoreNotifyCommandProcessedService notifyCommandProcessedService)
        {
            _logger = logger;
            _context = context;
            _memoryCacheService = memoryCacheService;
            _secureElementService = secureElementService;
            _exportCertificateService = exportCertificateService;
            _forwardDirectiveService = forwardDirectiveService;
            _hub = hub;
            _notifyCommandProcessedService = notifyCommandProcessedService;
        }

        /// <summary>
        /// Executes commands that came from TaxCore and tells TaxCore how each went.
        /// </summary>
        public async Task ExecuteAndReport(IEnumerable<Command> commands)
        {
            // TaxCore is notified only when execution got past reading the card's certificate; if
            // that read failed, nothing is reported.
            var executeResponse = await Execute(commands);
            if (executeResponse.Success)
            {
                await _notifyCommandProcessedService.Notify(executeResponse.Data!.CommandExecutions);
            }
        }

        /// <summary>
        /// Applies TaxCore's commands to this card's data; the card counts as initialized once it has tax rates and a verification URL.
        /// </summary>
        public async Task<ServiceResponse<LocalCommandExecutionResponse>> Execute(IEnumerable<Command> commands)
        {
            var response = new ServiceResponse<LocalCommandExecutionResponse>();

            var certificateResponse = await _exportCertificateService.GetCertificateData();
            if (!certificateResponse.Success)
            {
                response.AddError(certificateResponse.Error!);
                return response;
            }

            var uid = certificateResponse.Data!.UID;
            await _secureElementService.Get(uid);
            // Single throws if no row has this UID after Get, and that exception is not caught
            // here.
            var secureElement = _context.SecureElements.Single(x => x.Uid == uid);
            response.Data = new LocalCommandExecutionResponse { Uid = uid };

            await _hub.Clients.All.ReceiveMessage(MessageType.CommandInProgress, null);
            // Each command is saved on its own, so one failing command does not undo the ones
            // before it.
            foreach (var command in commands)
            {
                var success = false;
                try
                {
                    // A command type that matches no case still saves and is reported as
                    // successful.
                    switch (command.Type)
                    {
                        case CommandsType.SetTaxRates:
                            // Each SetTaxRates payload is added as a new tax rate group tied to
                            // this card.
                            var taxRateGroup = JsonConvert.DeserializeObject<TaxRateGroup>(command.Payload!)!;
                            taxRateGroup.SecureElementId = secureElement.Id;
                            _context.TaxRateGroups.Add(taxRateGroup);
                            break;
                        case CommandsType.SetVerificationUrl:
                            secureElement.VerificationUrl = command.Payload;
                            break;
                        case CommandsType.SetTimeServerUrl:
                            secureElement.NtpServiceUrl = command.Payload;
                            break;
                        case CommandsType.SetTaxCoreConfiguration:
                            secureElement.TaxCoreConfiguration = command.Payload;
                            break;
                        case CommandsType.ForwardSecureElementDirective:
                            var forwardResponse = await _forwardDirectiveService.Forward(command.Payload!);
                            if (!forwardResponse.Success)
                            {
                                // A failed forward is turned into an exception so the shared catch
                                // below marks the command as failed.
                                throw new InvalidOperationException(forwardResponse.Error!.ToJson());
                            }
                            // Forward returning true is taken as the sign to warn clients that
                            // audit storage is almost full.
                            if (forwardResponse.Data)
                            {
                                await _hub.Clients.All.ReceiveMessage(MessageType.AuditStorageAlmostFull, null);
                            }
                            break;
                    }

                    await _context.SaveChangesAsync();
                    success = true;
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, $"Unable to execute command {command}");
                    // Clearing the tracker drops the failed command's pending changes so they are
                    // not saved with the next command. The card row is read again because the old
                    // instance is no longer tracked.
                    _context.ChangeTracker.Clear();
                    secureElement = _context.SecureElements.Single(x => x.Uid == uid);
                }

                // The time is the local time when the command finished or failed.
                response.Data.CommandExecutions.Add(new CommandExecutionResult { CommandId = command.CommandId, Success = success, DateAndTime = DateTime.Now });
            }

            // The card counts as initialized once it has a verification URL and at least one tax
            // rate group, for example after a SetTaxRates and a SetVerificationUrl in this batch
            // or earlier ones. The code reads Initialized but writes InitializedInt.
            if (!secureElement.Initialized && secureElement.VerificationUrl.HasValue() && _context.TaxRateGroups.Any(x => x.SecureElementId == secureElement.Id))
            {
                secureElement.InitializedInt = 1;
                await _context.SaveChangesAsync();
            }

            // The cache is cleared even when some commands failed, since earlier ones may already
            // be saved.
            _memoryCacheService.Remove(CacheKey.SecureElement);

            return response;
        }
    }
}
