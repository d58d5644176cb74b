/*
 * Exposes application settings over HTTP under api/v3/ApplicationSettings: it replaces a batch of
 * settings, reads one setting by type or all of them, and resets the device serial number. Each
 * action delegates to ApplicationSettingsService. On any exception an action logs it and answers
 * 400 with an empty ErrorResponse instead of letting the error escape. Successful results go
 * through CreateOk, which also logs the returned data.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using AldeVia.Models.EF;
using AldeVia.Models.Response;
using AldeVia.Services;

namespace AldeVia.Models.Controllers
{
    [ApiController]
    public class ApplicationSettingsController : BaseController
    {

        private readonly ApplicationSettingsService _applicationSettingsService;

        public ApplicationSettingsController(ILogger<ApplicationSettingsController> logger, ApplicationSettingsService applicationSettingsService)
            : base(logger)
        {
            _applicationSettingsService = applicationSettingsService;
        }

        /// <summary>
        /// Updates the application settings.
        /// </summary>
        /// <param name="applicationSettings">The new application settings.</param>
        [HttpPut]
        public IActionResult Put([FromBody] IEnumerable<ApplicationSettings> applicationSettings)
        {
            // The whole list is passed to the service in one call, and success returns true rather
            // than the stored settings.
            try
            {
                _logger.LogInformation("Update application settings");

                _applicationSettingsService.Update(applicationSettings);
                return CreateOk(true);
            }
            catch (Exception exception)
            {
                _logger.LogError(exception, "Error updating service settings");
                return CreateBadRequest(new ErrorResponse());
            }

        }

        /// <summary>
        /// Gets the application settings by type.
        /// </summary>
        /// <returns>The application setting of the given type.</returns>
        [HttpGet]
        [Route("{type}")]
        public IActionResult Get(ApplicationSettingsType type)
        {
            // The {type} route segment binds to ApplicationSettingsType by member name or number,
            // and the service is asked for the setting typed as string.
            try
            {
                _logger.LogInformation("Get application settings");
                var settings = _applicationSettingsService.Get<string>(type);

                return CreateOk(settings);
            }
            catch (Exception exception)
            {
                _logger.LogError(exception, "Error getting application settings");
                return CreateBadRequest(new ErrorResponse());
            }
        }

        /// <summary>
        /// Gets all the application settings.
        /// </summary>
        /// <returns>All the application settings.</returns>
        [HttpGet]
        public IActionResult Get()
        {
            // With no route segment this action answers a plain GET on the controller route, while
            // Get(type) takes a GET with one extra segment.
            try
            {
                _logger.LogInformation("Get application settings");
                var settings = _applicationSettingsService.GetAll();

                return CreateOk(settings);
            }
            catch (Exception exception)
            {
                _logger.LogError(exception, "Error getting application settings");
                return CreateBadRequest(new ErrorResponse());
            }
        }

        /// <summary>
        /// Reset device serial number.
        /// </summary>
        [HttpPut]
        [Route("reset-serial-number")]
        public IActionResult ResetDeviceSerialNumber()
        {
            // The two PUT actions can coexist because this one adds the reset-serial-number
            // segment; the reset takes no body and returns true on success.
            try
            {
                _logger.LogInformation("Reset device serial number");
                _applicationSettingsService.ResetDeviceSerialNumber();
                return CreateOk(true);
            }
            catch (Exception exception)
            {
                _logger.LogError(exception, "Error resetting device serial number");
                return CreateBadRequest(new ErrorResponse());
            }
        }
    }
}
