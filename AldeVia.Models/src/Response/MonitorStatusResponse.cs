/*
 * Carries a status snapshot: company, tax number and location details, Uid, TaxCoreApi, device
 * serial number and two validity ends. LicenseValidTo may be null, while CertificateValidTo always
 * holds a value.
 */
using AldeVia.Models.EF;

namespace AldeVia.Models.Response
{
    public class MonitorStatusResponse
    {
        public string Comapny { get; set; }
        public string TaxNumber { get; set; }
        public string Location { get; set; }
        public string City { get; set; }
        public string Address { get; set; }
        public string District { get; set; }
        public string Uid { get; set; }
        public string TaxCoreApi { get; set; }
        public string DeviceSerialNumber { get; set; }
        public DateTime? LicenseValidTo { get; set; }
        public DateTime CertificateValidTo { get; set; }

    }
}
