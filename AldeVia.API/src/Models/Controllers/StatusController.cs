/*
 * Serves a GET that returns StatusService's result: 200 with its data, or 400 with the error the
 * service reports.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using AldeVia.Models.Response;
using AldeVia.Services;

namespace AldeVia.Models.Controllers
{
    [ApiController]
    public class StatusController : BaseController
    {
        private readonly StatusService _statusService;

        public StatusController(ILogger<StatusController> logger, StatusService statusService)
            : base(logger)
        {
            _statusService = statusService;
        }

        /// <summary>
        /// Gets the status of the L-PFR.
        /// </summary>
        [HttpGet]
        public async Task<IActionResult> Get()
        {
            try
            {
                _logger.LogInformation("Get status");
                // Takes no parameters, so everything in the response comes from the service.
                var result = await _statusService.Get();
                return result.Success ? CreateOk(result.Data) : CreateBadRequest(result.Error);
            }
            catch (Exception exception)
            {
                _logger.LogError(exception, "Error getting status");
                // An unexpected exception is logged and becomes a 400 with a default
                // ErrorResponse, and the process keeps serving.
                return CreateBadRequest(new ErrorResponse());
            }
        }
    }
}
