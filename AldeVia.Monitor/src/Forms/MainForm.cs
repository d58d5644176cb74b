/*
 * Acts as the desktop monitor for a local fiscal service. It keeps a SignalR connection to the
 * service's message hub and turns each pushed MessageType into screen state: colours, texts and
 * which buttons are enabled. Audit and command messages go to a separate status line that clears
 * itself after a delay. It also reads and writes service settings through the web API, runs
 * command files, and saves audit packages to a chosen folder or a newly inserted removable drive.
 * The window hides to the tray instead of closing once the app is configured.
 */
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using AldeVia.Models;
using AldeVia.Models.EF;
using AldeVia.Models.Helpers;
using AldeVia.Models.Response;
using AldeVia.Models.TaxCore;
using AldeVia.Monitor.Helpers;
using AldeVia.Monitor.WebApi;
using AldeVia.Services;

namespace AldeVia.Monitor.Forms
{
    public partial class MainForm : BaseForm
    {
        /// <summary>
        /// Local web server host. It is stopped while the configuration dialogs run and again when
        /// the app exits from the tray menu.
        /// </summary>
        private readonly WebServerHost _webServerHost;
        private readonly FormFactory _formFactory;
        /// <summary>
        /// Replaced by a new instance on every connect attempt, so any reference to it is only
        /// valid until the next reconnect.
        /// </summary>
        private HubConnection _hubConnection;
        /// <summary>
        /// Gates the five-second retry loop in ConnectToMessageHub. Init sets it to true and
        /// btnSettings_Click sets it to false, so a pending retry gives up while settings are being
        /// edited.
        /// </summary>
        private bool _tryConnectToHub;
        /// <summary>
        /// Source for the pending delayed clear of txtAuditStatus. It is cancelled whenever a newer
        /// audit message arrives.
        /// </summary>
        private CancellationTokenSource? _clearAuditStatusCancelationToken;
        /// <summary>
        /// Set while a drive-triggered local audit is being offered or run, so a second inserted
        /// drive cannot start another one at the same time.
        /// </summary>
        private bool _localAuditInProgress;

        /// <summary>
        /// The logger and web API service are handed to BaseForm, and the rest of this class uses
        /// them as _logger and _webApiLPFRService.
        /// </summary>
        public MainForm(ILogger<MainForm> logger, WebApiLPFRService webApiLPFRService, FormFactory formFactory, WebServerHost webServerHost) : base(logger, webApiLPFRService)
        {
            _formFactory = formFactory;
            _webServerHost = webServerHost;
            InitializeComponent();
        }

        private async void MainForm_Load(object sender, EventArgs e)
        {
            _logger.LogInformation("Application started");
            // Appends the running version to the caption that the designer set.
            Text = $"{Text} {AutoUpdaterService.CurrentVersion}";
            // Removes the email tab from the tab control. Its fields are still filled by
            // LoadSettings but cannot be reached by the user.
            tabControl1.TabPages.Remove(tabEmail);
            WindowState = FormWindowState.Normal;
            BringToFront();
            lblStatus.SetTextSafe("");
            ClearForm();

            // A configured install connects in the background so Load is not blocked. An
            // unconfigured one goes straight into the settings flow, which closes the form if
            // setup is not completed.
            if (MonitorSettings.Default.IsConfigured)
            {
                // The returned task is not awaited, so Init and the hub connection run on a thread
                // pool thread while Load continues.
                Task.Factory.StartNew(async () => { await Init(); });
            }
            else
            {
                btnSettings_Click(btnSettings, EventArgs.Empty);
            }

            // MonitorFlashDriveInserted loops until it throws, so this await keeps Load's async
            // method pending for the life of the form.
            await MonitorFlashDriveInserted();
        }

        /// <summary>
        /// Restarts monitoring after startup or after a successful configuration. Re-enabling
        /// _tryConnectToHub here undoes the false value set in btnSettings_Click.
        /// </summary>
        private async Task Init()
        {
            timCheckServiceRunning.Enabled = true;
            _tryConnectToHub = true;

            // Built from the same ServiceIp and ServicePort that ConnectToMessageHub uses for the
            // hub URL, so the displayed address matches the one being connected to.
            string serviceUrl = $"http://{MonitorSettings.Default.ServiceIp}:{MonitorSettings.Default.ServicePort}";
            txtServiceUrl.SetTextSafe(serviceUrl);
            lblStatus.SetTextSafe("");

            await ConnectToMessageHub();
        }

