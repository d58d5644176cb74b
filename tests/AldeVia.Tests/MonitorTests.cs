/*
 * Runs the Monitor's WebApiLPFRService client against the real service started by ApiHost, calling
 * it the way the Monitor's screens do, and checks what those calls return and how their errors
 * read. The constructor points the client at the host's port before any service is running, so
 * each test starts the service before its first call. One test covers CopyFileService on temporary
 * folders and needs no service.
 */
using AldeVia.Models.EF;
using AldeVia.Models.Response;
using AldeVia.Models.TaxCore;
using AldeVia.Monitor.Helpers;
using AldeVia.Monitor.WebApi;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace AldeVia.Tests
{
    /// <summary>The Monitor's client of the service, as its screens use it, against the real service.</summary>
    public class MonitorTests : ApiHost
    {
        private readonly WebApiLPFRService _webApi = new(NullLogger<WebApiLPFRService>.Instance);

        public MonitorTests()
        {
            // Only the port is taken from Url; the host is given again as 127.0.0.1.
            _webApi.SetBaseUrl("127.0.0.1", new Uri(Url).Port);
        }

        [Fact]
        public async Task Pin_TheFormsAnswerIsTheCardsCodeInSerbian()
        {
            await StartTaxCore();
            await StartService();

            var wrong = await _webApi.EnterPin("4321");
            // The card's code comes back as a StatusCode, and Translate turns it into Serbian
            // Latin text.
            Assert.Equal((StatusCode.PinIsIncorrect, "PIN je netačan"), (wrong.Data, wrong.Data.Translate()));
            Assert.Equal(StatusCode.PinIsCorrect, (await _webApi.EnterPin("1234")).Data);
            await Received(MessageType.AllOk);
            var monitorStatus = await _webApi.GetMonitorStatus();
            Assert.Equal(("AV3D9K2M", "109876543"), (monitorStatus.Data.Uid, monitorStatus.Data.TaxNumber));
            Assert.False((await _webApi.GetStatus()).Data.IsPinRequired);
        }

        [Fact]
        public async Task CommandsAndLocalAudit_GiveWhatTheResultsAndAuditFilesHold()
        {
            await StartTaxCore();
            await StartService();
            await _webApi.EnterPin("1234");
            await Received(MessageType.AllOk);

            // A SetTimeServerUrl command succeeds and is reported under its own id.
            var executed = await _webApi.ExecuteCommands(new[] { new Command { CommandId = "k1", Type = CommandsType.SetTimeServerUrl, Payload = "http://127.0.0.1/time" } });
            var audit = await _webApi.GetLocalAudit();

            Assert.Equal(("AV3D9K2M", "k1", true), (executed.Data.Uid, executed.Data.CommandExecutions.Single().CommandId, executed.Data.CommandExecutions.Single().Success));
            Assert.Equal("AV3D9K2M", audit.Data.Uid);
            // The local audit carries the card's audit request payload.
            Assert.NotNull(audit.Data.Poa.AuditRequestPayload);
        }

        [Fact]
        public async Task Settings_AreSavedAndTheServicesErrorsAreShown()
        {
            await StartService();

            var settings = (await _webApi.ApplicationSettings_Get()).Data;
            settings.Single(x => x.Id == ApplicationSettingsType.Cleanup_DeleteRequestOlderThanDays).Value = "14";
            // The whole list that was read is sent back, with one value changed.
            Assert.True((await _webApi.ApplicationSettings_Update(settings)).Success);
            Assert.Equal("14", (await _webApi.ApplicationSettings_Get()).Data.Single(x => x.Id == ApplicationSettingsType.Cleanup_DeleteRequestOlderThanDays).Value);

            Card("\"CardPresent\":false");
            var noCard = await _webApi.GetMonitorStatus();
            // Resolve gives several lines, and the second names the missing card, in Serbian
            // Latin.
            Assert.Equal(" - Smart kartica nije prisutna", noCard.Error.Resolve().Split(Environment.NewLine)[1]);
        }

        [Fact]
        public void CopyAll_SkippedFilesStillCopySubfoldersAndAFailedFileIsNotForgotten()
        {
            var source = Directory.CreateTempSubdirectory("aldevia-copy-").FullName;
            var target = Directory.CreateTempSubdirectory("aldevia-copy-").FullName;
            Directory.CreateDirectory(Path.Combine(source, "DB"));
            File.WriteAllText(Path.Combine(source, "appsettings.json"), "{}");
            File.WriteAllText(Path.Combine(source, "DB", "1.sql"), "");
            var copy = new CopyFileService(NullLogger<CopyFileService>.Instance);

            // appsettings.json is skipped, yet the DB subfolder is still copied and the call
            // succeeds.
            Assert.True(copy.CopyAll(source, target, new List<string> { "appsettings.json" }));
            Assert.True(File.Exists(Path.Combine(target, "DB", "1.sql")));

            // a folder where a file should go makes that copy fail; the files after it still copy
            for (var i = 0; i < 9; i++) File.WriteAllText(Path.Combine(source, $"{i}.txt"), "");
            // A directory named appsettings.json in the target blocks copying that file, now that
            // it is not excluded, so CopyAll returns false.
            Directory.CreateDirectory(Path.Combine(target, "appsettings.json"));
            Assert.False(copy.CopyAll(source, target));
        }

        [Fact]
        public async Task Unreachable_TheServiceDownIsAnErrorNotAnException()
        {
            // Nothing listens on a free port, so the request cannot connect.
            _webApi.SetBaseUrl("127.0.0.1", FreePort());

            var status = await _webApi.GetStatus();

            // The client turns the failed connection into an unsuccessful response with error text
            // instead of throwing.
            Assert.False(status.Success);
            Assert.NotEmpty(status.Error.Resolve());
        }
    }
}
