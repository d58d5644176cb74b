/*
 * Builds the monitor's status view from the certificate data exported by the secure element. On
 * success it copies the business, location, UID and API URL fields into a MonitorStatusResponse,
 * along with the device serial number from the application settings and the licence end date. If
 * the certificate can't be read, the response carries only that error and no data.
 */
using AldeVia.Models.Response;
using AldeVia.SecureElement;

namespace AldeVia.Services
{
    public class MonitorStatusService
    {
        private readonly SEExportCertificateService _exportCertificateService;
        private readonly ApplicationSettingsService _applicationSettingsService;
        private readonly LicenseService _licenseService;

        public MonitorStatusService(SEExportCertificateService exportCertificateService, ApplicationSettingsService applicationSettingsService, LicenseService licenseService)
        {
            _exportCertificateService = exportCertificateService;
            _applicationSettingsService = applicationSettingsService;
            _licenseService = licenseService;
        }

        public async Task<ServiceResponse<MonitorStatusResponse>> Get()
        {
            var response = new ServiceResponse<MonitorStatusResponse>();

            var certificateResponse = await _exportCertificateService.GetCertificateData();
            // The certificate is required. Without it nothing is returned, not even the serial
            // number or the licence date.
            if (!certificateResponse.Success)
            {
                response.AddError(certificateResponse.Error!);
                return response;
            }

            var certificate = certificateResponse.Data!;
            // LicenseValidTo stays null when GetLicense gives no licence.
            response.Data = new MonitorStatusResponse
            {
                Comapny = certificate.BusinessName,
                TaxNumber = certificate.Tin,
                Location = certificate.LocationName,
                City = certificate.City,
                Address = certificate.Address,
                District = certificate.District,
                Uid = certificate.UID,
                TaxCoreApi = certificate.ApiUrl,
                DeviceSerialNumber = _applicationSettingsService.GetDeviceSerialNumber(),
                LicenseValidTo = _licenseService.GetLicense()?.ValidTo,
                CertificateValidTo = certificate.ExpirationDate
            };

            return response;
        }
    }
}
