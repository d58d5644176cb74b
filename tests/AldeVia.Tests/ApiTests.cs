/*
 * Exercises the running service end to end over HTTP and its SignalR hub, with the virtual card
 * and a TaxCore server started through the shared test environment. Tests that need TaxCore start
 * it before the service, then enter the PIN and wait for a hub message before asserting, because
 * initialization runs in the background. Some reach around the API: Sql writes straight into the
 * service's SQLite file, and others call hosted services or edit the card's state file directly.
 * External processes (7za, Python's http.server and aiosmtpd) act as the update source and the
 * mail server.
 */
using AldeVia.Models.EF;
using AldeVia.Services;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Newtonsoft.Json.Linq;
using PCSC.Virtual;
using Xunit;

namespace AldeVia.Tests
{
    public class ApiTests : ApiHost
    {
        /// <summary>
        /// A one-item cash sale of 120.00; its request id r1 is later used to look it up.
        /// </summary>
        private const string Invoice = "{\"requestId\":\"r1\",\"dateAndTimeOfIssue\":\"2026-12-18T10:00:00\",\"cashier\":\"Ana\",\"invoiceType\":\"Normal\",\"transactionType\":\"Sale\"," +
            "\"payment\":[{\"amount\":\"120.00\",\"paymentType\":\"Cash\"}],\"items\":[{\"name\":\"Hleb\",\"quantity\":\"1\",\"unitPrice\":\"120.00\",\"totalAmount\":\"120.00\",\"labels\":[\"Ђ\"]}]}";

        private static void Sql(string sql)
        {
            // The database is the file named AldeVia.Data.dll in the output folder; rows written
            // here are seen by the service's SqliteDbContext, as the cleanup test shows.
            using var connection = new SqliteConnection($"Data Source={Path.Combine(AppContext.BaseDirectory, "AldeVia.Data.dll")}");
            connection.Open();
            using var command = connection.CreateCommand();
            command.CommandText = sql;
            command.ExecuteNonQuery();
        }

        private async Task StartInitialized()
        {
            // TaxCore must be up before the PIN is entered, or initialization fails and AllOk does
            // not follow, as the initialization test shows.
            await StartTaxCore();
            await StartService();
            // "0100" is the plain-text answer for an accepted PIN.
            Assert.Equal("0100", (string)(await EnterPin()).Body);
            await Received(MessageType.AllOk);
        }

        [Fact]
        public async Task Start_MigratesTheDatabaseServesSwaggerAndTakesTheRequestCulture()
        {
            // a settings file beside the service does not override the command line
            File.WriteAllText("appsettings.json", $"{{\"Urls\":\"http://127.0.0.1:{FreePort()}\"}}");
            try
            {
                await StartService("--environment", "Development");
            }
            finally
            {
                File.Delete("appsettings.json");
            }

            // After start the migration scripts have run and the last script index reads "1".
            Assert.Equal("1", (string)await GetJson($"ApplicationSettings/{ApplicationSettingsType.DB_LastScriptIndex}"));
            Assert.True((await new HttpClient().GetAsync(Url + "/swagger/v1/swagger.json")).IsSuccessStatusCode);
            // The request culture follows Accept-Language: sr-Latn-RS gives the message in Latin
            // script, while without the header it comes in Cyrillic, as the licence test shows.
            Client.DefaultRequestHeaders.Add("Accept-Language", "sr-Latn-RS");
            Assert.Equal("Kartica bezbednosnog elementa nije inicijalizovana.", (string)(await Send(HttpMethod.Post, "invoices", Invoice)).Body["message"]);
        }

        [Fact]
        public async Task Attention_Answers()
        {
            await StartService();

            Assert.True((await Client.GetAsync("Attention")).IsSuccessStatusCode);
            // Both the plain and the named Attention routes answer with success.
            Assert.True((await Client.GetAsync("Attention/lanvovio")).IsSuccessStatusCode);
        }

        [Fact]
        public async Task ApplicationSettings_AreListedSavedAndTheSerialNumberIsReset()
        {
            await StartService();

            // Every value of ApplicationSettingsType is listed, one entry each.
            Assert.Equal(Enum.GetValues<ApplicationSettingsType>().Length, (await GetJson("ApplicationSettings")).Count());
            var saved = await Send(HttpMethod.Put, "ApplicationSettings", "[{\"id\":\"Cleanup_DeleteRequestOlderThanDays\",\"value\":\"45\"}]");
            Assert.Equal((200, "45"), (saved.Status, (string)await GetJson("ApplicationSettings/Cleanup_DeleteRequestOlderThanDays")));
            // An id that names no setting makes the whole PUT fail with 400.
            Assert.Equal(400, (await Send(HttpMethod.Put, "ApplicationSettings", "[{\"id\":999,\"value\":\"1\"}]")).Status);

            var serialNumber = (string)await GetJson("ApplicationSettings/ESDC_DeviceSerialNumber");
            Assert.Equal(200, (await Send(HttpMethod.Put, "ApplicationSettings/reset-serial-number", "")).Status);
            // The reset produces a serial number different from the one before.
            Assert.NotEqual(serialNumber, (string)await GetJson("ApplicationSettings/ESDC_DeviceSerialNumber"));
        }