        /// <summary>
        /// Each call first shows the unavailable state and disables both save buttons. On success,
        /// LoadSettings enables them again. On failure, a background countdown of 5 to 1 seconds
        /// runs, and then this method calls itself if _tryConnectToHub is still true, so failures
        /// keep retrying every five seconds or so.
        /// </summary>
        private async Task ConnectToMessageHub()
        {
            // A null type makes SetStatus paint the red unavailable state and disable the
            // operation buttons until the hub sends a real status.
            await SetStatus(null);
            txtStatusText.SetTextSafe("Повезивање са сервисом у току...");
            btnSaveEmailSettings.SetEnabledSafe(false);
            btnSaveServiceSettings.SetEnabledSafe(false);

            try
            {
                _logger.LogInformation("Trying to connect to signalr hub");
                lblStatus.SetTextSafe("Trying to connect to signalr hub");
                if (_hubConnection != null)
                {
                    // the previous connection is let go, so that its messages and its Closed reconnect stop
                    _hubConnection.Closed -= hubConnection_Closed;
                    await _hubConnection.DisposeAsync();
                }
                _hubConnection = new HubConnectionBuilder()
                                  .WithUrl($"http://{MonitorSettings.Default.ServiceIp}:{MonitorSettings.Default.ServicePort}/LpfrMessageHub")
                                  .Build();

                _hubConnection.Closed += hubConnection_Closed;
                // The hub calls ReceiveMessage with a MessageType and a string payload. Both go
                // unchanged to SetStatus via HandleLpfrHubMessage.
                _hubConnection.On<MessageType, string>("ReceiveMessage", HandleLpfrHubMessage);
                await _hubConnection.StartAsync();                

                // Settings are loaded only after the hub starts, so the save buttons stay disabled
                // whenever no connection exists.
                LoadSettings();
                lblStatus.SetTextSafe("Signalr hub connected");
            }
            catch (Exception e)
            {
                _logger.LogWarning(e, "Unable to connect to signalr hub");
                await SetStatus(null);
                // The countdown runs on a pool thread, so the catch block returns at once while
                // the retry happens in the background.
                await Task.Run(async () =>
                {
                    for (int i = 5; i > 0; i--)
                    {
                        lblStatus.SetTextSafe($"Unable to connect to signalr hub, retry in {i} sec");
                        await Task.Delay(1000);
                    };
                    
                    lblStatus.SetTextSafe("");
                    if (_tryConnectToHub)
                    {
                        await ConnectToMessageHub();
                    }
                });
            }
        }

        /// <summary>
        /// Resets the form to a neutral look before any status is known. Unlike SetStatus(null), it
        /// leaves the operation buttons as they are.
        /// </summary>
        private void ClearForm()
        {
            this.SetBackColorSafe(SystemColors.Control);
            txtStatusText.SetTextSafe(string.Empty);
            btnEnterPin.SetEnabledSafe(false);
            lblStatus.SetForeColorSafe(Color.Firebrick);
            txtDetails.SetTextSafe(string.Empty);
        }

        /// <summary>
        /// Fires when an established connection drops. It reconnects through the same path, which
        /// disposes this connection and builds a new one.
        /// </summary>
        private async Task hubConnection_Closed(Exception arg)
        {
            await ConnectToMessageHub();
        }

        /// <summary>
        /// Runs on the SignalR callback thread, not the UI thread.
        /// </summary>
        private async void HandleLpfrHubMessage(MessageType type, string data)
        {
            await SetStatus(type, data);
        }

        private async void btnDownloadAuditPackages_Click(object sender, EventArgs e)
        {
            // The status call supplies the device Uid, which StartLocalAudit needs to find the
            // commands file. It also stops the flow before the folder dialog if the service cannot
            // be reached.
            var statusResponse = await _webApiLPFRService.GetStatus();
            if (!statusResponse.Success)
            {
                ShowError(statusResponse.Error);
                return;
            }

            FolderBrowserDialog fbd = new FolderBrowserDialog();
            fbd.Description = "Изаберите директоријум за снимање аудит пакета";
            fbd.UseDescriptionForTitle = true;

            if (fbd.ShowDialog() != DialogResult.OK) return;

            await StartLocalAudit(fbd.SelectedPath, statusResponse.Data.Uid);
        }

