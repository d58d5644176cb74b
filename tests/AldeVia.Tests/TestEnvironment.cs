/*
 * Gives each test an isolated setup: a fresh copy of the shipped SQLite database, a temporary
 * virtual-card folder exposed through ALDEVIA_VCARD_HOME, and a free loopback port that the card's
 * settings use for TaxCore. Tests can start TaxCore or other processes; their output is captured
 * and they are killed on Dispose. WaitFor and Eventually poll until something answers or holds.
 * The assembly attribute turns off parallel runs, because all instances share the database file,
 * the licence file and the process environment variable.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using AldeVia.Services;
using Microsoft.Data.Sqlite;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AldeVia.Tests
{
    /// <summary>
    /// A fresh copy of the shipped database, the virtual card in a folder of its own pointing at a free port
    /// for TaxCore, and on demand the stand-ins: TaxCore on that port, or another process of this machine.
    /// </summary>
    public abstract class TestEnvironment : IDisposable
    {
        /// <summary>
        /// A new GUID folder for each instance.
        /// </summary>
        protected readonly string CardHome = Path.Combine(Path.GetTempPath(), "aldevia-vcard-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Chosen once per instance and used both in the card's ApiUrl and when starting TaxCore.
        /// </summary>
        protected readonly int TaxCorePort = FreePort();
        private readonly List<Process> _processes = new();

        protected TestEnvironment()
        {
            // Pooled connections could keep the old file open, so they are cleared before it is
            // deleted.
            SqliteConnection.ClearAllPools();
            var data = Path.Combine(AppContext.BaseDirectory, "AldeVia.Data.dll");
            // Removes the database, its WAL and shared-memory side files, and the licence file.
            // File.Delete does nothing for a file that is not there.
            foreach (var file in new[] { data, data + "-wal", data + "-shm", LicenseService.LicenseFile }) File.Delete(file);
            File.Copy(Path.Combine(AppContext.BaseDirectory, "AldeVia.Data.clean"), data);

            Directory.CreateDirectory(CardHome);
            // Set on this process so in-process services find the card. Child processes receive it
            // through Start.
            Environment.SetEnvironmentVariable("ALDEVIA_VCARD_HOME", CardHome);
            // An empty string writes a settings file that holds only ApiUrl.
            Card("");
        }

        public virtual void Dispose()
        {
            foreach (var process in _processes)
            {
                process.Kill(true);
                process.Dispose();
            }
            SqliteConnection.ClearAllPools();
            Directory.Delete(CardHome, true);
        }

        /// <summary>Sets the virtual card: JSON members after the TaxCore URL, e.g. "\"CardPresent\":false".</summary>
        protected void Card(string settings) => File.WriteAllText(Path.Combine(CardHome, "settings.json"),
            $"{{\"ApiUrl\":\"http://127.0.0.1:{TaxCorePort}/\"{(settings.Length > 0 ? "," : "")}{settings}}}");

        protected async Task StartTaxCore()
        {
            // Walks up from the output folder to the one holding AldeVia.slnx. TrimEnd makes
            // GetDirectoryName move up a level instead of only dropping a trailing slash.
            var root = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "AldeVia.slnx"))) root = Path.GetDirectoryName(root.TrimEnd('/'))!;
            // Takes the most recently written TaxCore.dll found under any build folder.
            var dll = Directory.GetFiles(Path.Combine(root, "stubs", "TaxCore", "bin"), "TaxCore.dll", SearchOption.AllDirectories).OrderByDescending(File.GetLastWriteTimeUtc).First();
            Start("dotnet", $"\"{dll}\" --urls http://127.0.0.1:{TaxCorePort}");
            // A successful answer from /time means TaxCore is ready.
            await WaitFor($"http://127.0.0.1:{TaxCorePort}/time");
        }

        /// <summary>Starts a process of this machine for the test; what it prints is collected.</summary>
        protected System.Text.StringBuilder Start(string fileName, string arguments, string? workingDirectory = null)
        {
            var output = new System.Text.StringBuilder();
            // Output can only be redirected without the shell. An empty working directory keeps
            // the current one.
            var start = new ProcessStartInfo(fileName, arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, WorkingDirectory = workingDirectory ?? "" };
            start.Environment["ALDEVIA_VCARD_HOME"] = CardHome;
            var process = Process.Start(start)!;
            // Both handlers lock, because the two events can fire on different threads.
            process.OutputDataReceived += (_, e) => { lock (output) output.AppendLine(e.Data); };
            process.ErrorDataReceived += (_, e) => { lock (output) output.AppendLine(e.Data); };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            _processes.Add(process);
            return output;
        }

        protected static async Task WaitFor(string url)
        {
            using var client = new HttpClient();
            // Up to 100 tries 100 ms apart, about 10 seconds. A refused connection raises
            // HttpRequestException and is retried.
            for (var i = 0; i < 100; i++)
            {
                try
                {
                    if ((await client.GetAsync(url)).IsSuccessStatusCode) return;
                }
                catch (HttpRequestException) { }
                await Task.Delay(100);
            }
            throw new TimeoutException(url + " did not answer");
        }

        /// <summary>Waits until the condition holds, at most 30 seconds.</summary>
        protected static async Task Eventually(Func<Task<bool>> condition)
        {
            // The condition is checked once more after the loop, so a timeout ends in a failing
            // assertion.
            for (var i = 0; i < 300 && !await condition(); i++) await Task.Delay(100);
            Assert.True(await condition());
        }

        protected static int FreePort()
        {
            // Port 0 lets the system choose a free port. The listener is stopped so the caller can
            // bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
