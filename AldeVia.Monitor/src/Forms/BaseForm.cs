/*
 * Gives the Monitor forms message boxes that can be called from any thread, and a way to start or
 * stop an installed Windows service by name. Show moves onto the UI thread when needed.
 * StartService and StopService go through ChangeService, which finds the service with GetService
 * and does nothing when it is missing or already in the wanted state. Otherwise ChangeService
 * waits up to ServiceTimeout for the change. Failures are logged, not thrown.
 */
using System.ServiceProcess;
using Microsoft.Extensions.Logging;
using AldeVia.Models.Response;
using AldeVia.Monitor.Helpers;
using AldeVia.Monitor.WebApi;

namespace AldeVia.Monitor.Forms
{
    /// <summary>
    /// The Monitor forms' base: message boxes (shown on the form's own thread) and the Windows
    /// services that the installer stops and starts.
    /// </summary>
    public class BaseForm : Form
    {
        /// <summary>
        /// How long ChangeService waits for the requested state; past that, WaitForStatus throws
        /// and the failure is only logged.
        /// </summary>
        private static readonly TimeSpan ServiceTimeout = TimeSpan.FromSeconds(30);

        /// <summary>
        /// Stays null when the designer constructor is used, which is why the logging below uses
        /// the null-conditional operator.
        /// </summary>
        protected readonly ILogger _logger;
        protected readonly WebApiLPFRService _webApiLPFRService;

        /// <summary>For the designer.</summary>
        protected BaseForm()
        {
        }

        public BaseForm(ILogger logger, WebApiLPFRService webApiLPFRService)
        {
            _logger = logger;
            _webApiLPFRService = webApiLPFRService;
        }

        protected void ShowError(string message) => Show(message, "Грешка", MessageBoxButtons.OK, MessageBoxIcon.Error);

        protected void ShowError(Exception exception) => ShowError(exception.Message);

        /// <summary>
        /// A null ErrorResponse shows an empty error box rather than throwing.
        /// </summary>
        protected void ShowError(ErrorResponse errorResponse) => ShowError(errorResponse?.Resolve() ?? "");

        protected void ShowError(List<string> errors) => ShowError(string.Join(Environment.NewLine, errors));

        protected void ShowInfo(string message) => Show(message, "Информација", MessageBoxButtons.OK, MessageBoxIcon.Information);

        /// <summary>
        /// True only when the user picks Yes.
        /// </summary>
        protected bool ShowWarning(string message) => Show(message, "Упозорење", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes;

        protected bool ShowQuestion(string message) => Show(message, "Питање", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;

        private DialogResult Show(string message, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            if (InvokeRequired)
            {
                // Invoke blocks the calling thread until the box is closed on the UI thread, so
                // the caller still gets the user's answer.
                return Invoke(() => Show(message, caption, buttons, icon));
            }

            return MessageBox.Show(this, message, caption, buttons, icon);
        }

        /// <summary>
        /// The Windows service of that name, or null when it is not installed (or there are no
        /// Windows services here).
        /// </summary>
        protected ServiceController GetService(string name)
        {
            try
            {
                // Service names are matched case-insensitively, and when none match,
                // FirstOrDefault returns null.
                return ServiceController.GetServices().FirstOrDefault(s => string.Equals(s.ServiceName, name, StringComparison.OrdinalIgnoreCase));
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, $"Unable to read Windows service '{name}'");
                return null;
            }
        }

        protected void StartService(string name) => ChangeService(name, ServiceControllerStatus.Running);

        protected void StopService(string name) => ChangeService(name, ServiceControllerStatus.Stopped);

        private void ChangeService(string name, ServiceControllerStatus status)
        {
            try
            {
                // The using declaration disposes the controller on every path, including the early
                // return.
                using var service = GetService(name);
                if (service == null || service.Status == status)
                {
                    return;
                }

                if (status == ServiceControllerStatus.Running)
                {
                    service.Start();
                }
                else
                {
                    service.Stop();
                }

                service.WaitForStatus(status, ServiceTimeout);
            }
            catch (Exception ex)
            {
                _logger?.LogError(ex, $"Unable to set Windows service '{name}' to {status}");
            }
        }
    }
}