        /// <summary>
        /// Runs any pending command file first, then fetches the local audit and writes it under a
        /// subfolder named after the Uid. Each package is announced on the hub as AuditInProgress
        /// before it is written. For example, three packages produce three AuditInProgress messages
        /// and, in finally, one AuditCompleted.
        /// </summary>
        private async Task StartLocalAudit(string targetDirectory, string uid)
        {
            bool auditStarted = false;
            try
            {
                // The pattern is the exact name '<uid>.commands' with no wildcard, searched only
                // in the top level of the chosen folder. Its results file is written beside it by
                // ExecuteCommands.
                var commandFiles = Directory.GetFiles(targetDirectory, uid + ".commands");

                foreach (var commandFile in commandFiles)
                {
                    await ExecuteCommands(commandFile);
                }

                // Save *.arp file
                var getLocalAuditResponse = await _webApiLPFRService.GetLocalAudit();
                if (!getLocalAuditResponse.Success)
                {
                    ShowError(getLocalAuditResponse.Error);
                    return;
                }

                // Nothing is written when AuditPackages is null, and that case falls through to
                // the 'no packages' message below.
                if (getLocalAuditResponse.Data?.AuditPackages != null)
                {
                    targetDirectory = Path.Combine(targetDirectory, getLocalAuditResponse.Data.Uid);
                    if (!Directory.Exists(targetDirectory))
                    {
                        Directory.CreateDirectory(targetDirectory);
                    }

                    if (getLocalAuditResponse.Data.Arp != null)
                    {
                        File.WriteAllText(Path.Combine(targetDirectory, getLocalAuditResponse.Data.Uid + ".arp"), getLocalAuditResponse.Data.Poa.ToJson());
                    }

                    foreach (var auditPackage in getLocalAuditResponse.Data.AuditPackages)
                    {
                        await _hubConnection.SendAsync("SendMessage", MessageType.AuditInProgress, auditPackage.Name);
                        // Set only after the first announcement is sent, so AuditCompleted is
                        // broadcast only when at least one AuditInProgress went out.
                        auditStarted = true;
                        lblStatus.SetTextSafe($"Снимање '{auditPackage.Name}'");
                        File.WriteAllText(Path.Combine(targetDirectory, auditPackage.Name), auditPackage.AuditPackage.ToJson());
                    }
                }

                // When Data is null, the lifted comparison is false, so a missing payload also
                // shows the 'no packages' message.
                if (getLocalAuditResponse.Data?.AuditPackages.Count > 0)
                {
                    ShowInfo($"Успешно је снимљено {getLocalAuditResponse.Data?.AuditPackages.Count} аудит пакета.");
                }
                else
                {
                    ShowInfo($"Не постоје пакети за аудит");
                }
            }
            catch (Exception e)
            {
                // Any failure, including file IO or hub send errors, is logged and shown as one
                // generic message. The finally block still reports completion if packages were
                // already announced.
                _logger.LogError(e, "Error during local audit.");
                ShowError($"Грешка приликом преузимања аудит пакета.");
            }
            finally
            {
                if (auditStarted)
                {
                    await _hubConnection.SendAsync("SendMessage", MessageType.AuditCompleted, "");
                }
            }
        }

        /// <summary>
        /// Runs a user-picked commands file through ExecuteCommands. btnInitialize_Click does the
        /// same.
        /// </summary>
        private async void btnExecuteCommand_Click(object sender, EventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "Tax Core команде (*.commands)|*.commands";
            openFileDialog.Multiselect = false;
            if (openFileDialog.ShowDialog() != DialogResult.OK) return;

            await ExecuteCommands(openFileDialog.FileName);
        }

        private async Task ExecuteCommands(string fileName)
        {
            FileInfo fileInfo = new FileInfo(fileName);

            var commands = JsonConvert.DeserializeObject<IEnumerable<Command>>(File.ReadAllText(fileName));
            // Deserialization returns null for a file whose JSON is the literal null. Malformed
            // JSON throws instead of reaching this check.
            if (commands == null)
            {
                ShowError($"Датотеке '{fileName}' није валиднa за извршење команди на ЛПФР");
                return;
            }

            var commandResponse = await _webApiLPFRService.ExecuteCommands(commands);
            if (!commandResponse.Success)
            {
                ShowError(commandResponse.Error);
                return;
            }

            var resultsDirectory = fileInfo.Directory.FullName;
            if (!Directory.Exists(resultsDirectory))
            {
                Directory.CreateDirectory(resultsDirectory);
            }

            var outputFile = Path.Combine(resultsDirectory, commandResponse.Data.Uid + ".results");
            File.WriteAllText(outputFile, commandResponse.Data.CommandExecutions.ToJson());

            ShowInfo($"Резултати извршења команди су снимљени у датотеку '{outputFile}'");
        }

