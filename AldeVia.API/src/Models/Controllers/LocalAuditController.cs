/*
 * Serves GET api/v3/local-audit. It returns what InvoiceService.GetLocalAudit gathers as 200, or
 * 400 with the service's error.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using AldeVia.Models.Response;
using AldeVia.Services;

namespace AldeVia.Models.Controllers
{
    [ApiController]
    [Route("api/v3/local-audit")]
    public class LocalAuditController : BaseController
    {
        private readonly InvoiceService _invoiceService;

        public LocalAuditController(ILogger<LocalAuditController> logger, InvoiceService invoiceService)
            : base(logger)
        {
            _invoiceService = invoiceService;
        }

        /// <summary>
        /// Gets what a local audit carries away: the card's audit request and the audit packages not yet delivered.
        /// </summary>
        [HttpGet]
        public async Task<IActionResult> Get()
        {
            try
            {
                _logger.LogInformation("Get local audit");
                // Takes no input, so the whole result is built by the service.
                var result = await _invoiceService.GetLocalAudit();
                return result.Success ? CreateOk(result.Data) : CreateBadRequest(result.Error);
            }
            catch (Exception exception)
            {
                _logger.LogError(exception, "Error getting local audit");
                // An exception is logged with its stack and answered with a 400 carrying a default
                // ErrorResponse rather than a 500.
                return CreateBadRequest(new ErrorResponse());
            }
        }
    }
}
