/*
 * Chooses how the service runs on this computer: either hosted in this process, or installed as
 * Windows services by InstallerForm. The OK button validates the ports and fields and collects
 * every error before showing any. It then shows the installer, or marks the service as hosted
 * here. On success it saves MonitorSettings pointing at localhost on the chosen port, repoints
 * WebApiLPFRService, starts WebServerHost when hosting here, and closes with OK. A cancelled
 * installer leaves every setting unchanged.
 */
using Microsoft.Extensions.Logging;
using AldeVia.Models.Helpers;
using AldeVia.Monitor.Helpers;
using AldeVia.Monitor.Models;
using AldeVia.Monitor.WebApi;

namespace AldeVia.Monitor.Forms
{
    /// <summary>
    /// Hosts the L-PFR service on this computer: in this process on the chosen port, or installed
    /// as Windows services by InstallerForm.
    /// </summary>
    public partial class RunWebServerForm : BaseForm
    {
        private readonly FormFactory _formFactory;
        private readonly WebServerHost _webServerHost;

        public RunWebServerForm(ILogger<RunWebServerForm> logger, WebApiLPFRService webApiLPFRService, FormFactory formFactory, WebServerHost webServerHost) : base(logger, webApiLPFRService)
        {
            _formFactory = formFactory;
            _webServerHost = webServerHost;
            InitializeComponent();
            txtPort.Text = MonitorSettings.Default.ServicePort.ToString();
            // The Auth port defaults to the port after the API port, for example 5000 and 5001.
            txtPort2.Text = (MonitorSettings.Default.ServicePort + 1).ToString();
            txtFolderPath.Text = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "Lanvovio", "LPFR");
            txtAccountUsername.Text = Environment.UserName;
            // The service fields start disabled to match the unchecked box.
            // chkInstallService_CheckedChanged keeps them in step afterwards.
            pnlService.Enabled = false;
        }

        private void chkInstallService_CheckedChanged(object sender, EventArgs e)
        {
            pnlService.Enabled = chkInstallService.Checked;
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            var errors = new List<string>();
            var settings = MonitorSettings.Default;
            // The port of this Monitor's own service may still be held while it stops: the in-process
            // host, or the installed service that the installer stops first.
            var ownPort = settings.RunWebServer || (chkInstallService.Checked && GetService("AldeVia Api") != null) ? settings.ServicePort : 0;
            // When the service is not installed, port2 stays 0, since no configuration uses it.
            int port2 = 0;

            // The port must parse and lie in 1 to 65535. A port equal to ownPort skips the in-use
            // check. For example, with ServicePort 5000 and RunWebServer true, choosing 5000 again
            // passes even though this process holds it. When ownPort is 0, it can never equal a
            // valid port.
            if (!int.TryParse(txtPort.Text, out var port) || port < 1 || port > 65535) { errors.Add($"Неисправан '{lblPort.Text}'"); }
            else if (port != ownPort && Utility.PortInUse(port)) { errors.Add($"Порт {port} је заузет"); }

            if (chkInstallService.Checked)
            {
                // The Auth port must differ from the API port. A busy Auth port is accepted only
                // when GetService finds "AldeVia Auth".
                if (!int.TryParse(txtPort2.Text, out port2) || port2 < 1 || port2 > 65535 || port2 == port) { errors.Add($"Неисправан '{lblPort2.Text}'"); }
                else if (Utility.PortInUse(port2) && GetService("AldeVia Auth") == null) { errors.Add($"Порт {port2} је заузет"); }
                if (!txtFolderPath.Text.HasValue()) { errors.Add($"Морате унети '{lblFolderPath.Text}'"); }
                if (!txtAccountUsername.Text.HasValue()) { errors.Add($"Морате унети '{lblAccountUsername.Text}'"); }
            }

            // On any error nothing is saved and the dialog stays open.
            if (errors.Any())
            {
                ShowError(errors);
                return;
            }

            if (chkInstallService.Checked)
            {
                var configuration = new ServiceInstallConfiguration { Port1 = port, Port2 = port2, FolderPath = txtFolderPath.Text, AccountUsername = txtAccountUsername.Text };
                using var installerForm = _formFactory.Create<InstallerForm>();
                // Any answer other than OK returns before the settings change.
                if (installerForm.ShowDialog(configuration) != DialogResult.OK)
                {
                    return;
                }

                settings.RunWebServer = false;
            }
            else
            {
                settings.RunWebServer = true;
            }

            // The settings are saved before SetBaseUrl and Start, so the Monitor's calls and the
            // hosted service use the new port. Program starts the host from these saved settings
            // at the next launch.
            settings.ServiceIp = "localhost";
            settings.ServicePort = port;
            settings.Save();
            _webApiLPFRService.SetBaseUrl(settings.ServiceIp, port);

            if (settings.RunWebServer)
            {
                _webServerHost.Start();
            }

            DialogResult = DialogResult.OK;
        }
    }
}
