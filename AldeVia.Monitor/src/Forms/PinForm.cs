/*
 * Sends the typed PIN through WebApiLPFRService.EnterPin and reports the answer. Only a
 * PinIsCorrect answer closes the dialog with OK. A failed call or any other status keeps it open
 * for another try.
 */
using Microsoft.Extensions.Logging;
using AldeVia.Models.Response;
using AldeVia.Monitor.Helpers;
using AldeVia.Monitor.WebApi;

namespace AldeVia.Monitor.Forms
{
    /// <summary>
    /// Sends the card's PIN to the service, which checks it on the card.
    /// </summary>
    public partial class PinForm : BaseForm
    {
        public PinForm(ILogger<PinForm> logger, WebApiLPFRService webApiLPFRService) : base(logger, webApiLPFRService)
        {
            InitializeComponent();
        }

        private async void btnOk_Click(object sender, EventArgs e)
        {
            // The button stays disabled while the call is awaited, so a second click cannot send
            // the PIN twice. It is enabled again before any message is shown, whatever the answer.
            btnOk.Enabled = false;
            var response = await _webApiLPFRService.EnterPin(txtPin.Text);
            btnOk.Enabled = true;

            if (!response.Success)
            {
                ShowError(response.Error);
            }
            else if (response.Data == StatusCode.PinIsCorrect)
            {
                ShowInfo(response.Data.Translate());
                // Setting DialogResult on a modal form closes it and returns OK to the caller.
                DialogResult = DialogResult.OK;
            }
            else
            {
                ShowError(response.Data.Translate());
                // Selecting the rejected PIN lets the next typing replace it.
                txtPin.SelectAll();
            }
        }
    }
}
