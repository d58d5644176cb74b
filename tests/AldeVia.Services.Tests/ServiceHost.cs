using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using AldeVia.SecureElement;
using AldeVia.Services;
using AldeVia.TaxCore;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AldeVia.Services.Tests
{
    /// <summary>
    /// The 004 services as the API's Startup registers them, on a fresh copy of the shipped database,
    /// with the virtual card in a folder of its own and, on demand, the TaxCore stand-in on 127.0.0.1.
    /// </summary>
    public abstract class ServiceHost : IDisposable
    {
        protected readonly string CardHome = Path.Combine(Path.GetTempPath(), "aldevia-vcard-" + Guid.NewGuid().ToString("N"));
        protected readonly int TaxCorePort = FreePort();
        protected readonly ServiceProvider Provider;
        private Process? _taxCore;

        protected ServiceHost()
        {
            SqliteConnection.ClearAllPools();
            var data = Path.Combine(AppContext.BaseDirectory, "AldeVia.Data.dll");
            foreach (var file in new[] { data, data + "-wal", data + "-shm", LicenseService.LicenseFile }) File.Delete(file);
            File.Copy(Path.Combine(AppContext.BaseDirectory, "AldeVia.Data.clean"), data);

            Directory.CreateDirectory(CardHome);
            Environment.SetEnvironmentVariable("ALDEVIA_VCARD_HOME", CardHome);
            Card("");

            var services = new ServiceCollection();
            services.AddLogging();
            services.AddMemoryCache();
            services.AddSignalR();
            services.AddScoped<DBMigrationService>();
            services.AddScoped<TaxCoreTokenService>();
            services.AddScoped<TaxCoreNotifyCommandProcessedService>();
            services.AddScoped<TaxCoreSubmitAuditPackageService>();
            services.AddScoped<SESignInvoiceService>();
            services.AddScoped<SEExportCertificateService>();
            services.AddScoped<SEAmountStatusService>();
            services.AddScoped<SEForwardDirectiveService>();
            services.AddScoped<SEAuditService>();
            services.AddScoped<SEExportPublicKeyService>();
            services.AddScoped<SEVerifyCardService>();
            services.AddScoped<LanguageService>();
            services.AddScoped<PinService>();
            services.AddScoped<EmailSenderService>();
            services.AddScoped<SqliteDbContext>();
            services.AddScoped<ApplicationSettingsService>();
            services.AddScoped<TaxRatesService>();
            services.AddScoped<InvoiceService>();
            services.AddScoped<TranslationService>();
            services.AddScoped<ExecuteCommandService>();
            services.AddScoped<SettingsService>();
            services.AddScoped<LicenseService>();
            services.AddScoped<SecureElementService>();
            services.AddScoped<AuditPackageService>();
            services.AddSingleton<FileSystemService>();
            Provider = services.BuildServiceProvider();
            Get<DBMigrationService>().PerformUpdate();
        }

        public void Dispose()
        {
            _taxCore?.Kill(true);
            _taxCore?.Dispose();
            Provider.Dispose();
            SqliteConnection.ClearAllPools();
            Directory.Delete(CardHome, true);
        }

        /// <summary>A service from a new scope, as one request of the API gets it.</summary>
        protected T Get<T>() where T : notnull => Provider.CreateScope().ServiceProvider.GetRequiredService<T>();

        /// <summary>Sets the virtual card: JSON members after the TaxCore URL, e.g. "\"CardPresent\":false".</summary>
        protected void Card(string settings) => File.WriteAllText(Path.Combine(CardHome, "settings.json"),
            $"{{\"ApiUrl\":\"http://127.0.0.1:{TaxCorePort}/\"{(settings.Length > 0 ? "," : "")}{settings}}}");

        protected async Task StartTaxCore()
        {
            var root = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "AldeVia.slnx"))) root = Path.GetDirectoryName(root.TrimEnd('/'))!;
            var dll = Directory.GetFiles(Path.Combine(root, "stubs", "TaxCore", "bin"), "TaxCore.dll", SearchOption.AllDirectories).OrderByDescending(File.GetLastWriteTimeUtc).First();
            var start = new ProcessStartInfo("dotnet", $"\"{dll}\" --urls http://127.0.0.1:{TaxCorePort}") { UseShellExecute = false, RedirectStandardOutput = true };
            start.Environment["ALDEVIA_VCARD_HOME"] = CardHome;
            _taxCore = Process.Start(start)!;
            _taxCore.OutputDataReceived += (_, _) => { };
            _taxCore.BeginOutputReadLine();

            using var client = new HttpClient();
            for (var i = 0; i < 100; i++)
            {
                try
                {
                    if ((await client.GetAsync($"http://127.0.0.1:{TaxCorePort}/time")).IsSuccessStatusCode) return;
                }
                catch (HttpRequestException) { }
                await Task.Delay(100);
            }
            throw new TimeoutException("The TaxCore stand-in did not start");
        }

        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
