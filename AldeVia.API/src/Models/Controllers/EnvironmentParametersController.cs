/*
 * Returns the secure element's environment parameters at api/v3/environment-parameters; its own
 * Route attribute replaces the inherited api/v3/[controller] template. The controller maps the
 * service's success or error result to 200 or 400.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using AldeVia.Models.Response;
using AldeVia.Services;

namespace AldeVia.Models.Controllers
{

    /// <summary>
    /// Controller for message of environment parameters
    /// </summary>
    [ApiController]
    [Route("api/v3/environment-parameters")]
    public class EnvironmentParametersController : BaseController
    {
        private readonly SecureElementService _secureElementService;

        public EnvironmentParametersController(ILogger<EnvironmentParametersController> logger, SecureElementService secureElementService)
            : base(logger)
        {
            _secureElementService = secureElementService;
        }

        /// <summary>
        /// Return the environment parameter message.
        /// </summary>
        [HttpGet]
        public async Task<IActionResult> Get()
        {

            try
            {
                _logger.LogInformation("Get environment variables");
                // A failed call is reported through the result: Success chooses between 200 with
                // Data and 400 with the service's own Error object.
                var result = await _secureElementService.GetEnvironmentParameters();

                if (result.Success)
                {
                    return CreateOk(result.Data);
                }
                else
                {
                    return CreateBadRequest(result.Error);
                }
            }
            catch (Exception exception)
            {
                // An exception from the call gives 400 with a new, empty ErrorResponse, unlike the
                // failure the service reports above.
                _logger.LogError(exception, "Error getting environment parameters");
                return CreateBadRequest(new ErrorResponse());
            }
        }
    }
}
