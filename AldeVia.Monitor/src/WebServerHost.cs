/*
 * Hosts the embedded ASP.NET Core service in-process on the port set in MonitorSettings. Start
 * resets the device serial number once on first run, then builds and launches the host, waiting only
 * until it has started or failed to. Stop clears the reference and shuts that host down on a background task.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using NLog.Web;
using AldeVia.API;
using AldeVia.Services;

namespace AldeVia.Monitor;

public class WebServerHost
{
    private readonly ILogger _logger;
    private readonly ApplicationSettingsService _applicationSettingsService;

    /// <summary>
    /// Null until Start builds a host, and set back to null by Stop or a failed start.
    /// </summary>
    private IHost? _host;

    public WebServerHost(ILogger<WebServerHost> logger, ApplicationSettingsService applicationSettingsService)
    {
        _logger = logger;
        _applicationSettingsService = applicationSettingsService;
    }

    public void Start()
    {
        if (MonitorSettings.Default.IsFirstRun)
        {
            Task.Factory.StartNew(() =>
            {
                // If the reset throws, the flag is never cleared or saved, so the reset is
                // attempted again on the next Start.
                _applicationSettingsService.ResetDeviceSerialNumber();

                // Mark settings as initialized
                MonitorSettings.Default.IsFirstRun = false;
                MonitorSettings.Default.Save();
            });
        }

        _logger.LogInformation($"Starting web server on http://*:{MonitorSettings.Default.ServicePort}");
        _host = CreateWebHostBuilder().Build();
        // Not awaited: Start returns while the host keeps running in the background until
        // StopAsync is called. A failure to start, such as a port in use, reaches the caller.
        var started = _host.Services.GetRequiredService<IHostApplicationLifetime>().ApplicationStarted;
        var running = _host.RunAsync();
        Task.WaitAny(running, Task.Delay(Timeout.Infinite, started));
        if (running.IsFaulted)
        {
            _host = null;
            running.GetAwaiter().GetResult();
        }
        _logger.LogInformation($"Web server started on http://*:{MonitorSettings.Default.ServicePort}");
    }

    public void Stop()
    {
        _logger.LogInformation($"Stopping web server on http://*:{MonitorSettings.Default.ServicePort}");
        var host = _host;
        _host = null;
        Task.Factory.StartNew(() =>
        {
            try
            {
                host?.StopAsync();
            }
            catch
            {
                // ignored
            }
        });
    }

    private static IHostBuilder CreateWebHostBuilder()
    {
        return Host.CreateDefaultBuilder()
            .ConfigureWebHostDefaults(webBuilder =>
            {
                webBuilder.UseStartup<Startup>();
                // The asterisk binds every network interface on the configured port.
                webBuilder.UseUrls($"http://*:{MonitorSettings.Default.ServicePort}");
            })
            .ConfigureLogging(logging =>
            {
                // Removing the default providers leaves NLog, added by UseNLog, as the only
                // logging sink. The Trace minimum lets NLog's own configuration filter the levels.
                logging.ClearProviders();
                logging.SetMinimumLevel(LogLevel.Trace);
            })
            .ConfigureAppConfiguration((hostingContext, config) =>
            {
                var env = hostingContext.HostingEnvironment;
                config
                    .SetBasePath(env.ContentRootPath);
            })
            .UseNLog();
    }
}
