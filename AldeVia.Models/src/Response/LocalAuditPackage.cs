/*
 * Pairs a name with an AuditPackage; LocalAuditResponse holds a list of these.
 */
using AldeVia.Models.EF;

namespace AldeVia.Models.Response
{
    public class LocalAuditPackage
    {
        public string Name { get; set; }
        public AuditPackage AuditPackage { get; set; }
    }
}
