/*
 * Runs a background loop that waits five minutes, fetches an update descriptor from the configured
 * URL and, when it names a version newer than CurrentVersion, downloads the packages into the
 * Update folder, unpacks them with 7za and tells all hub clients an update is available. After a
 * completed check it waits another hour. The saved update-info.json and the Unpacked subfolders
 * are the state that every other method reads. IsNewVersionAvailable and GetLatestVersion answer
 * callers from that state, and SaveUpdateInfo can also take packages passed in directly.
 * RunDBUpdate and RunAppUpdate apply the unpacked SQL scripts and application package.
 */
using Microsoft.AspNetCore.SignalR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using AldeVia.Models;
using AldeVia.Models.EF;
using AldeVia.Models.Helpers;
using AldeVia.Models.Interfaces;
using AldeVia.SecureElement;
using System.Diagnostics;
using System.Net.Http.Headers;

namespace AldeVia.Services
{
    public class AutoUpdaterService : BackgroundService
    {
        /// <summary>
        /// Version of the running build. IsVersionNewer parses it as dot-separated integers, and
        /// saved updates are applied only when their version is newer than this.
        /// </summary>
        public const string CurrentVersion = "2023.09.18.0";

        private readonly ILogger<AutoUpdaterService> _logger;
        private readonly IServiceScopeFactory _scopeFactory;

        /// <summary>
        /// These paths are recomputed from the application base directory on each access. Unpacked
        /// lies inside Update, so deleting Update also removes the unpacked packages.
        /// </summary>
        private string _appFolder => AppDomain.CurrentDomain.BaseDirectory;
        private string _updateFolder => Path.Combine(_appFolder, "Update");
        private string _unpackedFolder => Path.Combine(_updateFolder, "Unpacked");
        private string _updateInfoFile => Path.Combine(_updateFolder, "update-info.json");

        public string? SoftwareSettings { get; private set; }

        public AutoUpdaterService(ILogger<AutoUpdaterService> logger, IServiceScopeFactory scopeFactory)
        {
            _logger = logger;
            _scopeFactory = scopeFactory;
        }

        protected override async Task ExecuteAsync(CancellationToken stoppingToken)
        {
            while (!stoppingToken.IsCancellationRequested)
            {
                // This wait is outside the try, so cancellation here ends ExecuteAsync. If the
                // body below throws, the hourly wait is skipped and the next check comes after
                // only these five minutes.
                await Task.Delay(TimeSpan.FromMinutes(5), stoppingToken);

                try
                {
                    using var scope = _scopeFactory.CreateScope();
                    var applicationSettingsService = scope.ServiceProvider.GetRequiredService<ApplicationSettingsService>();
                    var updateUrl = applicationSettingsService.Get<string>(ApplicationSettingsType.ESDC_UpdateURL);

                    var seExportCertificateService = scope.ServiceProvider.GetRequiredService<SEExportCertificateService>();
                    var certificateResponse = await seExportCertificateService.GetCertificateData();
                    // A successful certificate read with this TIN returns from ExecuteAsync, which
                    // ends the update loop for the life of the service, not just this round.
                    if (certificateResponse.Success && certificateResponse.Data.Tin == "100002887")
                    {
                        // this is the demo TIN
                        return;
                    }

                    _logger.LogInformation("Updater running");
                    
                    var updateResponse = await GetUpdateInfo(updateUrl!);
                    if (updateResponse != null)
                    {
                        // Downloads when no app package for this OS bitness is unpacked yet, or
                        // when the remote version differs from the saved one. A version that is
                        // already saved and unpacked is therefore not fetched again each hour.
                        if (IsUnpackedFolderEmpty() || updateResponse.Version != GetLastDownloadedUpdateInfo()?.Version)
                        {
                            _logger.LogInformation("New version is available, downloading update package!");

                            await SaveUpdateInfo(updateResponse, updateUrl);
                            var hub = scope.ServiceProvider.GetRequiredService<IHubContext<MessageHub, IMessageClient>>();
                            await hub.Clients.All.ReceiveMessage(MessageType.ApplicationUpdateAvailable, null);
                        }
                    }

                    // Cancellation during this wait throws inside the try, so it is logged as an
                    // error before the loop condition ends the loop.
                    await Task.Delay(TimeSpan.FromHours(1), stoppingToken);
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "Error checking update");
                }
            }
        }

