/*
 * Builds the application services in a plain dependency-injection container, with no web host, and
 * migrates the test database before any test runs. Derived test classes resolve services through
 * Get, which opens a new scope on each call, so scoped services such as SqliteDbContext are never
 * reused between two Get calls. Dispose tears down the provider before the base class clears the
 * SQLite pools and deletes the card folder.
 */
using AldeVia.SecureElement;
using AldeVia.Services;
using AldeVia.TaxCore;
using Microsoft.Extensions.DependencyInjection;

namespace AldeVia.Tests
{
    /// <summary>The 004 services as the API's Startup registers them, without the web host.</summary>
    public abstract class ServiceHost : TestEnvironment
    {
        /// <summary>
        /// Built once per test-class instance, and xUnit creates a new instance for each test, so
        /// every test gets its own container.
        /// </summary>
        protected readonly ServiceProvider Provider;

        protected ServiceHost()
        {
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
            // Registered as scoped, so each Get call receives a fresh context with an empty change
            // tracker.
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
            // The only singleton here, so one instance is shared by all scopes of this provider.
            services.AddSingleton<FileSystemService>();
            Provider = services.BuildServiceProvider();
            // The base constructor has already copied the clean database by this point, so the
            // migration runs against that fresh copy.
            Get<DBMigrationService>().PerformUpdate();
        }

        public override void Dispose()
        {
            // The provider goes first so its services let go of the database before the base class
            // clears the pools and deletes the folder.
            Provider.Dispose();
            base.Dispose();
        }

        /// <summary>A service from a new scope, as one request of the API gets it.</summary>
        protected T Get<T>() where T : notnull => Provider.CreateScope().ServiceProvider.GetRequiredService<T>();
    }
}
