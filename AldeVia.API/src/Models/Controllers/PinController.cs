/*
 * Checks a PIN on the secure element and, when it is correct, stores it in PinService and sends
 * every connected SignalR client the secure element's current message type. The PIN arrives as a
 * JSON string body and must parse as an integer before the card is asked.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.SignalR;
using Microsoft.Extensions.Logging;
using AldeVia.Models.Interfaces;
using AldeVia.Models.Response;
using AldeVia.SecureElement;
using AldeVia.Services;

namespace AldeVia.Models.Controllers
{
    [ApiController]
    public class PinController : BaseController
    {
        private readonly SEVerifyPinService _verifyPinService;
        private readonly PinService _pinService;
        private readonly SecureElementService _secureElementService;
        private readonly IHubContext<MessageHub, IMessageClient> _hub;

        public PinController(ILogger<PinController> logger, SEVerifyPinService verifyPinService, PinService pinService,
            SecureElementService secureElementService, IHubContext<MessageHub, IMessageClient> hub)
            : base(logger)
        {
            _verifyPinService = verifyPinService;
            _pinService = pinService;
            _secureElementService = secureElementService;
            _hub = hub;
        }

        /// <summary>
        /// Checks the PIN on the card and keeps it for signing: 0100 correct, 2100 wrong, 2110 card locked.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> Post([FromBody] string pin)
        {
            try
            {
                _logger.LogInformation("Verify PIN");
                // A body that is not an integer, such as "12a4", is answered with
                // FieldHasInvalidValue without touching the card.
                if (!int.TryParse(pin, out var pinValue))
                {
                    return CreateBadRequest(new ErrorResponse(AldeVia.Models.Response.StatusCode.FieldHasInvalidValue));
                }

                var result = await _verifyPinService.VerifyPin(pinValue);
                if (!result.Success)
                {
                    return CreateBadRequest(result.Error);
                }

                // Wrong-PIN and locked-card answers still count as a successful call. They reach
                // the client as 200 with their status code and do not call SetPin.
                if (result.Data == AldeVia.Models.Response.StatusCode.PinIsCorrect)
                {
                    // The PIN is stored before the broadcast, so it is already set by the time
                    // clients are notified.
                    _pinService.SetPin(pinValue);
                    await _hub.Clients.All.ReceiveMessage(await _secureElementService.GetMessageType(), null);
                }

                return Ok(FormatStatusCode(result.Data));
            }
            catch (Exception exception)
            {
                _logger.LogError(exception, "Error verifying PIN");
                return CreateBadRequest(new ErrorResponse());
            }
        }
    }
}