        /// <summary>
        /// Wipes and recreates the Update folder, which also clears Unpacked, so the packages of
        /// one update are kept at a time. With a URL, each file is downloaded by its Name relative
        /// to that URL; without one, its FileContent bytes are written. update-info.json is written
        /// after all packages are in place and before unpacking. Each archive is then extracted to
        /// Unpacked/&lt;Type&gt;, the folders that IsUnpackedFolderEmpty, RunDBUpdate and
        /// RunAppUpdate look in.
        /// </summary>
        public async Task SaveUpdateInfo(UpdateInfo updateInfo, string? updateUrl = null)
        {
            if (Directory.Exists(_updateFolder))
            {
                Directory.Delete(_updateFolder, true);
            }

            if (!Directory.Exists(_updateFolder))
            {
                Directory.CreateDirectory(_updateFolder);
            }

            if (Directory.Exists(_unpackedFolder))
            {
                Directory.Delete(_unpackedFolder, true);
            }

            if (!Directory.Exists(_unpackedFolder))
            {
                Directory.CreateDirectory(_unpackedFolder);
            }

            foreach (var file in updateInfo.Files)
            {
                var path = Path.Combine(_updateFolder, file.Name);
                if (updateUrl.HasValue())
                {
                    await Download(updateUrl!, file.Name, path);
                }
                else if (file.FileContent != null)
                {
                    File.WriteAllBytes(path, file.FileContent);
                    // Cleared once written, so the descriptor saved below does not carry the
                    // package bytes. GetLatestVersion reads them back from disk.
                    file.FileContent = null;
                }
            }

            // Written before unpacking, so a saved version can sit beside an empty Unpacked
            // folder. In that case IsUnpackedFolderEmpty is true and ExecuteAsync downloads again.
            File.WriteAllText(_updateInfoFile, updateInfo.ToJson());

            foreach (var file in updateInfo.Files)
            {
                Unpack(Path.Combine(_updateFolder, file.Name), Path.Combine(_unpackedFolder, file.Type.ToString()));
            }
        }

        /// <summary>
        /// Skips any path containing a double quote, because each path is wrapped in double quotes
        /// on the 7za command line. x extracts with full paths, -o sets the output folder and -aoa
        /// overwrites existing files without asking.
        /// </summary>
        private void Unpack(string archiveFilePath, string targetDirectory)
        {
            if (archiveFilePath.Contains('"') || targetDirectory.Contains('"'))
            {
                return;
            }

            CmdHelper.RunCmd($@"7za x ""{archiveFilePath}"" -o""{targetDirectory}"" -aoa", out var output, true);
        }

        /// <summary>
        /// Returns the descriptor only when its version is newer than CurrentVersion. A failed
        /// request gives a null string, which makes deserialization or the Version access throw;
        /// the catch turns that, and any parse error, into null.
        /// </summary>
        private async Task<UpdateInfo?> GetUpdateInfo(string baseUrl)
        {
            try
            {
                var response = await GetUpdateInfo(baseUrl, "lanvovio-lpfr-update-info.json");
                var info = JsonConvert.DeserializeObject<UpdateInfo>(response);
                if (IsVersionNewer(info!.Version, CurrentVersion))
                {
                    return info;
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error checking if new version is available.");
            }

            return null;
        }

        /// <summary>
        /// Resolves method as a relative URI against baseUrl and returns the body only for a
        /// success status. Other statuses and exceptions give null.
        /// </summary>
        private async Task<string?> GetUpdateInfo(string baseUrl, string method)
        {
            try
            {
                using var httpClient = new HttpClient();
                httpClient.BaseAddress = new Uri(baseUrl);
                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("*/*"));
                var httpResponse = await httpClient.GetAsync(method);
                var responseString = await httpResponse.Content.ReadAsStringAsync();
                if (httpResponse.IsSuccessStatusCode)
                {
                    return responseString;
                }
            }
            catch (Exception ex)
            {
                _logger.LogError($"Error calling get version : {baseUrl}{method}{Environment.NewLine}{ex}");
            }

            return null;
        }

