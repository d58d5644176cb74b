/*
 * Watches the smart-card reader through a PC/SC monitor and broadcasts each card state to all hub
 * clients. StartMonitoring verifies the card and starts a monitor on the reported reader only when
 * a PIN is required; otherwise it retries every second. Inserting a card re-verifies it and
 * broadcasts the result. Removal, a monitor error and shutdown clear the stored PIN, and a monitor
 * error also restarts monitoring. The _stopping flag, set by StopAsync, keeps starts that are
 * running or queued from creating a monitor.
 */
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using AldeVia.Models.EF;
using AldeVia.Models.Helpers;
using AldeVia.Models.Interfaces;
using AldeVia.SecureElement;
using AldeVia.SecureElement.Models;
using PCSC.Exceptions;
using PCSC.Monitoring;

namespace AldeVia.Services
{
    public class CardMonitorService : IHostedService, IDisposable
    {
        protected readonly ILogger _logger;
        private readonly IServiceScopeFactory _scopeFactory;
        private ISCardMonitor? _monitor;
        /// <summary>
        /// Set once by StopAsync and never reset; it is checked after each verification and before
        /// each retry.
        /// </summary>
        private bool _stopping;

        public CardMonitorService(ILogger<CardMonitorService> logger, IServiceScopeFactory scopeFactory)
        {
            _logger = logger;
            _scopeFactory = scopeFactory;
        }

        public Task StartAsync(CancellationToken stoppingToken)
        {
            _logger.LogInformation("Card Monitor Service running.");
            // Not awaited, so host startup does not wait for card verification or its retries.
            StartMonitoring();
            return Task.CompletedTask;
        }

        private async Task StartMonitoring()
        {
            var monitoringStarted = false;

            var messageType = MessageType.Unknown;
            using (var scope = _scopeFactory.CreateScope())
            {
                try
                {
                    var seMonitorService = scope.ServiceProvider.GetRequiredService<SEMonitorService>();
                    var seVerifyCardService = scope.ServiceProvider.GetRequiredService<SEVerifyCardService>();
                    var response = await seVerifyCardService.Verify();
                    messageType = response.MessageType;
                    if (_stopping)
                    {
                        // stopped while the card was being checked: start no monitor that nothing would cancel
                        return;
                    }
                    if (response.ReaderName.HasValue() && messageType == MessageType.PinRequired)
                    {
                        // A monitor left from an earlier start, for example after
                        // monitorException, is disposed before the new one replaces it.
                        _monitor?.Dispose();
                        _monitor = MonitorFactory.Instance.Create(PCSC.SCardScope.System);
                        _monitor.CardInserted += monitor_CardInserted;
                        _monitor.CardRemoved += monitor_CardRemoved;
                        _monitor.StatusChanged += monitor_StatusChanged;
                        _monitor.MonitorException += monitorException;
                        _monitor.Start(response.ReaderName!);
                        _logger.LogInformation("Card Monitor Service reader found: '" + response.ReaderName + "' monitor started");

                        monitoringStarted = true;
                    }
                }
                catch (Exception ex)
                {
                    messageType = MessageType.Error;
                    _logger.LogError(ex, "Error trying to start smart card monitoring");
                }

                // Sent even when starting failed, so clients receive Error or the verified state
                // on each attempt, once a second while retrying.
                try
                {
                    await SendStatusChangedHubMessage(scope, messageType);
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "Error sending the card state to the hub");
                }
            }

            // the next try runs on its own, so no await chain grows, and none starts once the service stops
            if (!monitoringStarted && !_stopping)
            {
                _ = Task.Run(async () =>
                {
                    await Task.Delay(1000);
                    if (!_stopping)
                    {
                        await StartMonitoring();
                    }
                });
            }
        }

        /// <summary>
        /// Everything in this async void handler is inside the try, because an exception escaping
        /// an async void method is raised on the thread pool and can end the process.
        /// </summary>
        private async void monitor_CardInserted(object sender, CardStatusEventArgs e)
        {
            try
            {
                using var scope = _scopeFactory.CreateScope();
                var seVerifyCardService = scope.ServiceProvider.GetRequiredService<SEVerifyCardService>();
                var response = await seVerifyCardService.Verify();
                await SendStatusChangedHubMessage(scope, response.MessageType);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error handling the inserted card");
            }
        }

        private async Task SendStatusChangedHubMessage(IServiceScope scope, MessageType messageType)
        {
            var hub = scope.ServiceProvider.GetRequiredService<IHubContext<MessageHub, IMessageClient>>();
            await hub.Clients.All.ReceiveMessage(messageType, null);
        }

        private void monitor_StatusChanged(object sender, StatusChangeEventArgs e)
        {

        }

        /// <summary>
        /// Clears the stored PIN with SetPin(default), then broadcasts NoCardFound. The monitor
        /// keeps running and reports the next insertion.
        /// </summary>
        private async void monitor_CardRemoved(object sender, CardStatusEventArgs e)
        {
            _logger.LogInformation("Card removed, setting PIN required!");
            try
            {
                using var scope = _scopeFactory.CreateScope();
                var pinService = scope.ServiceProvider.GetRequiredService<PinService>();
                pinService.SetPin(default);
                await SendStatusChangedHubMessage(scope, MessageType.NoCardFound);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error handling the removed card");
            }
        }

        /// <summary>
        /// Logs the failure, clears the PIN, broadcasts Error and calls StartMonitoring without
        /// awaiting it. A new monitor replaces this one once verification again reports a reader
        /// that needs a PIN.
        /// </summary>
        private async void monitorException(object sender, PCSCException exception)
        {
            if (exception is NoReadersAvailableException e)
            {
                _logger.LogError("Reader is unavailable");
            }
            else
            {
                _logger.LogError(exception, "Error in monitoring");

            }

            try
            {
                using var scope = _scopeFactory.CreateScope();
                var pinService = scope.ServiceProvider.GetRequiredService<PinService>();
                pinService.SetPin(default);
                await SendStatusChangedHubMessage(scope, MessageType.Error);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error handling the monitor's exception");
            }

            StartMonitoring();
        }

        /// <summary>
        /// Sets _stopping before cancelling, so a StartMonitoring that is still running or queued
        /// does not start a new monitor afterwards.
        /// </summary>
        public async Task StopAsync(CancellationToken stoppingToken)
        {
            _logger.LogInformation("Card Monitor Service is stopping.");
            _stopping = true;
            _monitor?.Cancel();
            _monitor?.Dispose();

            using var scope = _scopeFactory.CreateScope();
            var pinService = scope.ServiceProvider.GetRequiredService<PinService>();
            pinService.SetPin(default);
            await SendStatusChangedHubMessage(scope, MessageType.Error);
        }

        public void Dispose()
        {
            _monitor?.Dispose();
        }
    }
}