        /// <summary>
        /// Stops hub retries, the timer and the web server before showing the dialogs, so nothing
        /// talks to the service while it is being reconfigured. A new install is sent to
        /// RunWebServerForm and an existing one to ConnectToLpfrForm. Only an OK from that second
        /// dialog counts as a change.
        /// </summary>
        private async void btnSettings_Click(object sender, EventArgs e)
        {
            bool configurationChanged = false;
            timCheckServiceRunning.Enabled = false;
            _tryConnectToHub = false;

            _webServerHost.Stop();
            var configurationForm = _formFactory.Create<ConfigurationForm>();

            if (configurationForm.ShowDialog() == DialogResult.OK)
            {
                if (configurationForm.NewInstall)
                {
                    if (_formFactory.Create<RunWebServerForm>().ShowDialog() == DialogResult.OK)
                    {
                        configurationChanged = true;
                    }
                }
                else
                {
                    if (_formFactory.Create<ConnectToLpfrForm>().ShowDialog() == DialogResult.OK)
                    {
                        configurationChanged = true;
                    }
                }
            }

            // On a change the configured flag is saved and monitoring restarts. With no change, a
            // previously configured app just gets its web server back. A never-configured app then
            // closes, and FormClosing lets it go because IsConfigured is still false.
            if (configurationChanged)
            {
                MonitorSettings.Default.IsConfigured = true;
                MonitorSettings.Default.Save();
                await Init();
            }
            else if(MonitorSettings.Default.IsConfigured)
            {   
                _webServerHost.Start();
            }

            if (!MonitorSettings.Default.IsConfigured)
            {
                Close();
            }
        }

