/*
 * Sets up the web host by registering controller JSON settings, Swagger, caching, the TaxCore,
 * secure-element and application services with their lifetimes, background hosted services,
 * localization and SignalR, and then builds the request pipeline. Requests pass through
 * correlation-id logging, routing and culture selection before they reach controllers or the
 * message hub. The language list from LanguageService sets both the default culture and the custom
 * Accept-Language provider. The database migration runs last, once, after the pipeline is
 * configured.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Abstractions;
using Microsoft.AspNetCore.Mvc.Infrastructure;
using Microsoft.AspNetCore.Mvc.NewtonsoftJson;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Microsoft.OpenApi.Models;
using AldeVia.TaxCore;
using Microsoft.AspNetCore.HttpOverrides;
using AldeVia.Services;
using AldeVia.SecureElement;
using Microsoft.AspNetCore.Localization;
using System.Globalization;
using Microsoft.AspNetCore.SignalR;
using AldeVia.Api.Helpers;


namespace AldeVia.API
{
    public class Startup
    {
        public Startup(IConfiguration configuration)
        {
            Configuration = configuration;
        }

        public IConfiguration Configuration { get; }

        // This method gets called by the runtime. Use this method to add services to the container.
        public void ConfigureServices(IServiceCollection services)
        {
            services.AddControllers().AddNewtonsoftJson(options =>
            {
                //To ignore null values when serializing to make the response smaller
                options.SerializerSettings.NullValueHandling = NullValueHandling.Ignore;
                // Reference cycles are skipped rather than throwing, output is indented, enums are
                // written by name, and DateTime values are converted to the server's local time
                // zone.
                options.SerializerSettings.ReferenceLoopHandling = ReferenceLoopHandling.Ignore;
                options.SerializerSettings.Formatting = Formatting.Indented;
                options.SerializerSettings.Converters.Add(new StringEnumConverter());
                options.SerializerSettings.DateTimeZoneHandling = DateTimeZoneHandling.Local;
            });
            // Registers the OpenAPI document "v1"; Configure exposes its UI only in development.
            services.AddSwaggerGen(c =>
            {
                c.SwaggerDoc("v1", new OpenApiInfo { Title = "api", Version = "v1" });
            });
            services.AddMemoryCache();
            services.AddSingleton<IActionContextAccessor, ActionContextAccessor>();
            services.AddScoped<DBMigrationService>();

            //Scoped services
            services.AddScoped<TaxCoreTokenService>();
            services.AddScoped<TaxCoreEncryptionCertificateService>();
            services.AddScoped<TaxCoreInitializationCommandService>();
            services.AddScoped<TaxCoreTaxRatesService>();
            services.AddScoped<TaxCoreNotifyOnlineStatusService>();
            services.AddScoped<TaxCoreNotifyCommandProcessedService>();
            services.AddScoped<TaxCoreSubmitAuditPackageService>();
            services.AddScoped<TaxCoreSubmitAuditRequestPayloadService>();

            services.AddScoped<SESignInvoiceService>();
            services.AddScoped<SEVerifyPinService>();
            services.AddScoped<SEExportCertificateService>();
            services.AddScoped<SEApiVersionService>();
            services.AddScoped<SEAmountStatusService>();
            services.AddScoped<SEForwardDirectiveService>();
            services.AddScoped<SEMonitorService>();
            services.AddScoped<SEAuditService>();
            services.AddScoped<SEExportPublicKeyService>();
            services.AddScoped<SEVerifyCardService>();

            services.AddScoped<LanguageService>();
            services.AddScoped<PinService>();
            services.AddScoped<EmailSenderService>();

            // The SQLite context is scoped, so each request gets its own context, and the services
            // resolved in that request share it.
            services.AddScoped<SqliteDbContext>();
            services.AddScoped<ApplicationSettingsService>();
            services.AddScoped<TaxRatesService>();
            services.AddScoped<StatusService>();
            services.AddScoped<InvoiceService>();
            services.AddScoped<TaxRatesService>();
            services.AddScoped<TranslationService>();
            services.AddScoped<ExecuteCommandService>();
            services.AddScoped<SettingsService>();
            services.AddScoped<MonitorStatusService>();
            services.AddScoped<LicenseService>();
            services.AddScoped<SecureElementService>();
            services.AddScoped<AuditPackageService>();

            //SingleTon services
            services.AddSingleton<AutoUpdaterService>();
            services.AddSingleton<FileSystemService>();

            //HostedService services
            services.AddHostedService<InitializationService>();
            // The host starts hosted services alongside the web server, and they run in the
            // background for the application's lifetime.
            services.AddHostedService<NotifyOnlineService>();
            services.AddHostedService<CardMonitorService>();
            services.AddHostedService<AuditRequestPayloadService>();
            services.AddHostedService<CleanupService>();
            services.AddHostedService<AutoUpdaterService>();
            // AddLocalization supplies the string localizers; UseRequestLocalization in Configure
            // sets the culture they use for each request.
            services.AddLocalization();
            services.AddSignalR();
        }

        // This method gets called by the runtime. Use this method to configure the HTTP request pipeline.
        public void Configure(IApplicationBuilder app, IWebHostEnvironment env, LanguageService languageService, DBMigrationService dBMigrationService)
        {
            // Detailed exception pages and Swagger endpoints are enabled only in the Development
            // environment.
            if (env.IsDevelopment())
            {
                app.UseDeveloperExceptionPage();
                app.UseSwagger();
                app.UseSwaggerUI(c =>
                {
                    c.SwaggerEndpoint("/swagger/v1/swagger.json", "api v1");
                });
            }

            // It is added before routing so that the correlation-id scope covers every later
            // middleware, controller and hub call.
            app.UseMiddleware<LoggingMiddleware>();

            app.UseRouting();

            // The options delegate runs once while the pipeline is built, so the supported
            // language list is read at startup and later changes need a restart.
            app.UseRequestLocalization(options =>
            {
                var supportedCultures = languageService.GetSupported();
                var cultures = supportedCultures.Select(x => new CultureInfo(x)).ToList();
                // The first supported language is the default for both formatting and UI culture,
                // which matches the fallback in CustomRequestCultureProvider; an empty list throws
                // here at startup.
                var first = cultures.First();
                options.DefaultRequestCulture = new RequestCulture(first, first);
                options.SupportedCultures = cultures;
                options.SupportedUICultures = cultures;
                // It is appended after the built-in query-string, cookie and Accept-Language
                // providers, so it is consulted after them.
                options.RequestCultureProviders.Add(new AldeVia.Api.Helpers.CustomRequestCultureProvider(supportedCultures));
            });


            app.UseEndpoints(endpoints =>
            {
                endpoints.MapControllers();
                // SignalR clients connect to MessageHub at /LpfrMessageHub.
                endpoints.MapHub<MessageHub>("/LpfrMessageHub");

            });
            // Runs the database update once, when Configure is called, after the pipeline is
            // configured.
            dBMigrationService.PerformUpdate();
        }
    }
}
