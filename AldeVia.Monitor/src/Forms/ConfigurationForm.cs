using Microsoft.Extensions.Logging;
using AldeVia.Monitor.WebApi;

namespace AldeVia.Monitor.Forms
{
    /// <summary>
    /// First step of the connection settings: host the L-PFR service here, or connect to one.
    /// </summary>
    public partial class ConfigurationForm : BaseForm
    {
        public ConfigurationForm(ILogger<ConfigurationForm> logger, WebApiLPFRService webApiLPFRService) : base(logger, webApiLPFRService)
        {
            InitializeComponent();
            rbRunWebServer.Checked = MonitorSettings.Default.RunWebServer;
            rbConnectToLpfr.Checked = !MonitorSettings.Default.RunWebServer;
        }

        public bool NewInstall => rbRunWebServer.Checked;
    }
}
