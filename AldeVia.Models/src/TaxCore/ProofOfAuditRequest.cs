/*
 * Holds an audit request payload string with unsigned 64-bit Sum and Limit values.
 */
namespace AldeVia.Models.TaxCore
{
    public class ProofOfAuditRequest
    {
        public string? AuditRequestPayload { get; set; }
        public ulong Sum { get; set; }
        public ulong Limit { get; set; }
    }
}
