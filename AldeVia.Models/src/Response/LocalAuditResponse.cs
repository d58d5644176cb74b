/*
 * Groups under one Uid a list of named audit packages, optional Arp bytes and an optional
 * ProofOfAuditRequest.
 */
using AldeVia.Models.TaxCore;

namespace AldeVia.Models.Response
{
    public class LocalAuditResponse
    {
        public string Uid { get; set; }
        public List<LocalAuditPackage> AuditPackages { get; set; }
        public byte[]? Arp { get; set; }
        public ProofOfAuditRequest? Poa { get; set; }
    }
}
