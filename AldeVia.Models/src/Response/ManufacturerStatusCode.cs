/*
 * Manufacturer status codes: 5000–5007 for certificate, licence, time, duplicate, reader, card and
 * PIN conditions, and 5100 for a server error.
 */
namespace AldeVia.Models.Response
{
    public enum ManufacturerStatusCode
    {
        CertificateExpired = 5000,
        LicenseExpired = 5001,
        SdcTimeIsWrong = 5002,
        InvoiceWasAlreadyProcessed = 5003,
        RequestWasAlreadyProcessed = 5004,
        NoReaderFound = 5005,
        CardIsInvalid = 5006,
        SePinExpired = 5007,

        ServerError = 5100,
    }
}
