/*
 * Resolves the secure element (card) the device currently reports, keeps a matching row in SQLite
 * and a cached copy in memory, and turns the card's state into status codes. The certificate
 * export service supplies the UID and API URL, and Get looks up or creates the row for that UID
 * under a lock shared by every instance. GetMessageType combines the card's verify result with the
 * PIN service and the stored row, and GetCurrentErrors maps that message to status codes.
 * GetEnvironmentParameters proceeds only when there are no such errors, then reads the stored
 * configuration JSON.
 */
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using AldeVia.Models.EF;
using AldeVia.Models.Helpers;
using AldeVia.Models.Response;
using AldeVia.SecureElement;
using AldeVia.SecureElement.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CacheKey = AldeVia.Models.EF.CacheKey;

namespace AldeVia.Services
{
    using SecureElement = AldeVia.Models.EF.SecureElement;

    public class SecureElementService
    {
        private readonly ILogger _logger;
        private readonly SqliteDbContext _context;
        private readonly SEExportCertificateService _secureElementExportCertificateService;
        private readonly IMemoryCache _memoryCacheService;
        private readonly PinService _pinService;
        private readonly SEVerifyCardService _secureElementVerifyCardService;

        /// <summary>
        /// The single cache entry, holding at most one element; Find treats a cached element whose
        /// Uid differs from the requested one as a miss.
        /// </summary>
        private readonly CacheKey _cacheKey = CacheKey.SecureElement;

        public SecureElementService(ILogger<SecureElementService> logger, IMemoryCache memoryCacheService, SEExportCertificateService secureElementExportCertificateService, SEVerifyCardService secureElementVerifyCardService, PinService pinService, SqliteDbContext context)
        {
            _logger = logger;
            _context = context;
            _memoryCacheService = memoryCacheService;
            _secureElementExportCertificateService = secureElementExportCertificateService;
            _pinService = pinService;
            _secureElementVerifyCardService = secureElementVerifyCardService;
        }

        /// <summary>
        /// Static, so this one-slot lock covers every instance of the service and every injected
        /// context, not just this object; Get releases it in finally so an exception in Find cannot
        /// leave it held.
        /// </summary>
        private static readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1);

        /// <summary>
        /// One caller at a time, so that concurrent first calls do not add the card twice.
        /// </summary>
        internal async Task<SecureElement> Get(string uid)
        {
            await _semaphore.WaitAsync();
            try
            {
                return await Find(uid);
            }
            finally
            {
                _semaphore.Release();
            }
        }

        /// <summary>
        /// Returns the cached element when its Uid matches, otherwise the stored row with that Uid,
        /// otherwise a new row built from the exported certificate. When no row exists and the
        /// export fails, it returns null. Callers go through Get so the check-then-insert runs
        /// under the lock.
        /// </summary>
        private async Task<SecureElement> Find(string uid)
        {
            if (!_memoryCacheService.TryGetValue(_cacheKey, out SecureElement secureElement) || secureElement.Uid != uid)
            {
                // SingleOrDefault throws if more than one row has this Uid; serializing inserts
                // through Get keeps the count at one.
                secureElement = _context.SecureElements.Where(x => string.Compare(x.Uid, uid) == 0).SingleOrDefault();

                if (secureElement is null)
                {
                    var serviceResponse = await _secureElementExportCertificateService.GetCertificateData();
                    if (serviceResponse.Success)
                    {
                        // A new card starts with InitializedInt 0 and takes its API URL from the
                        // certificate.
                        secureElement = new SecureElement
                        {
                            Uid = uid,
                            InitializedInt = 0,
                            TaxCoreApi = serviceResponse.Data.ApiUrl
                        };
                        _context.SecureElements.Add(secureElement);
                        // Saved before caching, so the cached object carries any key the database
                        // assigned on save.
                        _context.SaveChanges();
                        
                        _memoryCacheService.Set(_cacheKey, secureElement);
                    }
                }
            }

            return secureElement;
        }

