/*
 * Exposes two endpoints over InvoiceService: POST fiscalizes an invoice request, and GET looks up
 * a signed invoice by its request id. Both follow the same steps: log, call the service, then
 * return 200 with the data on success or 400 with the service's error. Any exception is turned
 * into a 400 with a default ErrorResponse.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using AldeVia.Models.DTO;
using AldeVia.Models.Response;
using AldeVia.Services;

namespace AldeVia.Models.Controllers
{
    [ApiController]
    public class InvoicesController : BaseController
    {
        private readonly InvoiceService _invoiceService;

        public InvoicesController(ILogger<InvoicesController> logger, InvoiceService invoiceService)
            : base(logger)
        {
            _invoiceService = invoiceService;
        }

        /// <summary>
        /// Signs an invoice on the card and stores it.
        /// </summary>
        [HttpPost]
        public async Task<IActionResult> Post([FromBody] InvoiceRequestDTO invoiceRequest)
        {
            try
            {
                _logger.LogInformation("Create invoice: " + invoiceRequest);
                // A failure the service reports in its result goes back as 400 with that error,
                // and exceptions fall to the catch below.
                var result = await _invoiceService.Fiscalize(invoiceRequest);
                return result.Success ? CreateOk(result.Data) : CreateBadRequest(result.Error);
            }
            catch (Exception exception)
            {
                _logger.LogError(exception, "Error creating invoice");
                return CreateBadRequest(new ErrorResponse());
            }
        }

        /// <summary>
        /// Gets a signed invoice by the request id it was sent with.
        /// </summary>
        [HttpGet]
        [Route("{requestId}")]
        public async Task<IActionResult> Get(string requestId)
        {
            try
            {
                _logger.LogInformation("Get invoice " + requestId);
                // requestId comes from the route segment and is passed on as given, with no check
                // here.
                var result = await _invoiceService.Get(requestId);
                return result.Success ? CreateOk(result.Data) : CreateBadRequest(result.Error);
            }
            catch (Exception exception)
            {
                _logger.LogError(exception, "Error getting invoice");
                return CreateBadRequest(new ErrorResponse());
            }
        }
    }
}
