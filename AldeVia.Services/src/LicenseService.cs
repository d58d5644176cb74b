/*
 * Reads the encrypted licence file beside the program and checks it against this device and the
 * card in the reader. A licence counts as valid only when the file exists, the card's certificate
 * can be read, the serial number and TIN match, and the licence has not expired.
 */
using Microsoft.Extensions.Logging;
using AldeVia.Models.EF;
using AldeVia.SecureElement;

namespace AldeVia.Services
{
    public class LicenseService
    {
        /// <summary>
        /// The licence, encrypted as License.Encrypt gives it, in a file beside the program.
        /// </summary>
        public static string LicenseFile => Path.Combine(AppContext.BaseDirectory, "AldeVia.License.txt");

        private readonly ILogger _logger;
        private readonly ApplicationSettingsService _applicationSettingsService;
        private readonly SEExportCertificateService _exportCertificateService;

        public LicenseService(ILogger<LicenseService> logger, ApplicationSettingsService applicationSettingsService, SEExportCertificateService exportCertificateService)
        {
            _logger = logger;
            _applicationSettingsService = applicationSettingsService;
            _exportCertificateService = exportCertificateService;
        }

        public License? GetLicense()
        {
            // Trim removes surrounding whitespace, such as a trailing newline, before decryption;
            // a missing file gives null.
            return File.Exists(LicenseFile) ? License.Decrypt(File.ReadAllText(LicenseFile).Trim()) : null;
        }

        /// <summary>
        /// Valid only for this device and the card's TIN, until its date.
        /// </summary>
        public async Task<bool> IsLicenseValid()
        {
            var license = GetLicense();
            if (license == null)
            {
                _logger.LogWarning("No valid licence found in " + LicenseFile);
                return false;
            }

            var certificateResponse = await _exportCertificateService.GetCertificateData();
            // GetDeviceSerialNumber creates a new random serial if none is stored, and a new
            // serial will not match an existing licence. ValidTo is compared with the local time.
            return certificateResponse.Success
                   && license.DeviceSeralNumber == _applicationSettingsService.GetDeviceSerialNumber()
                   && license.TaxNumber == certificateResponse.Data.Tin
                   && license.ValidTo > DateTime.Now;
        }
    }
}
