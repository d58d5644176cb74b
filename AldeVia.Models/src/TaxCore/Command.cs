/*
 * Describes one command by its id, CommandsType, and optional payload and Uid. ToString returns
 * camelCase JSON without null members.
 */
using AldeVia.Models.Helpers;

namespace AldeVia.Models.TaxCore
{
    public class Command
    {
        public string CommandId { get; set; }
        public CommandsType Type { get; set; }
        public string? Payload { get; set; }
        public string? Uid { get; set; }
        public override string ToString() => this.ToJson();
    }
}
