/*
 * Holds an integer status and an optional list of Command objects, printable as JSON.
 */
using AldeVia.Models.Helpers;

namespace AldeVia.Models.TaxCore
{
    public class AuditDataStatus
    {
        public int Status { get; set; }
        public List<Command>? Commands { get; set; }
        public override string ToString() => this.ToJson();
    }
}
