/*
 * Records whether the command with CommandId succeeded and at what DateAndTime, printable as JSON.
 */
using AldeVia.Models.Helpers;

namespace AldeVia.Models.TaxCore
{
    public class CommandExecutionResult
    {
        public string? CommandId { get; set; }
        public bool Success { get; set; }
        public DateTime DateAndTime { get; set; }
        public override string ToString() => this.ToJson();
    }
}
