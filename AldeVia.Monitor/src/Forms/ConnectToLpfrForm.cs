/*
 * Points the Monitor at an L-PFR service on another host. The OK handler checks the IP and port,
 * then probes the new address with a status request. Only on success does it save the address and
 * close the dialog; on failure it restores the saved address.
 */
using Microsoft.Extensions.Logging;
using AldeVia.Models.Helpers;
using AldeVia.Monitor.WebApi;

namespace AldeVia.Monitor.Forms
{
    /// <summary>
    /// Connects the Monitor to an L-PFR service that runs elsewhere; it is kept only when the
    /// service answers its status.
    /// </summary>
    public partial class ConnectToLpfrForm : BaseForm
    {
        public ConnectToLpfrForm(ILogger<ConnectToLpfrForm> logger, WebApiLPFRService webApiLPFRService) : base(logger, webApiLPFRService)
        {
            InitializeComponent();
            txtIp.Text = MonitorSettings.Default.ServiceIp;
            txtPort.Text = MonitorSettings.Default.ServicePort.ToString();
        }

        private async void btnOk_Click(object sender, EventArgs e)
        {
            var ip = txtIp.Text.Trim();
            var errors = new List<string>();
            if (!ip.HasValue()) { errors.Add($"Морате унети '{lblIp.Text}'"); }
            // The port must be an integer from 1 to 65535, so "0" or "70000" fails. All problems
            // are gathered and shown in one box.
            if (!int.TryParse(txtPort.Text, out var port) || port < 1 || port > 65535) { errors.Add($"Неисправан '{lblPort.Text}'"); }
            if (errors.Any())
            {
                ShowError(errors);
                return;
            }

            // Disabled during the await so that a second click cannot start another probe.
            btnOk.Enabled = false;
            UseWaitCursor = true;
            _webApiLPFRService.SetBaseUrl(ip, port);
            var response = await _webApiLPFRService.GetStatus();
            UseWaitCursor = false;
            btnOk.Enabled = true;

            if (!response.Success)
            {
                // Points the client back at the stored address, so a failed probe does not leave
                // it aimed at the new one.
                _webApiLPFRService.SetBaseUrl(MonitorSettings.Default.ServiceIp, MonitorSettings.Default.ServicePort);
                ShowError(response.Error);
                return;
            }

            MonitorSettings.Default.RunWebServer = false;
            MonitorSettings.Default.ServiceIp = ip;
            MonitorSettings.Default.ServicePort = port;
            MonitorSettings.Default.Save();
            DialogResult = DialogResult.OK;
        }
    }
}
