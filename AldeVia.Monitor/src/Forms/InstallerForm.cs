/*
 * Installs and configures two Windows services from a 7z package, driven as one sequence that
 * starts when the form loads. ShowDialog(configuration) stores the folder, ports and account, and
 * the Load handler then runs Install, which calls each step in turn and stops at the first one
 * that returns false. Every step calls ShowProgress first, which moves the main progress bar one
 * notch and updates the status label. The download and copy helpers push progress back through the
 * events the constructor subscribes to.
 */
using Microsoft.Extensions.Logging;
using AldeVia.Models.EF;
using AldeVia.Models.Helpers;
using AldeVia.Monitor.Helpers;
using AldeVia.Monitor.Models;
using AldeVia.Monitor.WebApi;
using System;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace AldeVia.Monitor.Forms
{
    public partial class InstallerForm : BaseForm
    {
        /// <summary>
        /// Base address only; Download resolves the package file name against this host to build
        /// the full download URI.
        /// </summary>
        private readonly string _downloadUrl = "https://lpfr-installer.example";

        /// <summary>
        /// Chosen by OS bitness, so a 64-bit Windows gets the name ending in "-x64.7z" and a 32-bit
        /// one gets "-x86.7z"; the manual file dialog filters on this exact name too.
        /// </summary>
        private readonly string _packageName = $"aldevia-service-win-{(Environment.Is64BitOperatingSystem ? "x64" : "x86")}.7z";
        private readonly FormFactory _formFactory;
        private readonly HttpClientDownloadWithProgress _httpClientDownloadWithProgress;
        private readonly CopyFileService _copyFileService;

        /// <summary>
        /// Set only by the ShowDialog(configuration) overload, and every install step reads it, so
        /// the form must be opened through that overload.
        /// </summary>
        private ServiceInstallConfiguration _configuration;

        /// <summary>
        /// Per-run temp folder built in Download; _packageFilePath is either inside it or a file
        /// the user picked by hand.
        /// </summary>
        private string _downloadFolder;
        private string _packageFilePath;
        /// <summary>
        /// Starts at 1 because ShowProgress assigns before incrementing, so the first step shows 1
        /// out of the maximum.
        /// </summary>
        private int _progressCounter = 1;
        private const string _serviceAppSettingsFileName = "appsettings.json";

        public InstallerForm(ILogger<InstallerForm> logger, WebApiLPFRService webApiLPFRService, HttpClientDownloadWithProgress httpClientDownloadWithProgress, CopyFileService copyFileService, FormFactory formFactory) : base(logger, webApiLPFRService)
        {
            _copyFileService = copyFileService;
            // Handlers subscribed here write straight into the status label and progress bars.
            _copyFileService.ReportCopy += copyFileService_ReportCopy;
            _copyFileService.ErrorOccured += copyFileService_ErrorOccured;

            _httpClientDownloadWithProgress = httpClientDownloadWithProgress;
            _httpClientDownloadWithProgress.ProgressChanged += httpClientDownloadWithProgress_ProgressChanged;
            _formFactory = formFactory;
            InitializeComponent();
        }

        /// <summary>
        /// Puts the progress state back to its start after a failure, so the counter again begins
        /// at 1.
        /// </summary>
        private void ResetForm()
        {
            progressBar1.Value = 0;
            _progressCounter = 1;
            lblStatus.Text = string.Empty;
        }

        private void copyFileService_ErrorOccured(string details)
        {
            ShowError(details);

            ResetForm();
        }

        private void copyFileService_ReportCopy(string fileName)
        {
            lblStatus.Text = $"Копирање {fileName}%...";
        }

        /// <summary>
        /// A null percentage, which can occur when the total size is unknown, shows as blank text
        /// and moves the bar to 0; N0 rounds, so 42.7 is shown as "43". The secondary bar keeps its
        /// default maximum of 100.
        /// </summary>
        private void httpClientDownloadWithProgress_ProgressChanged(long? totalFileSize, long totalBytesDownloaded, double? progressPercentage)
        {
            lblStatus.Text = $"Преузимање инсталације {progressPercentage:N0}%...";
            progressBar2.Value = (int)(progressPercentage ?? 0);
        }

        /// <summary>
        /// Stores the configuration before base.ShowDialog, because showing the form raises Load,
        /// and Load starts the install right away.
        /// </summary>
        public DialogResult ShowDialog(ServiceInstallConfiguration configuration)
        {
            _configuration = configuration;

            return base.ShowDialog();
        }

        /// <summary>
        /// async void is required by the event signature; Install catches its own exceptions so
        /// none escape from here.
        /// </summary>
        private async void InstallerForm_Load(object sender, EventArgs e)
        {
            await Install();
        }

        private async Task Install()
        {
            try
            {
                // Fourteen matches the fourteen ShowProgress calls below, one per step, so the
                // counter runs 1..14 and the last step fills the bar.
                progressBar1.Maximum = 14;

                // Each step runs only if every earlier one succeeded; services are stopped before
                // extraction overwrites their folders and started only after install and
                // configuration.
                var success = await Download();
                if (success)
                    success = await StopWinService("AldeVia Api");
                if (success)
                    success = await StopWinService("AldeVia Auth");
                if (success)
                    success = await Unzip();
                if (success)
                    success = await SetFolderPermission();
                if (success)
                    success = await SetConfiguration("AldeVia Api", _configuration.Port1, "AldeVia.Data.dll");
                if (success)
                    success = await SetConfiguration("AldeVia Auth", _configuration.Port2);
                if (success)
                    success = await SetUserAccount();
                if (success)
                    success = await InstallService("AldeVia Api", ServiceInfo.DESCRIPTION, ServiceInfo.EXE);
                if (success)
                    success = await InstallService("AldeVia Auth", ServiceInfo.DESCRIPTION_TOKEN, ServiceInfo.EXE_TOKEN);
                if (success)
                    success = await StartWinService("AldeVia Api");
                if (success)
                    success = await StartWinService("AldeVia Auth");
                if (success)
                    success = await ConfigureFirewall();
                if (success)
                    success = await UpdateApplicationSettings();

                if (success)
                {
                    MonitorSettings.Default.ServiceIp = "localhost";
                    MonitorSettings.Default.ServicePort = _configuration.Port1;
                    MonitorSettings.Default.Save();
                    await CloseForm();
                }
                else
                {
                    // On a step failure the step has already shown its error; closing without
                    // setting DialogResult leaves the modal result as Cancel.
                    Close();
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error installing LPFR");
                ShowError(ex);

                ResetForm();
            }
        }

        private async Task<bool> Download()
        {
            var success = false;
            ShowProgress("Преузимање инсталације...");
            // Awaiting hands control back to the message loop so the new status text can paint
            // before the work that follows.
            await Task.Delay(100);
            try
            {
                progressBar2.Visible = true;
                var uri = new Uri(_downloadUrl);
                // If the host check fails, nothing is downloaded and the code falls through to the
                // manual-file prompt below.
                if (CheckInternetAvailable.IsAvailable(uri.Host))
                {
                    // Timestamp folder name, e.g. "20240101120000", gives each run its own empty
                    // folder under the temp path.
                    _downloadFolder = Path.Combine(Path.GetTempPath(), "Lanvovio", "LPFR", DateTime.Now.ToString("yyyyMMddHHmmss"));
                    Directory.CreateDirectory(_downloadFolder);
                    _packageFilePath = Path.Combine(_downloadFolder, _packageName);

                    // Because the base URI has no path, the relative package name resolves to the
                    // host root.
                    await _httpClientDownloadWithProgress.StartDownload(new Uri(uri, _packageName).ToString(), _packageFilePath);

                    success = true;
                }

            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error downloading AldeVia Service installer");
            }
            finally
            {
                progressBar2.Visible = false;
            }

            // Reached both when the host is unreachable and when the download throws; the user can
            // continue by picking the package file locally.
            if (!success)
            {
                var result = ShowWarning($"SСервер за инсталцију Valviro ЛПФР није доступан, проверите интернет конекцију.{Environment.NewLine}Инсталацију можете наставити тако што ћете изабрати ручно фајл.{Environment.NewLine}{Environment.NewLine}Да ли желите да наставите?");

                if (result)
                {
                    var openFileDialog = new OpenFileDialog();
                    openFileDialog.Filter = $"Lanvovio ЛПФР сервице инсталација|{_packageName}";

                    // Cancelling the dialog leaves success false, which stops the whole install.
                    if (openFileDialog.ShowDialog() == DialogResult.OK)
                    {
                        _packageFilePath = openFileDialog.FileName;
                        success = true;
                    }
                }
            }
            return success;
        }

        private async Task<bool> Unzip()
        {
            ShowProgress("Распакивање пакета...");
            await Task.Delay(100);
            // 7za "x" keeps the archive's folder structure, -o sets the target folder and -aoa
            // overwrites existing files without prompting.
            var success = CmdHelper.RunCmd($"7za x \"{_packageFilePath}\" -o\"{_configuration.FolderPath}\" -aoa", out var result, true);
            if (!success)
            {
                ShowError(result);
            }

            return success;
        }

        private async Task<bool> SetUserAccount()
        {
            ShowProgress("Постављање права за корисника...");
            await Task.Delay(1000);
            var success = false;
            var username = _configuration.AccountUsername;

            var attemps = 1;
            // Tries up to three times; each attempt creates and disposes its own LsaWrapper, and
            // every failure is logged with its attempt number.
            while (attemps <= 3 && !success)
            {
                try
                {
                    using var lsaWrapper = new LsaWrapper();
                    // Grants the configured account the Windows "log on as a service" right.
                    lsaWrapper.AddPrivileges(username, "SeServiceLogonRight");

                    success = true;
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, $"Error trying to set user '{username}' rights to logon as service, attempt: {attemps}");
                    attemps++;
                }
            }

            if (!success)
            {
                ShowError($"Грешка приликом додле права кориснику '{username}' да се логује као сервис");
            }

            return success;
        }

        private async Task<bool> SetConfiguration(string serviceName, int port, string dbName = null)
        {
            ShowProgress($"Подешавање конфигурације {serviceName}...");
            await Task.Delay(1000);

            // Each service has its own subfolder named after the service, holding its
            // appsettings.json.
            var appSettingsFilePath = Path.Combine(_configuration.FolderPath, serviceName, _serviceAppSettingsFileName);

            var appSettings = Newtonsoft.Json.JsonConvert.DeserializeObject<ServiceAppSettings>(await File.ReadAllTextAsync(appSettingsFilePath));
            appSettings.Urls = $"http://*:{port}";
            // Only the first service's call passes a database file name, so only that service gets
            // its connection string pointed at a file in its own folder.
            if (dbName.HasValue())
                appSettings.ConnectionStrings.AldeViaDatabase = $"FileName={Path.Combine(_configuration.FolderPath, serviceName, dbName)}";

            // The file is rewritten with whatever ServiceAppSettings.ToString produces.
            await File.WriteAllTextAsync(appSettingsFilePath, appSettings.ToString());

            return true;
        }

        private async Task<bool> InstallService(string name, string description, string exeName, string accountUsername = null, string accountPassword = null)
        {
            ShowProgress($"Инсталација  windows сервиса {name}...");
            await Task.Delay(1000);

            var success = false;

            var service = GetService(name);

            // An existing service with this name is left as it is and counts as success.
            if (service == null)
            {
                // sc needs the space after "binPath=" and "start="; delayed-auto starts the
                // service shortly after the other automatic services at boot.
                var cmd = $"sc create \"{name}\" binPath= \"{Path.Combine(_configuration.FolderPath, name, exeName)}\" start= delayed-auto";

                // Install calls this without an account, so both services are created without obj=
                // and run under sc's default account.
                if (accountUsername.HasValue() && accountPassword.HasValue())
                {
                    cmd += $" obj= \"{accountUsername}\" password= \"{accountPassword}\"  ";
                }

                success = CmdHelper.RunCmd(cmd, out var result, true);

                // The description is set only when the create succeeded; result then holds the
                // output of whichever command ran last.
                if (success && description.HasValue())
                {
                    success = CmdHelper.RunCmd($"sc description \"{name}\" \"{description}\"", out result, true);
                }
                if (!success)
                {
                    ShowError(result);
                }
            }
            else
            {
                success = true;
            }

            return success;
        }

        private async Task<bool> StartWinService(string name)
        {
            ShowProgress($"Стартовање windows сервиса {name}...");
            await Task.Delay(1000);

            // The result of starting is not checked; this step always reports success.
            this.StartService(name);

            return true;
        }

        private async Task<bool> StopWinService(string name)
        {
            ShowProgress($"Зауставњање windows сервиса {name}...");
            await Task.Delay(1000);

            this.StopService(name);

            return true;
        }

        private async Task<bool> ConfigureFirewall()
        {
            ShowProgress("Подешавање firewall-a...");
            await Task.Delay(1000);

            // Opens inbound TCP only on the first service's port; the second port gets no rule
            // here.
            var success = CmdHelper.RunCmd($"netsh advfirewall firewall add rule name=\"Allow {"AldeVia Api"}\" dir=in action=allow protocol=TCP localport={_configuration.Port1}", out var result, true);
            if (!success)
            {
                ShowError(result);
            }

            return success;
        }

        private async Task<bool> UpdateApplicationSettings()
        {
            ShowProgress("Снимање конфигурације сервиса...");
            await Task.Delay(1000);

            // The API client must target the new local service before the update call below is
            // sent to it.
            _webApiLPFRService.SetBaseUrl("localhost", _configuration.Port1);

            // An empty settings list is sent; the step's outcome is taken from the response's
            // Success flag.
            var applicationSettings = new System.Collections.Generic.List<ApplicationSettings>();

            var response = await _webApiLPFRService.ApplicationSettings_Update(applicationSettings);
            if (!response.Success)
            {
                ShowError(ErrorResponseHandler.Resolve(response.Error));
            }

            return response.Success;
        }

        private async Task<bool> SetFolderPermission()
        {
            ShowProgress($"Подешавање права...");
            await Task.Delay(1000);

            var path = Path.Combine(_configuration.FolderPath, "AldeVia Api", "License");
            var directoryInfo = new DirectoryInfo(path);
            if (!directoryInfo.Exists)
            {
                directoryInfo.Create();
            }
            // A new, empty security descriptor, so SetAccessControl below replaces the folder's
            // explicit rules with just these four.
            var directorySecurity = new System.Security.AccessControl.DirectorySecurity();
            var systemSid = new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.BuiltinSystemOperatorsSid, null);
            // Rules built without inheritance flags apply to the folder itself, not to files
            // created inside it.
            directorySecurity.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule(systemSid, System.Security.AccessControl.FileSystemRights.FullControl, System.Security.AccessControl.AccessControlType.Allow));
            var groupSid = new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.BuiltinAdministratorsSid, null);
            directorySecurity.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule(groupSid, System.Security.AccessControl.FileSystemRights.FullControl, System.Security.AccessControl.AccessControlType.Allow));
            var everyoneSid = new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.WorldSid, null);
            directorySecurity.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule(everyoneSid, System.Security.AccessControl.FileSystemRights.Modify, System.Security.AccessControl.AccessControlType.Allow));
            var authSid = new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.AuthenticatedUserSid, null);
            directorySecurity.AddAccessRule(new System.Security.AccessControl.FileSystemAccessRule(authSid, System.Security.AccessControl.FileSystemRights.FullControl, System.Security.AccessControl.AccessControlType.Allow));

            directoryInfo.SetAccessControl(directorySecurity);

            return true;
        }

        /// <summary>
        /// Shows the success text for one second before setting DialogResult, which closes the
        /// modal form.
        /// </summary>
        private async Task CloseForm()
        {
            lblStatus.Text = "Инсталација успешно завршена!";
            await Task.Delay(1000);
            DialogResult = DialogResult.OK;
        }

        private void ShowProgress(string message)
        {
            lblStatus.Text = message;
            // Post-increment: shows the current step number, then advances it for the next step.
            progressBar1.Value = _progressCounter++;
        }
    }
}
