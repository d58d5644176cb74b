/*
 * The Monitor's start: logging (NLog), the dependency injection container that FormFactory builds
 * the forms from, the Windows fixes, an update downloaded by the service (applied here, before the
 * service runs again), the in-process service when it is hosted here, and the main window.
 */
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using NLog.Extensions.Logging;
using AldeVia.Monitor.Forms;
using AldeVia.Monitor.Helpers;
using AldeVia.Monitor.WebApi;
using AldeVia.Services;

namespace AldeVia.Monitor;

internal static class Program
{
    [STAThread]
    private static void Main()
    {
        // The certificates, nlog.config and the hosted service's content root are found beside the exe.
        Directory.SetCurrentDirectory(AppContext.BaseDirectory);
        NLog.LogManager.LoadConfiguration(Path.Combine(AppContext.BaseDirectory, "nlog.config"));
        var logger = NLog.LogManager.GetCurrentClassLogger();

        try
        {
            ApplicationConfiguration.Initialize();
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);

            using var serviceProvider = ConfigureServices().BuildServiceProvider();
            var settings = MonitorSettings.Default;

            serviceProvider.GetRequiredService<WebApiLPFRService>().SetBaseUrl(settings.ServiceIp, settings.ServicePort);
            serviceProvider.GetRequiredService<CertificateService>().Install();
            serviceProvider.GetRequiredService<RegistryService>().FixCryptographySsl();

            // An update package that the service downloaded: its SQL scripts first, then the program.
            var autoUpdaterService = serviceProvider.GetRequiredService<AutoUpdaterService>();
            if (autoUpdaterService.RunDBUpdate())
            {
                autoUpdaterService.RunAppUpdate();
            }

            if (settings.RunWebServer)
            {
                try
                {
                    serviceProvider.GetRequiredService<WebServerHost>().Start();
                }
                catch (Exception ex)
                {
                    // the Monitor still opens, so that another port can be chosen in its settings
                    logger.Error(ex, "Unable to start the web server");
                }
            }

            var mainForm = serviceProvider.GetRequiredService<MainForm>();
            var bounds = new Rectangle(settings.MainFormLocation, settings.MainFormSize);
            if (!bounds.Size.IsEmpty && Screen.AllScreens.Any(s => s.WorkingArea.IntersectsWith(bounds)))
            {
                mainForm.StartPosition = FormStartPosition.Manual;
                mainForm.Bounds = bounds;
            }

            Application.ThreadException += (sender, e) => mainForm.HandleGlobalException(e);
            Application.Run(mainForm);
        }
        catch (Exception ex)
        {
            logger.Error(ex, "Monitor stopped because of an exception");
            throw;
        }
        finally
        {
            NLog.LogManager.Shutdown();
        }
    }

    private static IServiceCollection ConfigureServices()
    {
        var services = new ServiceCollection();
        services.AddLogging(logging =>
        {
            logging.ClearProviders();
            logging.SetMinimumLevel(LogLevel.Trace);
            logging.AddNLog();
        });
        services.AddMemoryCache();

        services.AddTransient<MainForm>();
        services.AddTransient<ConfigurationForm>();
        services.AddTransient<RunWebServerForm>();
        services.AddTransient<ConnectToLpfrForm>();
        services.AddTransient<PinForm>();
        services.AddTransient<InstallerForm>();
        services.AddSingleton<FormFactory>();

        services.AddSingleton<WebApiLPFRService>();
        services.AddSingleton<WebServerHost>();
        services.AddSingleton<CertificateService>();
        services.AddSingleton<RegistryService>();
        // Each InstallerForm subscribes to the events of its own instances.
        services.AddTransient<CopyFileService>();
        services.AddTransient<HttpClientDownloadWithProgress>();

        services.AddScoped<SqliteDbContext>();
        services.AddScoped<ApplicationSettingsService>();
        services.AddSingleton<AutoUpdaterService>();
        return services;
    }
}
