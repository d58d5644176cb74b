/*
 * Starts the API's web host with NLog as the only logging provider and settings from
 * appsettings.json, environment variables and the command line. NLog is set up before the host so
 * that failures while building or running the host still get logged.
 */
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using NLog.Extensions.Logging;
using NLog.Web;

namespace AldeVia.API
{
    public class Program
    {
        public static void Main(string[] args)
        {

            var logger = NLogBuilder.ConfigureNLog("nlog.config").GetCurrentClassLogger();
            try
            {
                logger.Debug("init main");
                
                CreateHostBuilder(args).Build().Run();
                
            }
            catch (Exception exception)
            {
                //NLog: catch setup errors
                logger.Error(exception, "Stopped program because of exception");
                // Rethrowing keeps the stack trace and ends the process with the error.
                throw;
            }
            finally
            {
                // Flushes and closes the NLog targets on every exit path.
                NLog.LogManager.Shutdown();
            }
        }

        public static IHostBuilder CreateHostBuilder(string[] args)
        {
            var hostBuilder = Host.CreateDefaultBuilder(args)
                .ConfigureWebHostDefaults(webBuilder =>
                {
                    webBuilder.UseStartup<Startup>();
                }).ConfigureLogging(logging =>
                {
                    logging.ClearProviders();
                    // Trace lets every level through to NLog, so nlog.config decides what is
                    // filtered out.
                    logging.SetMinimumLevel(LogLevel.Trace);
                });
            hostBuilder.ConfigureAppConfiguration(( hostingContext, config) =>
            {
                var env = hostingContext.HostingEnvironment;
                //We tell the AppConfiguration where to find the parameters from.
                config.SetBasePath(env.ContentRootPath);
                config.AddJsonFile("appsettings.json", optional: true, reloadOnChange: true);
                config.AddEnvironmentVariables();
                // Later sources win: the command line overrides environment variables, which
                // override appsettings.json, and a missing appsettings.json is not an error.
                config.AddCommandLine(args);
            });
            hostBuilder.UseNLog();
            return hostBuilder;
        }
    }
}
