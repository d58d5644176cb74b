/*
 * Sends a notice e-mail using SMTP settings read again from the application settings on every
 * call, with a translated subject and a translated body followed by the given text. A missing host
 * or recipient skips sending with a warning. Any failure, from settings conversion to SMTP
 * delivery, is logged and swallowed, so callers never see an exception.
 */
using System.Net;
using System.Net.Mail;
using Microsoft.Extensions.Logging;
using AldeVia.Models.EF;
using AldeVia.Models.Helpers;

namespace AldeVia.Services
{
    public class EmailSenderService
    {
        private readonly ILogger _logger;
        private readonly ApplicationSettingsService _applicationSettingsService;
        private readonly TranslationService _translationService;

        public EmailSenderService(ILogger<EmailSenderService> logger, ApplicationSettingsService applicationSettingsService, TranslationService translationService)
        {
            _logger = logger;
            _applicationSettingsService = applicationSettingsService;
            _translationService = translationService;
        }

        /// <summary>
        /// Mails the text through the Email_* settings; does nothing while Email_Host or Email_To is empty.
        /// </summary>
        public void SendEmail(string text)
        {
            try
            {
                var host = _applicationSettingsService.Get<string>(ApplicationSettingsType.Email_Host);
                var to = _applicationSettingsService.Get<string>(ApplicationSettingsType.Email_To);
                if (!host.HasValue() || !to.HasValue())
                {
                    _logger.LogWarning("E-mail not sent: Email_Host or Email_To is not set");
                    return;
                }

                // The port comes from Get<int>, so a missing Email_Port gives 0.
                using var client = new SmtpClient(host, _applicationSettingsService.Get<int>(ApplicationSettingsType.Email_Port));
                var username = _applicationSettingsService.Get<string>(ApplicationSettingsType.Email_Username);
                if (username.HasValue())
                {
                    // A username without a stored password passes a null password, the default
                    // from Get<string>.
                    client.Credentials = new NetworkCredential(username, _applicationSettingsService.Get<string>(ApplicationSettingsType.Email_Password));
                }

                // Email_From must be set: a missing value makes MailAddress throw, and the catch
                // below logs it. The display name may be null.
                var from = new MailAddress(_applicationSettingsService.Get<string>(ApplicationSettingsType.Email_From)!,
                    _applicationSettingsService.Get<string>(ApplicationSettingsType.Email_DisplayName));
                using var message = new MailMessage(from, new MailAddress(to))
                {
                    Subject = _translationService.Get(TranslationKey.EmailSubject),
                    Body = _translationService.Get(TranslationKey.EmailBody) + Environment.NewLine + Environment.NewLine + text
                };
                // Send is synchronous and blocks the calling thread until the SMTP exchange ends.
                client.Send(message);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Unable to send e-mail");
            }
        }
    }
}
