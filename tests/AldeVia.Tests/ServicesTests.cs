/*
 * Exercises the application services against the fresh database and virtual card that the base
 * classes prepare: settings, translations, tax-rate commands, the PIN, the licence, environment
 * parameters and audit-package delivery. Tests resolve services through Get, so a value that a
 * later Get still sees must have been stored or kept outside one scope. TaxRates builds
 * SetTaxRates commands for ExecuteCommandService, and StoredInvoice writes an already-signed
 * invoice straight into the database. The audit test also starts TaxCore on the card's port and
 * reads its admin state.
 */
using System.Globalization;
using AldeVia.Models.EF;
using AldeVia.Models.Helpers;
using AldeVia.Models.TaxCore;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using AldeVia.Services;
using Xunit;

namespace AldeVia.Tests
{
    public class ServicesTests : ServiceHost
    {
        /// <summary>
        /// Builds one SetTaxRates command whose group has a single category, with every label at
        /// rate 20. validFrom is parsed invariantly and adjusted to UTC, so "2024-01-01" becomes
        /// midnight UTC. The random CommandId keeps commands in the same batch distinct.
        /// </summary>
        private static Command TaxRates(int groupId, string validFrom, params string[] labels) => new Command
        {
            CommandId = Guid.NewGuid().ToString(),
            Type = CommandsType.SetTaxRates,
            Payload = new TaxRateGroup
            {
                GroupId = groupId,
                ValidFrom = DateTime.Parse(validFrom, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal),
                TaxCategories = new List<TaxCategory> { new() { Name = "ECAL", OrderId = 1, TaxRates = labels.Select(x => new TaxRate { Label = x, Rate = 20 }).ToList() } }
            }.ToJson()
        };

        /// <summary>An invoice signed earlier, stored as InvoiceService stores it, waiting for its audit package.</summary>
        private int StoredInvoice(string timeCreated, int counter)
        {
            // One context is used for Add and SaveChanges, so the request and its response are
            // saved together.
            var context = Get<SqliteDbContext>();
            var request = new InvoiceRequest
            {
                TimeCreated = timeCreated,
                Cashier = "Ana",
                Items = new List<InvoiceRequestItem> { new() { Name = "Hleb", Quantity = 1, UnitPrice = 100, TotalAmount = 100, ItemLabels = new() { new("Ђ") } } },
                Payment = new List<InvoiceRequestPayment> { new() { Amount = 100, PaymentType = PaymentType.Cash } },
            };
            // The response points back at its request, so EF stores both rows in the one
            // SaveChanges. The counter is embedded in the invoice number: counter 1 gives
            // "AV3D9K2M-AV3D9K2M-1", which the audit test later looks for in TaxCore's state.
            request.InvoiceResponse = new InvoiceResponse { InvoiceRequest = request, InvoiceNumber = $"AV3D9K2M-AV3D9K2M-{counter}", TotalCounter = counter, TotalAmount = 100 };
            context.InvoiceRequests.Add(request);
            context.SaveChanges();
            // The Id is set only by SaveChanges. The audit test uses it both to submit the package
            // and to look it up in AuditPackages, which expects a package to share its invoice's
            // key.
            return request.Id;
        }

        [Fact]
        public void Settings_AreReadUpdatedAndTheSerialNumberIsReset()
        {
            var settings = Get<ApplicationSettingsService>();
            // The shipped database starts this setting at 30, and GetAll returns one row for each
            // enum member.
            Assert.Equal(30, settings.Get<int>(ApplicationSettingsType.Cleanup_DeleteRequestOlderThanDays));
            Assert.Equal(Enum.GetValues<ApplicationSettingsType>().Length, settings.GetAll().Count);

            settings.Update(new[] { new ApplicationSettings { Id = ApplicationSettingsType.Sync_NotifyOnlineMinutes, Value = "7" } });
            // The value is read through a new service instance, so 7 must have been stored rather
            // than held by the first instance.
            Assert.Equal(7, Get<ApplicationSettingsService>().Get<int>(ApplicationSettingsType.Sync_NotifyOnlineMinutes));
            // An Id outside the enum makes Update throw InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => settings.Update(new[] { new ApplicationSettings { Id = (ApplicationSettingsType)999, Value = "1" } }));

            var serialNumber = settings.GetDeviceSerialNumber();
            Assert.Equal(serialNumber, Get<ApplicationSettingsService>().GetDeviceSerialNumber());
            // Reading twice returned the same number, so a reset must yield a different one.
            Assert.NotEqual(serialNumber, settings.ResetDeviceSerialNumber());
        }