        /// <summary>
        /// A null messageType means 'service unavailable'. ApplicationUpdateAvailable only reveals
        /// the update icon and leaves everything else as it was. CommandInProgress and any type
        /// whose name starts with 'Audit' only update the audit line. Every other type rebuilds the
        /// whole status display from the defaults below.
        /// </summary>
        private async Task SetStatus(MessageType? messageType, string messageData = null)
        {
            if (messageType != null)
            {
                lblStatus.SetTextSafe($"Message received: '{messageType}' | {DateTime.Now.ToLongTimeString()}");
                
                if(messageType == MessageType.ApplicationUpdateAvailable)
                {
                    pctUpdateAvailable.SetVisibleSafe(true);
                    return;
                }

                // The prefix test is on the enum name, so any new MessageType named Audit... is
                // routed to SetAuditStatus without changes here.
                if (messageType == MessageType.CommandInProgress || messageType.ToString().StartsWith("Audit"))
                {
                    SetAuditStatus(messageType.Value, messageData);
                    return;
                }
            }

            // Defaults are disabled buttons, a neutral background and empty texts. A type not
            // listed in the switch ends up with exactly this state.
            Color backColor = SystemColors.Control;
            // This colour is applied to lblStatus, the small line under the tabs, not to
            // txtStatusText.
            Color statusTextColor = Color.Firebrick;
            string statusText = "";
            string details = "";
            bool pinButtonEnabled = false;
            bool operationButtonsEnabled = false;

            if (messageType != null)
            {
                lblStatus.SetTextSafe($"Message received: '{messageType}' | {DateTime.Now.ToLongTimeString()}");

                switch (messageType)
                {
                    case MessageType.AllOk:
                        {
                            statusText = "Сервис је активан";
                            // AllOk triggers an extra API call to fill the details box. If that
                            // call fails, the error text is shown instead, but the operation
                            // buttons are still enabled.
                            var statusResponse = await _webApiLPFRService.GetMonitorStatus();
                            if (statusResponse.Success)
                            {
                                var status = statusResponse.Data;
                                string licenseValidTo = "";

                                if (status.LicenseValidTo != null)
                                {
                                    licenseValidTo = status.LicenseValidTo.Value.ToString("dd.MM.yyyy.");
                                }

                                details = $@"
Компанија: {status.Comapny}
ПИБ: {status.TaxNumber}
Локација: {status.Location}
Град: {status.City}
Адреса: {status.Address}
Општина: {status.District}

JИД: {status.Uid}
Сертификат важи до: {Extensions.ToPrintTime(status.CertificateValidTo)}
Серисјки број: {status.DeviceSerialNumber}
Tax Core API: {status.TaxCoreApi}

Произвођач: Lanvovio
Модел: AldeVia
Верзија софтвера: {AutoUpdaterService.CurrentVersion}
Лиценца важи до: {licenseValidTo}".Trim();
                            }
                            else
                            {
                                details = ErrorResponseHandler.Resolve(statusResponse.Error);
                            }

                            operationButtonsEnabled = true;
                            break;
                        }
                    // Both initialization states keep the operation buttons enabled, so a manual
                    // commands file can be run to initialize offline.
                    case MessageType.NotInitialized:
                        statusTextColor = Color.White;
                        backColor = Color.LightCoral;
                        statusText = "Сервис није иницијализован";
                        details = "Иницијализација је у току, молимо сачекајте...";
                        operationButtonsEnabled = true;
                        break;
                    case MessageType.InitializationFailed:
                        statusTextColor = Color.White;
                        backColor = Color.LightCoral;
                        statusText = "Сервис није иницијализован";
                        details = "Иницијализација није успела, проверите интернет конекцију...\r\n\r\nУколико немате интернет конекцију можете извршити ручну иницијализацију у делу \"Ручно извршавање команди\"";
                        operationButtonsEnabled = true;
                        break;
                    case MessageType.NoReaderFound:
                        statusTextColor = Color.White;
                        backColor = Color.LightCoral;
                        statusText = "Не постоји читач";
                        break;
                    case MessageType.NoCardFound:
                        statusTextColor = Color.White;
                        backColor = Color.LightCoral;
                        statusText = "Не постоји картица";
                        break;
                    case MessageType.CardIsInvalid:
                        statusTextColor = Color.White;
                        backColor = Color.LightCoral;
                        statusText = "Картица није валидна";
                        break;
                    // Only this state enables the PIN button. Every other status disables it
                    // again.
                    case MessageType.PinRequired:
                        backColor = Color.NavajoWhite;
                        statusText = "Морате унети ПИН";
                        pinButtonEnabled = true;
                        break;
                    default:
                        break;
                }
            }
            else
            {
                statusTextColor = Color.White;
                backColor = Color.LightCoral;
                statusText = $@"Сервис је недоступан!";
            }

            this.SetBackColorSafe(backColor);
            txtStatusText.SetTextSafe(statusText);
            btnEnterPin.SetEnabledSafe(pinButtonEnabled);
            lblStatus.SetForeColorSafe(statusTextColor);
            txtDetails.SetTextSafe(details);
            btnDownloadAuditPackages.SetEnabledSafe(operationButtonsEnabled);
            btnExecuteCommand.SetEnabledSafe(operationButtonsEnabled);
            btnInitialize.SetEnabledSafe(operationButtonsEnabled);
        }

        /// <summary>
        /// Shows the message for three seconds. Cancelling the previous clear first stops an older
        /// timer from wiping a newer text: a message at 0 s and another at 2 s leave the second one
        /// visible until 5 s, not 3 s.
        /// </summary>
        private void SetAuditStatus(MessageType messageType, string messageData)
        {
            string auditStatus = "";
            if (_clearAuditStatusCancelationToken != null)
            {
                _clearAuditStatusCancelationToken.Cancel();
            }

            switch (messageType)
            {
                case MessageType.CommandInProgress:
                    auditStatus = $"Извршавање команде у току {messageData}";
                    break;
                case MessageType.AuditStorageAlmostFull:
                    auditStatus = "Меморија за аудит је скоро пуна";
                    break;
                case MessageType.AuditStorageFull:
                    auditStatus = "Меморија за аудит је пуна";
                    break;
                case MessageType.AuditRequired:
                    auditStatus = $"Потребан је аудит";
                    break;
                case MessageType.AuditInProgress:
                    auditStatus = $"Аудит у току {messageData}"; // data: package name
                    break;
                case MessageType.AuditTimeForAudit:
                    auditStatus = $"Време је за аудит";
                    break;
                case MessageType.AuditCompleted:
                    auditStatus = $"Аудит је завршен";
                    break;
                // Types with no case here, such as AuditStorageFull's unlisted siblings, show an
                // empty line but still restart the clear timer.
                default:
                    break;
            }
            txtAuditStatus.SetTextSafe(auditStatus);
            _clearAuditStatusCancelationToken = new CancellationTokenSource();
            // OnlyOnRanToCompletion skips the clear when the delay was cancelled by a newer
            // message.
            Task.Delay(3000, _clearAuditStatusCancelationToken.Token)
                .ContinueWith(_ => txtAuditStatus.SetTextSafe(""), TaskContinuationOptions.OnlyOnRanToCompletion);
        }