        [Fact]
        public async Task Initialization_WaitsForThePinAndTaxCoreThenStoresTheEnvironment()
        {
            await StartService();
            // Before a PIN the environment parameters are refused with "1500"; with the PIN but no
            // TaxCore they are refused with "2400", and InitializationFailed is sent.
            Assert.Equal(new[] { "1500" }, Errors((await Send(HttpMethod.Get, "environment-parameters", "")).Body));

            await EnterPin();
            Assert.Equal(new[] { "2400" }, Errors((await Send(HttpMethod.Get, "environment-parameters", "")).Body));
            await Received(MessageType.InitializationFailed);

            // Once TaxCore comes up the service retries on its own and reaches AllOk without
            // another PIN.
            await StartTaxCore();
            await Received(MessageType.AllOk);
            Assert.Equal("Stand-in", (string)(await GetJson("environment-parameters"))["environmentName"]);
        }

        [Fact]
        public async Task Status_TellsTheCardTheDeviceAndTheTaxRates()
        {
            await StartInitialized();

            var status = await GetJson("status");

            // After initialization no PIN is required, and the first GSC entry is "0000".
            Assert.Equal((false, "AV3D9K2M", "3.2.1", "0000"), ((bool)status["isPinRequired"], (string)status["uid"], (string)status["secureElementVersion"], (string)status["gsc"][0]));
            Assert.Equal($"http://127.0.0.1:{TaxCorePort}/", (string)status["taxCoreApi"]);
            Assert.Equal("sr-Cyrl-RS", (string)status["supportedLanguages"][0]);
            Assert.Contains("Ђ", status["currentTaxRates"].ToString());
        }

        [Fact]
        public async Task Pin_WrongRightAndLocked()
        {
            await StartTaxCore();
            await StartService();

            // A correct PIN resets the wrong-try count: after wrong, right, the lock "2110" comes
            // only at the third wrong try, not the second.
            Assert.Equal("2100", (string)(await EnterPin("4321")).Body);
            Assert.Equal("0100", (string)(await EnterPin()).Body);
            await Received(MessageType.NotInitialized);
            Assert.Equal("2100", (string)(await EnterPin("4321")).Body);
            Assert.Equal("2100", (string)(await EnterPin("4321")).Body);
            Assert.Equal("2110", (string)(await EnterPin("4321")).Body);
            // A PIN that is not digits is rejected with HTTP 400 instead of a card code.
            Assert.Equal(400, (await EnterPin("abcd")).Status);
        }

        [Fact]
        public async Task Invoices_AreRefusedWithoutALicence()
        {
            await StartInitialized();

            var created = await Send(HttpMethod.Post, "invoices", Invoice);
            Assert.Equal((400, "Лиценца је истекла."), (created.Status, (string)created.Body["message"]));
            // Creating an invoice and reading it back by request id both give "5001".
            Assert.Equal(new[] { "5001" }, Errors(created.Body));
            Assert.Equal(new[] { "5001" }, Errors((await Send(HttpMethod.Get, "invoices/r1", "")).Body));
        }

        [Fact]
        public async Task LocalAudit_GivesTheCardsAuditRequest()
        {
            await StartInitialized();

            var audit = await GetJson("local-audit");

            Assert.Equal("AV3D9K2M", (string)audit["uid"]);
            // 291 bytes: the 35-byte header that the card tests sign for the proof of audit, plus
            // a 256-byte signature.
            Assert.Equal(291, Convert.FromBase64String((string)audit["arp"]).Length);
            // No audit packages exist before any invoice has been made.
            Assert.Empty(audit["auditPackages"]);
        }

