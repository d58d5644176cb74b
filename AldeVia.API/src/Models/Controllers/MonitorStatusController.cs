/*
 * Serves GET api/v3/monitor-status by delegating to MonitorStatusService. It returns 200 with the
 * data on success and 400 with the service's error otherwise.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using AldeVia.Models.Response;
using AldeVia.Services;

namespace AldeVia.Models.Controllers
{
    [ApiController]
    [Route("api/v3/monitor-status")]
    public class MonitorStatusController : BaseController
    {
        private readonly MonitorStatusService _monitorStatusService;

        public MonitorStatusController(ILogger<MonitorStatusController> logger, MonitorStatusService monitorStatusService)
            : base(logger)
        {
            _monitorStatusService = monitorStatusService;
        }

        /// <summary>
        /// Gets what the Monitor shows of the card, the device and the licence.
        /// </summary>
        [HttpGet]
        public async Task<IActionResult> Get()
        {
            try
            {
                _logger.LogInformation("Get monitor status");
                // All of the status content comes from the service, and the controller adds
                // nothing to it.
                var result = await _monitorStatusService.Get();
                return result.Success ? CreateOk(result.Data) : CreateBadRequest(result.Error);
            }
            catch (Exception exception)
            {
                _logger.LogError(exception, "Error getting monitor status");
                // Exceptions are not rethrown: the client gets a 400 with a default ErrorResponse
                // and the cause is logged.
                return CreateBadRequest(new ErrorResponse());
            }
        }
    }
}
