/*
 * A plain data holder for a certificate: its subject, business and address fields, expiry date,
 * UID, TIN and API URL. It has no behaviour, and every property can be read and set.
 */
namespace AldeVia.SecureElement.Models
{
    public class CertificateData
    {
        public string SubjectName { get; set; }
        public string BusinessName { get; set; }
        public string LocationName { get; set; }
        public string City { get; set; }
        public string Address { get; set; }
        public string District { get; set; }
        public string UID { get; set; }
        public string State { get; set; }
        public string Country { get; set; }
        public DateTime ExpirationDate { get; set; }
        public string ApiUrl { get; set; }
        public string Tin { get; set; }
    }
}