        [Fact]
        public async Task Commands_AreExecutedAndTheirEffectsStored()
        {
            await StartInitialized();
            // A set-limit directive: 0x01 followed by a 7-byte big-endian amount, laid out as the
            // card tests build it.
            var limit = Convert.ToBase64String(new byte[] { 1, 0, 0, 0, 0x3B, 0x9A, 0xCA, 0 });

            var executed = await Send(HttpMethod.Post, "commands", "[{\"commandId\":\"c1\",\"type\":\"SetTaxCoreConfiguration\",\"payload\":\"{\\\"environmentName\\\":\\\"Offline\\\"}\"}," +
                $"{{\"commandId\":\"c2\",\"type\":\"ForwardSecureElementDirective\",\"payload\":\"{limit}\"}},{{\"commandId\":\"c3\",\"type\":\"ForwardSecureElementDirective\",\"payload\":\"fw==\"}}]");

            Assert.Equal("AV3D9K2M", (string)executed.Body["uid"]);
            // One result per command, in order; only the third directive is refused by the card.
            Assert.Equal(new[] { true, true, false }, executed.Body["commandExecutions"].Select(x => (bool)x["success"]));
            // The SetTaxCoreConfiguration payload is stored, so the environment name now reads
            // Offline.
            Assert.Equal("Offline", (string)(await GetJson("environment-parameters"))["environmentName"]);
        }

        [Fact]
        public async Task MonitorStatus_TellsTheCertificateAndTheDevice()
        {
            await StartService();

            var status = await GetJson("monitor-status");

            // Company, TIN and UID come from the card before any PIN, and no licence end date is
            // known.
            Assert.Equal(("AldeVia Test d.o.o.", "109876543", "AV3D9K2M"), ((string)status["comapny"], (string)status["taxNumber"], (string)status["uid"]));
            // deviceSerialNumber is the same one the settings hold.
            Assert.Equal((string)await GetJson("ApplicationSettings/ESDC_DeviceSerialNumber"), (string)status["deviceSerialNumber"]);
            Assert.Null(status["licenseValidTo"]);
        }

        [Fact]
        public async Task Hub_TellsAClientTheCardsStateAndRelaysItsMessages()
        {
            await StartService();
            // A newly connected client is told the card's state; here PinRequired, as no PIN has
            // been entered.
            await Received(MessageType.PinRequired);

            // A message a client sends through SendMessage is relayed to the connected clients,
            // the sender included.
            await Hub.SendAsync("SendMessage", MessageType.AuditInProgress, "AV3D9K2M-AV3D9K2M-1.json");

            await Received(MessageType.AuditInProgress);
        }

        [Fact]
        public async Task NotifyOnline_RunsTheCommandsTaxCoreHasQueued()
        {
            await StartTaxCore();
            var group = "{\"groupId\":2,\"validFrom\":\"2025-01-01T00:00:00Z\",\"taxCategories\":[{\"orderId\":1,\"name\":\"ECAL\",\"categoryType\":\"Tax\",\"taxRates\":[{\"label\":\"Ж\",\"rate\":19}]}]}";
            var taxCore = new HttpClient { BaseAddress = new Uri($"http://127.0.0.1:{TaxCorePort}/admin/") };
            // A SetTaxRates command for this UID is queued on TaxCore's admin endpoint before the
            // service starts.
            await taxCore.PostAsync("commands/AV3D9K2M", new StringContent(new JArray(new JObject { ["type"] = "SetTaxRates", ["payload"] = group }).ToString()));

            await StartService();
            await EnterPin();

            // Both conditions are polled: the new group 2 appears among the service's tax rates,
            // and TaxCore's queue for the card empties once the command has run.
            await Eventually(async () => (await GetJson("status"))["allTaxRates"].Any(x => (int)x["groupId"] == 2));
            await Eventually(async () => !JObject.Parse(await taxCore.GetStringAsync("state/AV3D9K2M"))["pendingCommands"].Any());
        }

        [Fact]
        public async Task CardMonitor_TellsARemovedCardAndForgetsThePin()
        {
            await StartInitialized();

            Card("\"CardPresent\":false");

            // A removed card is noticed without any request, and the entered PIN is dropped, so
            // status asks for it again.
            await Received(MessageType.NoCardFound);
            Assert.True((bool)(await GetJson("status"))["isPinRequired"]);
        }

        [Fact]
        public async Task Audit_ACardNearItsLimitIsAuditedThroughTaxCore()
        {
            VirtualCard.LoadPrivateKey();
            // The card's state.json is edited before the service starts, setting the running sum
            // to 40_000_000_000, which is 4_000_000.00 at the ×10000 scale.
            var state = JObject.Parse(File.ReadAllText(Path.Combine(CardHome, "state.json")));
            state["Sum"] = 40_000_000_000;
            File.WriteAllText(Path.Combine(CardHome, "state.json"), state.ToString());

            await StartInitialized();

            // The service finds the audit due by itself and completes it through TaxCore, after
            // which status no longer reports an audit as required.
            await Received(MessageType.AuditRequired);
            await Received(MessageType.AuditCompleted);
            Assert.False((bool)(await GetJson("status"))["auditRequired"]);
        }