        private void btnEnterPin_Click(object sender, EventArgs e)
        {
            _formFactory.Create<PinForm>().ShowDialog();
        }

        /// <summary>
        /// RestoreBounds is used when minimized or maximized, so the stored position and size are
        /// always those of the normal window.
        /// </summary>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Save form position and size
            if (WindowState == FormWindowState.Normal)
            {
                MonitorSettings.Default.MainFormLocation = Location;
                MonitorSettings.Default.MainFormSize = Size;
            }
            else
            {
                MonitorSettings.Default.MainFormLocation = RestoreBounds.Location;
                MonitorSettings.Default.MainFormSize = RestoreBounds.Size;
            }
            MonitorSettings.Default.Save();

            // a configured Monitor stays in the tray; one left unconfigured closes
            if (MonitorSettings.Default.IsConfigured)
            {
                // Cancelling turns Close into a minimize. MainForm_Resize then removes the taskbar
                // button, leaving only the tray icon. Environment.Exit in mnuClose_Click ends the
                // process without passing through this cancel.
                WindowState = FormWindowState.Minimized;
                e.Cancel = true;
            }
        }

        private async void btnInitialize_Click(object sender, EventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Filter = "Tax Core команде (*.commands)|*.commands";
            openFileDialog.Multiselect = false;
            if (openFileDialog.ShowDialog() != DialogResult.OK) return;

            await ExecuteCommands(openFileDialog.FileName);
        }