        /// <summary>
        /// Each step runs only while response.Success is still true, so the first failure stops the
        /// chain and is the one reported: card errors first, then the certificate export. Data
        /// stays null when the stored TaxCoreConfiguration is empty. Any exception, including a
        /// JSON parse failure, is logged and reported as ServerError with an empty message.
        /// </summary>
        public async Task<ServiceResponse<EnvironmentParameters>> GetEnvironmentParameters()
        {
            var response = new ServiceResponse<EnvironmentParameters>();
            try
            {
                var errors = await GetCurrentErrors();
                if (errors.Any())
                {
                    response.AddError(errors);
                }

                string uid = null;
                if (response.Success)
                {
                    var certificateResponse = await _secureElementExportCertificateService.GetCertificateData();
                    if (!certificateResponse.Success)
                    {
                        response.AddError(certificateResponse.Error);
                    }
                    else
                    {
                        uid = certificateResponse.Data.UID;
                    }
                }

                if (response.Success)
                {
                    // uid has been assigned here, since reaching this point requires the
                    // certificate export above to succeed.
                    var secureElement = await Get(uid);

                    if (secureElement.TaxCoreConfiguration.HasValue())
                    {
                        response.Data = Newtonsoft.Json.JsonConvert.DeserializeObject<EnvironmentParameters>(secureElement.TaxCoreConfiguration);
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Unable to deserialize environment parameters");
                response.AddError(ManufacturerStatusCode.ServerError, "");
            }

            return response;
        }

        /// <summary>
        /// Flattens both code lists to strings via ToStingCode, with general StatusCode entries
        /// first and ManufacturerStatusCode entries after them. An empty list is what lets
        /// GetEnvironmentParameters go on.
        /// </summary>
        public async Task<List<string>> GetCurrentErrors()
        {
            var gsc = new List<StatusCode>();
            var mssc = new List<ManufacturerStatusCode>();
            await GetCurrentErrors(gsc, mssc);

            var errors = new List<string>();
            errors.AddRange(gsc.Select(x => x.ToStingCode()));
            errors.AddRange(mssc.Select(x => x.ToStingCode()));

            return errors;
        }

        /// <summary>
        /// Adds at most one code per call, to one of the two caller-supplied lists, chosen by the
        /// message type; the lists are appended to, not cleared.
        /// </summary>
        internal async Task GetCurrentErrors(List<StatusCode> gsc, List<ManufacturerStatusCode> mssc)
        {
            var messageType = await GetMessageType();
            switch (messageType)
            {
                case MessageType.NotInitialized:
                    gsc.Add(StatusCode.LPFRNotConfigured);
                    break;
                case MessageType.CardIsInvalid:
                    mssc.Add(ManufacturerStatusCode.CardIsInvalid);
                    break;
                case MessageType.AuditStorageFull:
                    gsc.Add(StatusCode.SecurityElementIsLocked);
                    break;

                case MessageType.SePinExpired:
                    mssc.Add(ManufacturerStatusCode.SePinExpired);
                    break;

                case MessageType.PinRequired:
                    gsc.Add(StatusCode.YouMustEnterPin);
                    break;
                // For any other message, including AllOk, a PIN still pending in the PIN service
                // yields YouMustEnterPin; otherwise no code is added.
                default:
                    if (_pinService.IsPinRequired(out _))
                    {
                        gsc.Add(StatusCode.YouMustEnterPin);
                    }
                    break;
            }
        }

        /// <summary>
        /// The card may report PinRequired even after the PIN service already holds a PIN. In that
        /// case the stored row decides the result: AllOk if it is Initialized, NotInitialized if
        /// not. For example, Verify gives PinRequired, IsPinRequired is false, the export succeeds
        /// and the row is not initialized, so the result is NotInitialized and GetCurrentErrors
        /// adds LPFRNotConfigured. If a PIN is still needed or the export fails, the card's own
        /// message is returned unchanged.
        /// </summary>
        public async Task<MessageType> GetMessageType()
        {
            var response = await _secureElementVerifyCardService.Verify();
            if (response.MessageType == MessageType.PinRequired)
            {
                if (!_pinService.IsPinRequired(out _))
                {
                    var certificateResponse = await _secureElementExportCertificateService.GetCertificateData();
                    if (certificateResponse.Success)
                    {
                        var secureElement = await Get(certificateResponse.Data.UID);
                        if (secureElement.Initialized)
                        {
                            return MessageType.AllOk;
                        }
                        else
                        {
                            return MessageType.NotInitialized;
                        }
                    }
                }
            }

            return response.MessageType;
        }
    }
}