        [Fact]
        public async Task Cleanup_DeletesOldRequestsWithoutPendingPackages()
        {
            // One request from 2020 and one from 2999, neither with audit packages; only the old
            // one is past the age limit.
            Sql("INSERT INTO InvoiceRequest (TimeCreated, InvoiceType, TransactionType) VALUES ('2020-01-01T00:00:00.0000000+00:00', 0, 0), ('2999-01-01T00:00:00.0000000+00:00', 0, 0)");
            await StartService();

            // CleanupService is found among the registered hosted services and its Execute is run
            // directly.
            await Host.Services.GetServices<IHostedService>().OfType<CleanupService>().Single().Execute();

            // Only the 2999 row remains.
            Assert.Single(Host.Services.CreateScope().ServiceProvider.GetRequiredService<SqliteDbContext>().InvoiceRequests);
        }

        [Fact]
        public async Task Update_IsDownloadedUnpackedAndItsScriptsRun()
        {
            var folder = Directory.CreateTempSubdirectory("aldevia-update-").FullName;
            // The update script adds one DeployScript row, which is how the test later sees that
            // it ran.
            File.WriteAllText(Path.Combine(folder, "2026-12-18.sql"), "INSERT INTO DeployScript (FileName, TimeCreated) VALUES ('2026-12-18.sql', '2026-12-18');");
            Start("7za", "a db.7z 2026-12-18.sql", folder).ToString();
            // 7za is started without being awaited, so the archive's existence is polled for.
            await Eventually(() => Task.FromResult(File.Exists(Path.Combine(folder, "db.7z"))));
            // The update info lists the archive as a DB file and is served from this folder over
            // HTTP by Python.
            File.WriteAllText(Path.Combine(folder, "lanvovio-lpfr-update-info.json"), "{\"version\":\"2026.12.18.0\",\"files\":[{\"name\":\"db.7z\",\"type\":\"DB\"}]}");
            var port = FreePort();
            Start("/usr/bin/python3", $"-m http.server {port} --bind 127.0.0.1", folder);
            await WaitFor($"http://127.0.0.1:{port}/lanvovio-lpfr-update-info.json");
            await StartService();
            var updater = Host.Services.GetRequiredService<AutoUpdaterService>();
            var updateInfo = Path.Combine(AppContext.BaseDirectory, "Update", "update-info.json");

            var missing = Newtonsoft.Json.JsonConvert.DeserializeObject<AldeVia.Models.Helpers.UpdateInfo>("{\"version\":\"2026.12.18.0\",\"files\":[{\"name\":\"missing.7z\",\"type\":\"DB\"}]}")!;
            // A listed file that the server lacks makes SaveUpdateInfo throw, and no
            // update-info.json is left behind.
            await Assert.ThrowsAsync<HttpRequestException>(() => updater.SaveUpdateInfo(missing, $"http://127.0.0.1:{port}/"));
            Assert.False(File.Exists(updateInfo));

            await updater.SaveUpdateInfo(Newtonsoft.Json.JsonConvert.DeserializeObject<AldeVia.Models.Helpers.UpdateInfo>(File.ReadAllText(Path.Combine(folder, "lanvovio-lpfr-update-info.json")))!, $"http://127.0.0.1:{port}/");

            // DB files are unpacked under Update/Unpacked/DB.
            Assert.True(File.Exists(Path.Combine(AppContext.BaseDirectory, "Update", "Unpacked", "DB", "2026-12-18.sql")));
            Assert.True(updater.RunDBUpdate());
            Assert.Single(Host.Services.CreateScope().ServiceProvider.GetRequiredService<SqliteDbContext>().DeployScripts);
        }

        [Fact]
        public async Task ErrorMail_ReachesTheSmtpServerWhenSigningFails()
        {
            var smtpPort = FreePort();
            // A local aiosmtpd server; -u keeps Python's output unbuffered, so what it receives is
            // written out at once, where smtp.ToString() is checked.
            var smtp = Start("/usr/bin/python3", $"-u -m aiosmtpd -n -l 127.0.0.1:{smtpPort}");
            await StartInitialized();
            await Send(HttpMethod.Put, "ApplicationSettings", $"[{{\"id\":\"Email_Host\",\"value\":\"127.0.0.1\"}},{{\"id\":\"Email_Port\",\"value\":\"{smtpPort}\"}},{{\"id\":\"Email_To\",\"value\":\"servis@example.rs\"}}]");
            // The card's row is written as initialized straight into the database before the
            // invoice is sent.
            Sql("INSERT INTO SecureElement (Uid, Initialized) VALUES ('AV3D9K2M', 1)");

            var created = await Send(HttpMethod.Post, "invoices", Invoice);

            // Signing fails with "5100", and the error mail reaches the configured recipient on
            // the local SMTP server.
            Assert.Equal(new[] { "5100" }, Errors(created.Body));
            await Eventually(() => Task.FromResult(smtp.ToString().Contains("servis@example.rs")));
        }
    }
}
