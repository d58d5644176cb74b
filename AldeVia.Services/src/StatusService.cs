/*
 * Assembles the device status report. It gathers current errors from the secure element, the PIN
 * and audit state, the last invoice number, version strings, device identity and supported
 * languages. If the certificate can be read, it then adds the UID, API URL and the tax rates
 * stored for that secure element. A failed certificate read does not fail the response; those
 * fields are just left unset, and no errors are ever added to the returned response.
 */
using AldeVia.Models.EF;
using AldeVia.Models.Helpers;
using AldeVia.Models.Response;
using AldeVia.SecureElement;

namespace AldeVia.Services
{
    public class StatusService
    {
        private readonly PinService _pinService;
        private readonly SecureElementService _secureElementService;
        private readonly SEExportCertificateService _exportCertificateService;
        private readonly SEApiVersionService _apiVersionService;
        private readonly SEAmountStatusService _amountStatusService;
        private readonly InvoiceService _invoiceService;
        private readonly ApplicationSettingsService _applicationSettingsService;
        private readonly LanguageService _languageService;
        private readonly TaxRatesService _taxRatesService;

        public StatusService(PinService pinService, SecureElementService secureElementService, SEExportCertificateService exportCertificateService,
            SEApiVersionService apiVersionService, SEAmountStatusService amountStatusService, InvoiceService invoiceService,
            ApplicationSettingsService applicationSettingsService, LanguageService languageService, TaxRatesService taxRatesService)
        {
            _pinService = pinService;
            _secureElementService = secureElementService;
            _exportCertificateService = exportCertificateService;
            _apiVersionService = apiVersionService;
            _amountStatusService = amountStatusService;
            _invoiceService = invoiceService;
            _applicationSettingsService = applicationSettingsService;
            _languageService = languageService;
            _taxRatesService = taxRatesService;
        }

        public async Task<ServiceResponse<StatusResponse>> Get()
        {
            var gsc = new List<StatusCode>();
            var mssc = new List<ManufacturerStatusCode>();
            // GetCurrentErrors fills both lists in place, so they must exist before the call.
            await _secureElementService.GetCurrentErrors(gsc, mssc);

            // AuditRequired is false when the audit check gives no data. Gsc holds just the
            // AllIsGood code when no general error was reported, while Mssc may stay empty.
            // SdcDateTime is local time.
            var status = new StatusResponse
            {
                IsPinRequired = _pinService.IsPinRequired(out _),
                AuditRequired = (await _amountStatusService.IsAudtRequired()).Data?.IsAuditRequired ?? false,
                SdcDateTime = DateTime.Now,
                LastInvoiceNumber = _invoiceService.GetLastNumber(),
                ProtocolVersion = "3.0",
                SecureElementVersion = (await _apiVersionService.GetVersion()).Data,
                HardwareVersion = "1.0",
                SoftwareVersion = AutoUpdaterService.CurrentVersion,
                Gsc = (gsc.Any() ? gsc : new List<StatusCode> { StatusCode.AllIsGood }).Select(x => x.ToStingCode()).ToList(),
                Mssc = mssc.Select(x => x.ToStingCode()).ToList(),
                DeviceSerialNumber = _applicationSettingsService.GetDeviceSerialNumber(),
                Make = "AldeVia",
                Model = "AldeVia L-PFR",
                SupportedLanguages = _languageService.GetSupported(),
            };

            var certificateResponse = await _exportCertificateService.GetCertificateData();
            if (certificateResponse.Success)
            {
                // A successful certificate response is taken to carry Data.
                status.Uid = certificateResponse.Data.UID;
                status.TaxCoreApi = certificateResponse.Data.ApiUrl;

                // Tax rates are looked up by the database id of the secure element with this UID.
                // CurrentTaxRates is null when no group is valid yet.
                var secureElement = await _secureElementService.Get(status.Uid);
                status.CurrentTaxRates = _taxRatesService.FindActive(secureElement.Id, DateTime.Now);
                status.AllTaxRates = _taxRatesService.GetAll(secureElement.Id);
            }

            return new ServiceResponse<StatusResponse> { Data = status };
        }
    }
}
