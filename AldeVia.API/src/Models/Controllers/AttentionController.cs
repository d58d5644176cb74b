/*
 * Provides two GET endpoints, api/v3/Attention and api/v3/Attention/lanvovio, which log the call
 * and answer 200 with no body.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using AldeVia.Models.Response;

namespace AldeVia.Models.Controllers
{
    [ApiController]
    public class AttentionController : BaseController
    {
        public AttentionController(ILogger<AttentionController> logger)
            : base(logger)
        { }

        /// <summary>
        /// Gets the attention.
        /// </summary>
        [HttpGet]
        public IActionResult Get()
        {
            // Ok() is returned directly rather than through CreateOk, so no "Response OK" entry is
            // logged and the response has no content.
            try
            {
                _logger.LogInformation("Get attention");
                return Ok();
            }
            catch (Exception exception)
            {
                _logger.LogError(exception, "Error getting attention");
                return CreateBadRequest(new ErrorResponse());
            }
        }

        /// <summary>
        /// Gets the attention.
        /// </summary>
        [HttpGet]
        [Route("lanvovio")]
        public IActionResult GetLanvovio()
        {
            // Behaves like Get under the lanvovio sub-route; only the logged information message
            // differs.
            try
            {
                _logger.LogInformation("Get attention lanvovio");
                return Ok();
            }
            catch (Exception exception)
            {
                _logger.LogError(exception, "Error getting attention");
                return CreateBadRequest(new ErrorResponse());
            }
        }
    }
}