        [Fact]
        public void Translations_FollowTheRequestCultureWithSerbianCyrillicAsDefault()
        {
            Assert.Equal(new[] { "sr-Cyrl-RS", "sr-Latn-RS", "en-US" }, Get<LanguageService>().GetSupported());
            // The current culture is saved so the finally block can restore it for the tests that
            // follow.
            var culture = CultureInfo.CurrentUICulture;
            try
            {
                CultureInfo.CurrentUICulture = new CultureInfo("sr-Latn-RS");
                Assert.Equal("Gotovina", Get<TranslationService>().Get(PaymentType.Cash));
                // de-DE is not among the supported cultures, so translations fall back to Serbian
                // Cyrillic, as the Cyrillic texts below show.
                CultureInfo.CurrentUICulture = new CultureInfo("de-DE");
                var translations = Get<TranslationService>();
                Assert.Equal("ФИСКАЛНИ РАЧУН", translations.Get(TranslationKey.FiscalReceiptStart));
                Assert.Equal("Промет", translations.Get(InvoiceType.Normal));
                Assert.Equal("Продаја", translations.Get(TransactionType.Sale));
            }
            finally
            {
                CultureInfo.CurrentUICulture = culture;
            }
        }

        [Fact]
        public async Task TaxRates_TheGroupInForceAtATimeAndItsLabels()
        {
            // Group 1 starts on 2024-01-01 with labels Ђ and Е, and group 2 starts on 2026-06-01
            // with Ђ and Г. Both commands must succeed.
            var executed = await Get<ExecuteCommandService>().Execute(new[] { TaxRates(1, "2024-01-01", "Ђ", "Е"), TaxRates(2, "2026-06-01", "Ђ", "Г") });
            Assert.All(executed.Data.CommandExecutions, x => Assert.True(x.Success));
            // Single expects exactly one secure-element row after the commands have run on the
            // fresh database.
            var secureElementId = Get<SqliteDbContext>().SecureElements.Single().Id;
            var taxRates = Get<TaxRatesService>();

            // FindActive picks the group in force at the given time. 2025-05-01 falls between the
            // two start dates, so group 1. 2026-07-01 is after both, so group 2. 2023-01-01 is
            // before both, so null.
            Assert.Equal(1, taxRates.FindActive(secureElementId, new DateTime(2025, 5, 1)).GroupId);
            Assert.Equal(2, taxRates.FindActive(secureElementId, new DateTime(2026, 7, 1)).GroupId);
            Assert.Null(taxRates.FindActive(secureElementId, new DateTime(2023, 1, 1)));
            // Label lookups follow the same group: Е exists in group 1 but is gone from group 2.
            Assert.True(taxRates.LabelExists(secureElementId, new DateTime(2025, 5, 1), "Е"));
            Assert.False(taxRates.LabelExists(secureElementId, new DateTime(2026, 7, 1), "Е"));
        }

        [Fact]
        public void Pin_IsKeptForLaterRequestsUntilCleared()
        {
            // Every call gets a new PinService, so the PIN must be kept beyond one instance. Once
            // set, no PIN is required, and the stored PIN is handed out.
            Get<PinService>().SetPin(1234);
            Assert.False(Get<PinService>().IsPinRequired(out var pin));
            Assert.Equal(1234, pin);

            // Setting the default of 0 clears the PIN, so one is required again.
            Get<PinService>().SetPin(default);
            Assert.True(Get<PinService>().IsPinRequired(out _));
        }

