/*
 * Exposes one POST endpoint that hands a list of TaxCore commands to ExecuteCommandService and
 * maps its result to an HTTP response.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using AldeVia.Models.Response;
using AldeVia.Models.TaxCore;
using AldeVia.Services;

namespace AldeVia.Models.Controllers
{
    [ApiController]
    public class CommandsController : BaseController
    {
        private readonly ExecuteCommandService _executeCommandService;

        public CommandsController(ILogger<CommandsController> logger, ExecuteCommandService executeCommandService)
            : base(logger)
        {
            _executeCommandService = executeCommandService;
        }

        /// <summary>
        /// Executes TaxCore commands brought on a medium (a .commands file).
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> Post([FromBody] List<Command> commands)
        {
            try
            {
                _logger.LogInformation("Execute commands");
                var result = await _executeCommandService.Execute(commands);
                // A failed result goes back as 400 with the error it carries, and a successful one
                // as 200 with its data.
                return result.Success ? CreateOk(result.Data) : CreateBadRequest(result.Error);
            }
            catch (Exception exception)
            {
                _logger.LogError(exception, "Error executing commands");
                // Any exception becomes a 400 with a default ErrorResponse, so the caller never
                // sees the exception text and the details go only to the log.
                return CreateBadRequest(new ErrorResponse());
            }
        }
    }
}