        /// <summary>
        /// Writes the response to fileName, replacing any existing file; the one-hour timeout
        /// allows long downloads. A non-success status throws from EnsureSuccessStatusCode and is
        /// logged and rethrown like any other failure.
        /// </summary>
        private async Task Download(string baseUrl, string method, string fileName)
        {
            try
            {
                using var httpClient = new HttpClient
                {
                    Timeout = TimeSpan.FromHours(1),
                };
                httpClient.BaseAddress = new Uri(baseUrl);
                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("*/*"));
                var httpResponse = await httpClient.GetAsync(method);
                httpResponse.EnsureSuccessStatusCode();
                using var contentStream = await httpResponse.Content.ReadAsStreamAsync();
                using var fileStream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None, 8192, true);
                await contentStream.CopyToAsync(fileStream);
            }
            catch (Exception ex)
            {
                _logger.LogError($"Error downloading update package: {baseUrl}{method}{Environment.NewLine}{ex}");
                // no update info is saved and no update announced for a package that is not there
                throw;
            }
        }

        /// <summary>
        /// Returns false while no app package for this OS bitness is unpacked, even if
        /// update-info.json names a newer version. Otherwise it compares the saved version with the
        /// caller's.
        /// </summary>
        public bool IsNewVersionAvailable(string currentVersion)
        {
            if (IsUnpackedFolderEmpty())
            {
                return false;
            }

            var latestVersion = GetLastDownloadedUpdateInfo()?.Version;
            return IsVersionNewer(latestVersion, currentVersion);
        }

        /// <summary>
        /// Looks only at the top-level files of Unpacked/AppX64 or Unpacked/AppX86. These folder
        /// names match UpdateInfoFileType values because SaveUpdateInfo unpacks into folders named
        /// by Type.ToString().
        /// </summary>
        private bool IsUnpackedFolderEmpty()
        {
            var packagePath = Path.Combine(_unpackedFolder, Environment.Is64BitOperatingSystem ? "AppX64" : "AppX86");
            if (!Directory.Exists(packagePath) || Directory.GetFiles(packagePath).Length == 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns null when update-info.json is missing or cannot be read or parsed; a read or
        /// parse error is logged.
        /// </summary>
        private UpdateInfo? GetLastDownloadedUpdateInfo()
        {
            try
            {
                if (File.Exists(_updateInfoFile))
                {
                    return JsonConvert.DeserializeObject<UpdateInfo>(File.ReadAllText(_updateInfoFile));
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error getting last downloaded update info.");
            }

            return null;
        }

        /// <summary>
        /// Returns the saved descriptor when its version is newer than currentVersion, with the x64
        /// or x86 package bytes loaded into that file's FileContent. This matches what
        /// SaveUpdateInfo writes to disk when called without a URL. The info is returned even when
        /// no file of that type is listed. More than one such file, or a missing package file, is
        /// logged and gives null.
        /// </summary>
        public UpdateInfo? GetLatestVersion(bool x64, string currentVersion)
        {
            UpdateInfo? ret = null;
            try
            {
                if (File.Exists(_updateInfoFile))
                {
                    var latestVersionInfo = JsonConvert.DeserializeObject<UpdateInfo>(File.ReadAllText(_updateInfoFile));
                    if (IsVersionNewer(latestVersionInfo?.Version, currentVersion))
                    {
                        var latestVersionFile = latestVersionInfo.Files.SingleOrDefault(x => x.Type == (x64 ? UpdateInfoFileType.AppX64 : UpdateInfoFileType.AppX86))!;
                        if (latestVersionFile != null)
                        {
                            latestVersionFile.FileContent = File.ReadAllBytes(Path.Combine(_updateFolder, latestVersionFile.Name));
                        }

                        ret = latestVersionInfo;
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error checking if new version is available");
            }

            return ret;
        }

        /// <summary>
        /// Splits both strings on dots and compares the parts left to right, deciding at the first
        /// part that differs. Equal versions, or a null or blank string on either side, give false.
        /// For example, 1.10.2 against 1.9.18 differs first at the second part, and 10 &gt; 9, so
        /// it is newer despite 2 &lt; 18 later. The loop runs over the parts of latest, so current
        /// must have at least as many.
        /// </summary>
        private bool IsVersionNewer(string? latest, string? current)
        {
            List<int>? latestDigits = null;
            List<int>? currentDigits = null;

            if (!string.IsNullOrWhiteSpace(latest))
            {
                latestDigits = latest.Split('.').Select(x => Convert.ToInt32(x)).ToList();
            }

            if (!string.IsNullOrWhiteSpace(current))
            {
                currentDigits = current.Split('.').Select(x => Convert.ToInt32(x)).ToList();
            }

            if (latestDigits != null && currentDigits != null)
            {
                for (var i = 0; i < latestDigits.Count; i++)
                {
                    if (latestDigits[i] != currentDigits[i])
                    {
                        return latestDigits[i] > currentDigits[i];
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Runs the .sql scripts unpacked from the DB package when the saved update is newer than
        /// CurrentVersion. Only scripts whose file name sorts after the newest DeployScripts entry
        /// are run, compared without case. With 005.sql recorded last and 004.sql, 005.sql and
        /// 006.sql unpacked, only 006.sql runs. A failing script stops the rest, leaves the earlier
        /// ones applied, is logged and returns false. Having nothing to apply still returns true.
        /// </summary>
        public bool RunDBUpdate()
        {
            try
            {
                var info = GetLastDownloadedUpdateInfo();
                if (IsVersionNewer(info?.Version, CurrentVersion))
                {
                    var dbFile = info!.Files.SingleOrDefault(x => x.Type == UpdateInfoFileType.DB)!;
                    if (dbFile != null)
                    {
                        var unpackedPath = Path.Combine(_unpackedFolder, dbFile.Type.ToString());
                        if (Directory.Exists(unpackedPath))
                        {
                            var scriptFiles = Directory.GetFiles(unpackedPath, "*.sql");
                            if (scriptFiles != null && scriptFiles.Any())
                            {
                                using var scope = _scopeFactory.CreateScope();
                                //DB script db context
                                var db = scope.ServiceProvider.GetRequiredService<SqliteDbContext>();
                                var lastExecutedScript = db.DeployScripts.OrderByDescending(x => x.TimeCreated).ThenByDescending(x => x.FileName).FirstOrDefault()?.FileName;
                                if (lastExecutedScript.HasValue())
                                {
                                    scriptFiles = scriptFiles.Where(x => string.Compare(new FileInfo(x).Name, lastExecutedScript, true) > 0).ToArray();
                                }

                                if (scriptFiles.Any())
                                {
                                    foreach (var scriptFile in scriptFiles.OrderBy(x => x))
                                    {
                                        var scriptContent = File.ReadAllText(scriptFile);
                                        db.Database.ExecuteSqlRaw(scriptContent);
                                    }

                                    db.SaveChanges();
                                }
                            }
                        }
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error applying deploy scripts!");
            }

            return false;
        }

        /// <summary>
        /// Starts the updater for the saved app package of this OS bitness when its version is
        /// newer than CurrentVersion. An AldeViaUpdater.exe in the package first replaces the one
        /// in the application folder; if the package has none, the existing copy is started. The
        /// updater receives the unpacked folder, the application folder and the executable name.
        /// The method returns true without waiting for the process.
        /// </summary>
        public bool RunAppUpdate()
        {
            try
            {
                var info = GetLastDownloadedUpdateInfo();
                if (IsVersionNewer(info?.Version, CurrentVersion))
                {
                    var appFile = info!.Files.SingleOrDefault(x => x.Type == (Environment.Is64BitOperatingSystem ? UpdateInfoFileType.AppX64 : UpdateInfoFileType.AppX86))!;
                    if (appFile != null)
                    {
                        var unpackedPath = Path.Combine(_unpackedFolder, appFile.Type.ToString());
                        if (Directory.Exists(unpackedPath))
                        {
                            //app update
                            var updaterSrc = $@"{unpackedPath}\AldeViaUpdater.exe";
                            var updaterDst = $@"{_appFolder}\AldeViaUpdater.exe";
                            if (File.Exists(updaterSrc))
                            {
                                File.Move(updaterSrc, updaterDst, true);
                            }

                            var p = new ProcessStartInfo(updaterDst) { Verb = "runas" };
                            p.ArgumentList.Add(unpackedPath);
                            p.ArgumentList.Add(_appFolder);
                            p.ArgumentList.Add("AldeVia.exe");
                            Process.Start(p);
                        }
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error applying app update!");
            }

            return false;
        }
    }
}
