/*
 * Sends one stored audit package to TaxCore and, on success, marks it finished in the database
 * before running any commands TaxCore sent back. Failure leaves the package status unchanged and
 * returns TaxCore's error, so the next pass of AuditRequestPayloadService picks the package up
 * again.
 */
using Microsoft.Extensions.Logging;
using AldeVia.Models.EF;
using AldeVia.Models.Response;
using AldeVia.TaxCore;

namespace AldeVia.Services
{
    public class AuditPackageService
    {
        private readonly ILogger _logger;
        private readonly SqliteDbContext _context;
        private readonly TaxCoreSubmitAuditPackageService _submitAuditPackageService;
        private readonly ExecuteCommandService _executeCommandService;

        public AuditPackageService(ILogger<AuditPackageService> logger, SqliteDbContext context, TaxCoreSubmitAuditPackageService submitAuditPackageService,
            ExecuteCommandService executeCommandService)
        {
            _logger = logger;
            _context = context;
            _submitAuditPackageService = submitAuditPackageService;
            _executeCommandService = executeCommandService;
        }

        /// <summary>
        /// Submits the package to TaxCore, marks it delivered and runs the commands TaxCore returns.
        /// </summary>
        public async Task<ServiceResponse<bool>> SubmitAuditPackage(int id)
        {
            var response = new ServiceResponse<bool>();

            // Single throws when no package has this id; AuditRequestPayloadService passes ids it
            // has just read from this table.
            var auditPackage = _context.AuditPackages.Single(x => x.Id == id);
            var submitResponse = await _submitAuditPackageService.Submit(auditPackage);
            if (!submitResponse.Success)
            {
                _logger.LogError($"Audit package {id} not submitted: {submitResponse.Error}");
                response.AddError(submitResponse.Error!);
                return response;
            }

            // Both the integer column and the enum property are set, and the pending-package query
            // in AuditRequestPayloadService filters on the integer Status.
            auditPackage.Status = (int)AuditStatus.Finished;
            auditPackage.AuditStatus = AuditStatus.Finished;
            // The status is saved before the commands run, so a failure while executing commands
            // does not cause the package to be sent again.
            await _context.SaveChangesAsync();
            response.Data = true;

            if (submitResponse.Data?.Commands?.Any() == true)
            {
                await _executeCommandService.ExecuteAndReport(submitResponse.Data.Commands);
            }

            return response;
        }
    }
}
