/*
 * Lists command execution results under a Uid. The list starts empty rather than null.
 */
using AldeVia.Models.TaxCore;

namespace AldeVia.Models.Response
{
    public class LocalCommandExecutionResponse
    {
        public string Uid { get; set; }
        public List<CommandExecutionResult> CommandExecutions { get; set; } = new List<CommandExecutionResult>();
    }
}