        private void timCheckServiceRunning_Tick(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Logs the exception and shows it to the user in full, including its stack trace from
        /// ToString.
        /// </summary>
        public void HandleGlobalException(ThreadExceptionEventArgs e)
        {
            _logger.LogError(e.Exception, "Global error in main appliction");
            ShowError($"Догодила се непредвиђена грешка у програму.{Environment.NewLine}{Environment.NewLine}{e.Exception}");
        }

        /// <summary>
        /// Runs on a pool thread without being awaited. Each setting is found by Id with
        /// SingleOrDefault, so a missing one leaves its box empty and a duplicate Id throws inside
        /// the task. The save buttons are enabled only when the fetch succeeds.
        /// </summary>
        private void LoadSettings()
        {
            Task.Factory.StartNew(async () =>
            {
                var response = await _webApiLPFRService.ApplicationSettings_Get();
                if (response.Success)
                {
                    var data = response.Data;
                    txtAuditFolder.SetTextSafe(data.SingleOrDefault(x => x.Id == ApplicationSettingsType.ESDC_RootFolder)?.Value);

                    // The port comes from local MonitorSettings, not from the service, and can be
                    // edited only when this app runs the web server.
                    txtServicePort.SetTextSafe(MonitorSettings.Default.ServicePort.ToString());
                    txtServicePort.SetEnabledSafe(MonitorSettings.Default.RunWebServer);

                    txtDeleteOldRequestsDays.SetTextSafe(data.SingleOrDefault(x => x.Id == ApplicationSettingsType.Cleanup_DeleteRequestOlderThanDays)?.Value);

                    txtEmailHost.SetTextSafe(data.SingleOrDefault(x => x.Id == ApplicationSettingsType.Email_Host)?.Value);
                    txtEmailPort.SetTextSafe(data.SingleOrDefault(x => x.Id == ApplicationSettingsType.Email_Port)?.Value);
                    txtEmailDisplayName.SetTextSafe(data.SingleOrDefault(x => x.Id == ApplicationSettingsType.Email_DisplayName)?.Value);
                    txtEmailFrom.SetTextSafe(data.SingleOrDefault(x => x.Id == ApplicationSettingsType.Email_From)?.Value);
                    txtEmailTo.SetTextSafe(data.SingleOrDefault(x => x.Id == ApplicationSettingsType.Email_To)?.Value);
                    txtEmailUsername.SetTextSafe(data.SingleOrDefault(x => x.Id == ApplicationSettingsType.Email_Username)?.Value);
                    txtEmailPassword.SetTextSafe(data.SingleOrDefault(x => x.Id == ApplicationSettingsType.Email_Password)?.Value);
                    btnSaveEmailSettings.SetEnabledSafe(true);
                    btnSaveServiceSettings.SetEnabledSafe(true);
                }
            });
        }

        /// <summary>
        /// Collects every problem before showing them together, so the user sees all missing fields
        /// at once. The port must parse as an int. int.TryParse accepts surrounding spaces, so '
        /// 587' is stored as '587'.
        /// </summary>
        private async void btnSaveEmailSettings_Click(object sender, EventArgs e)
        {
            List<string> errors = new List<string>();
            if (!txtEmailDisplayName.Text.HasValue()) { errors.Add($"Морате унети '{lblEmailDisplayName.Text}'"); }
            if (!txtEmailHost.Text.HasValue()) { errors.Add($"Морате унети '{lblEmailHost.Text}'"); }
            int emailPort;
            if (!int.TryParse(txtEmailPort.Text, out emailPort)) { errors.Add($"Неисправан '{lblEmailPort.Text}'"); }
            if (!txtEmailFrom.Text.HasValue()) { errors.Add($"Морате унети '{lblEmailFrom.Text}'"); }
            if (!txtEmailTo.Text.HasValue()) { errors.Add($"Морате унети '{lblEmailTo.Text}'"); }
            if (!txtEmailUsername.Text.HasValue()) { errors.Add($"Морате унети '{lblEmailUsername.Text}'"); }
            if (!txtEmailPassword.Text.HasValue()) { errors.Add($"Морате унети '{lblEmailPassword.Text}'"); }

            if (errors.Any())
            {
                ShowError(errors);
                return;
            }

            var settingsToUpdate = new List<ApplicationSettings>()
            {
                new ApplicationSettings(){Id = ApplicationSettingsType.Email_Host, Value = txtEmailHost.Text},
                new ApplicationSettings(){Id = ApplicationSettingsType.Email_Port, Value = emailPort.ToString()},
                new ApplicationSettings(){Id = ApplicationSettingsType.Email_DisplayName, Value = txtEmailDisplayName.Text},
                new ApplicationSettings(){Id = ApplicationSettingsType.Email_From, Value = txtEmailFrom.Text},
                new ApplicationSettings(){Id = ApplicationSettingsType.Email_To, Value = txtEmailTo.Text},
                new ApplicationSettings(){Id = ApplicationSettingsType.Email_Username, Value = txtEmailUsername.Text},
                new ApplicationSettings(){Id = ApplicationSettingsType.Email_Password, Value = txtEmailPassword.Text}
            };

            await SaveApplicationSettings(settingsToUpdate);
        }

        /// <summary>
        /// The audit folder must already exist, and a relative path is checked against the
        /// process's current directory. The retention days must be an int of at least 7: '6' is
        /// rejected and '7' accepted.
        /// </summary>
        private async void btnSaveServiceSettings_Click(object sender, EventArgs e)
        {
            List<string> errors = new List<string>();
            if (!Directory.Exists(txtAuditFolder.Text)) { errors.Add($"Директоријум '{lblAuditFolder.Text}' не постоји"); }
            int serviceNewPort;
            if (!int.TryParse(txtServicePort.Text, out serviceNewPort)) { errors.Add($"Неисправан '{lblServicePort.Text}'"); }
            int deleteProcessed;
            if (!int.TryParse(txtDeleteOldRequestsDays.Text, out deleteProcessed)) { errors.Add($"Неисправан '{lblDeleteOldRequestsDays.Text}'"); } else
            {
                if(deleteProcessed < 7) { errors.Add($"'{lblDeleteOldRequestsDays.Text}' не може бити мањи од 7."); }
            }

            if (errors.Any())
            {
                ShowError(errors);
                return;
            }

            // The port is not part of this list. It is saved only to local MonitorSettings below.
            var settingsToUpdate = new List<ApplicationSettings>()
            {
                new ApplicationSettings(){Id = ApplicationSettingsType.ESDC_RootFolder, Value = txtAuditFolder.Text},
                new ApplicationSettings(){Id = ApplicationSettingsType.Cleanup_DeleteRequestOlderThanDays, Value = deleteProcessed.ToString()}
            };

            if (!txtServicePort.ReadOnly)
            {
                MonitorSettings.Default.ServicePort = serviceNewPort;
                MonitorSettings.Default.Save();
            }

            await SaveApplicationSettings(settingsToUpdate);
        }

        /// <summary>
        /// Shared by both save buttons. It reports the service's own error text when the update
        /// fails.
        /// </summary>
        private async Task SaveApplicationSettings(List<ApplicationSettings> applicationSettings)
        {
            var updateResponse = await _webApiLPFRService.ApplicationSettings_Update(applicationSettings);
            if (updateResponse.Success)
            {
                ShowInfo("Успешно сачувано");
            }
            else
            {
                ShowError(updateResponse.Error);
            }
        }

        /// <summary>
        /// Stores the folder relative to the app's base directory when it lies inside it, and as an
        /// absolute path otherwise. With base C:\App\, picking C:\App\Audit gives 'Audit', while
        /// picking C:\Other gives '..\Other', which is replaced by 'C:\Other'. A folder on another
        /// drive comes back from GetRelativePath already absolute.
        /// </summary>
        private void btnSelectAuditFolder_Click(object sender, EventArgs e)
        {
            var currentFolder = txtAuditFolder.Text;
            var fullPath = currentFolder.HasValue() ? Path.GetFullPath(currentFolder) : "";
            var fbd = new FolderBrowserDialog() { SelectedPath = fullPath };

            var result = fbd.ShowDialog();
            if (result == DialogResult.OK)
            {
                string relativePath = Path.GetRelativePath(AppDomain.CurrentDomain.BaseDirectory, fbd.SelectedPath);
                if (relativePath.StartsWith(".."))
                {
                    relativePath = fbd.SelectedPath;
                }

                txtAuditFolder.Text = relativePath;
            }
        }

        /// <summary>
        /// Polls the removable drives once per second for the life of the form. A drive name not
        /// seen before may prompt for a local audit onto that drive. The prompt appears only when
        /// no such audit is running and the download button is enabled, that is, when the last
        /// status allowed operations. Any exception is logged and ends the loop.
        /// </summary>
        private async Task MonitorFlashDriveInserted()
        {
            try
            {
                var drivesInitial = DriveInfo.GetDrives().Where(x => x.DriveType == DriveType.Removable);

                while (true)
                {
                    await Task.Delay(1000);

                    var drivesCurrent = DriveInfo.GetDrives().Where(x => x.DriveType == DriveType.Removable);

                    if (drivesCurrent.Count() > drivesInitial.Count())
                    {
                        var driveLetter = drivesCurrent.Where(x => !drivesInitial.Any(i => i.Name == x.Name))
                                                        .FirstOrDefault()
                                                        ?.Name;
                        if(!string.IsNullOrWhiteSpace(driveLetter) && !_localAuditInProgress && btnDownloadAuditPackages.Enabled)
                        {
                            // Set before the status call and the question dialog, so another drive
                            // inserted while the dialog is open is ignored.
                            _localAuditInProgress = true;

                            var statusResponse = await _webApiLPFRService.GetStatus();
                            if(statusResponse.Success && ShowQuestion($"Детектован је убачени flash disk '{driveLetter}' да ли желите да покренете локално ишчитавање података?"))
                            {
                                // The drive root is used as the target folder, so '<uid>.commands'
                                // is looked up at the root of the drive.
                                await StartLocalAudit(driveLetter, statusResponse.Data.Uid);
                            }

                            _localAuditInProgress = false;
                        }
                    }

                    drivesInitial = drivesCurrent;
                }
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Unable to monitor new drives!");
            }
        }

        #region Tray event handlers

        /// <summary>
        /// Stops the web server only when this app hosts it. Environment.Exit ends the process
        /// directly, without FormClosing cancelling the close.
        /// </summary>
        private void mnuClose_Click(object sender, EventArgs e)
        {
            // Close application and tray icon
            if (MonitorSettings.Default.RunWebServer)
            {
                _webServerHost.Stop();
            }

            Environment.Exit(0);
        }

        private void notifyIcon1_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Only a left click restores the window. A right click opens the tray menu that the
        /// designer attached to the icon.
        /// </summary>
        private void notifyIcon1_MouseClick(object sender, MouseEventArgs e)
        {
            if(e.Button == MouseButtons.Left)
            {
                WindowState = FormWindowState.Normal;
            }
        }

        /// <summary>
        /// Hides the taskbar button while minimized, so a minimized window is reachable only from
        /// the tray.
        /// </summary>
        private void MainForm_Resize(object sender, EventArgs e)
        {
            ShowInTaskbar = WindowState != FormWindowState.Minimized;
        }

        #endregion

        private void btnAbout_Click(object sender, EventArgs e)
        {
            var about = new AboutForm();
            about.ShowDialog();
        }
    }
}
