/*
 * Base class for the API controllers: it sets the api/v3/[controller] route, which subclasses
 * inherit unless they set their own, holds the shared logger, and offers helpers that log a
 * response before returning it.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using AldeVia.Models.Helpers;
using AldeVia.Models.Response;

namespace AldeVia.Models.Controllers
{
    [ApiController]
    [Route("api/v3/[controller]")]
    public abstract class BaseController : ControllerBase
    {
        protected readonly ILogger _logger;

        public BaseController(ILogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Both result helpers write the payload as JSON to the log, at Information level for 200
        /// and Warning level for 400.
        /// </summary>
        protected ObjectResult CreateOk<T>(T data)
        {
            _logger.LogInformation("Response OK: " + data.ToJson());
            return Ok(data);
        }

        protected ObjectResult CreateBadRequest(ErrorResponse errorResponse)
        {
            _logger.LogWarning("Response BadRequest: " + errorResponse.ToJson());
            return BadRequest(errorResponse);
        }

        protected string FormatStatusCode(StatusCode statusCode)
        {
            var jsonStatus = statusCode.ToStingCode();
            _logger.LogInformation("Response: " + jsonStatus);
            return jsonStatus;
        }

    }
}