        [Fact]
        public async Task Licence_MissingOrForAnotherDeviceIsNotValid()
        {
            // The environment deleted the licence file, so with no licence the check fails.
            Assert.False(await Get<LicenseService>().IsLicenseValid());

            // Expiry is a year ahead, and the test expects this licence, once encrypted and
            // written, to read back intact yet still fail the check.
            var license = new License { DeviceSeralNumber = "OTHER-DEVICE", TaxNumber = "109876543", ValidTo = DateTime.Now.AddYears(1) };
            File.WriteAllText(LicenseService.LicenseFile, license.Encrypt());
            Assert.Equal("OTHER-DEVICE", Get<LicenseService>().GetLicense().DeviceSeralNumber);
            Assert.False(await Get<LicenseService>().IsLicenseValid());
        }

        [Fact]
        public async Task EnvironmentParameters_ErrorCodesUntilTheCardIsInitialized()
        {
            // With the card absent, the single model-state entry carries code 1500.
            Card("\"CardPresent\":false");
            Assert.Equal(new[] { "1500" }, (await Get<SecureElementService>().GetEnvironmentParameters()).Error.ModelState.Single().Errors);

            // With the card present and a PIN set but no commands executed, the code changes to
            // 2400.
            Card("");
            Get<PinService>().SetPin(1234);
            Assert.Equal(new[] { "2400" }, (await Get<SecureElementService>().GetEnvironmentParameters()).Error.ModelState.Single().Errors);

            var configuration = new Command { CommandId = "c", Type = CommandsType.SetTaxCoreConfiguration, Payload = "{\"organizationName\":\"Poreska uprava\"}" };
            var verificationUrl = new Command { CommandId = "v", Type = CommandsType.SetVerificationUrl, Payload = "http://127.0.0.1/v/?vl=" };
            // Once tax rates, the TaxCore configuration and the verification URL have been
            // executed, the call succeeds and returns the organisation name from the configuration
            // payload.
            await Get<ExecuteCommandService>().Execute(new[] { TaxRates(1, "2024-01-01", "Ђ"), configuration, verificationUrl });
            Assert.Equal("Poreska uprava", (await Get<SecureElementService>().GetEnvironmentParameters()).Data.OrganizationName);
        }

        [Fact]
        public async Task AuditPackages_SubmittedToTaxCoreAreMarkedDeliveredAndCleanupKeepsTheOthers()
        {
            // TaxCore must answer before anything is submitted, and it listens on the port that
            // the card's settings point at.
            await StartTaxCore();
            Get<PinService>().SetPin(1234);
            // Two invoices with counters 1 and 2. Only the first is submitted.
            var delivered = StoredInvoice("2020-01-01T10:00:00.0000000+00:00", 1);
            var undelivered = StoredInvoice("2020-01-02T10:00:00.0000000+00:00", 2);
            // Creates audit packages for stored invoices that have none, so both invoices get one.
            Assert.True((await Get<InvoiceService>().CreateMissingAuditPackages()).Success);

            var submitted = await Get<AuditPackageService>().SubmitAuditPackage(delivered);

            Assert.True(submitted.Success, submitted.ToString());
            // Read without tracking and keyed by package Id, which the test expects to equal the
            // invoice Id.
            var packages = Get<SqliteDbContext>().AuditPackages.AsNoTracking().ToDictionary(x => x.Id);
            Assert.Equal((int)AuditStatus.Finished, packages[delivered].Status);
            Assert.Equal((int)AuditStatus.NotStarted, packages[undelivered].Status);
            using var client = new HttpClient();
            // TaxCore's admin state must now contain the delivered invoice's number.
            var state = JObject.Parse(await client.GetStringAsync($"http://127.0.0.1:{TaxCorePort}/admin/state/AV3D9K2M"));
            Assert.Contains("AV3D9K2M-AV3D9K2M-1", state.ToString());

            // CleanupService is not registered in ServiceHost, so ActivatorUtilities builds it
            // from the provider's services. Afterwards only the invoice whose package was not
            // delivered is left.
            await ActivatorUtilities.CreateInstance<CleanupService>(Provider).Execute();
            Assert.Equal(new[] { undelivered }, Get<SqliteDbContext>().InvoiceRequests.Select(x => x.Id).ToArray());
        }
    }
}
