/*
 * Reports device state: whether a PIN or an audit is required, a date-time, the last invoice
 * number, version strings and device identity. It also carries the Mssc and Gsc lists, supported
 * languages, and the current and full tax rate groups. Most members are nullable, and ToString
 * drops null members and camelCases names through ToJson.
 */
using AldeVia.Models.EF;
using AldeVia.Models.Helpers;

namespace AldeVia.Models.Response
{
    public class StatusResponse
    {
        public bool IsPinRequired { get; set; }
        public bool AuditRequired { get; set; }
        public DateTime SdcDateTime { get; set; }
        public string? LastInvoiceNumber { get; set; }
        public string? ProtocolVersion { get; set; }
        public string? SecureElementVersion { get; set; }
        public string? HardwareVersion { get; set; }
        public string? SoftwareVersion { get; set; }
        public List<string>? Mssc { get; set; }
        public List<string>? Gsc { get; set; }
        public string? DeviceSerialNumber { get; set; }
        public string? Make { get; set; }
        public string? Model { get; set; }
        public List<string>? SupportedLanguages { get; set; }
        public string? Uid { get; set; }
        public string TaxCoreApi { get; set; }
        public TaxRateGroup? CurrentTaxRates { get; set; }
        public List<TaxRateGroup>? AllTaxRates { get; set; }
        public override string ToString() => this.ToJson();
    }
}
