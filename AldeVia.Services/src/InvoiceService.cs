/*
 * Fiscalizes point-of-sale invoice requests. Fiscalize checks the device state and the request,
 * then computes tax amounts for each label and has the signing service sign the invoice. It then
 * builds a verification URL and a fixed-width text journal, encrypts an audit package, and saves
 * everything in one database transaction. After that it submits the audit package in the
 * background and can attach a QR code. The private steps take no invoice parameters: they share
 * instance fields that earlier steps fill, so they must run in the order Fiscalize uses. Get and
 * GetLastNumber read stored responses, CreateMissingAuditPackages reruns the audit-package step
 * for stored requests that lack one, and GetLocalAudit gathers data for a local audit.
 */
using System.Linq.Expressions;
using System.Security.Cryptography;
using System.Text;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using AldeVia.Models;
using AldeVia.Models.DTO;
using AldeVia.Models.EF;
using AldeVia.Models.Helpers;
using AldeVia.Models.Interfaces;
using AldeVia.Models.Response;
using AldeVia.Models.Settings;
using AldeVia.Models.TaxCore;
using AldeVia.SecureElement;
using AldeVia.SecureElement.Models;
using QRCoder;

namespace AldeVia.Services;

/// <summary>
/// Per-invoice state lives in instance fields rather than locals, so calls that fill those fields
/// must not overlap on one instance.
/// </summary>
public class InvoiceService
{
  private readonly ILogger _logger;
  private readonly SESignInvoiceService _signInvoiceService;
  private readonly SEExportCertificateService _exportCertificateService;
  private readonly SqliteDbContext _context;
  private readonly TranslationService _translationService;
  private readonly TaxRatesService _taxRatesService;
  private readonly ApplicationSettingsService _applicationSettingsService;
  private readonly PinService _pinService;
  private readonly EmailSenderService _emailSenderService;
  private readonly SettingsService _taxCoreSettingService;
  private readonly SEExportPublicKeyService _exportPublicKeyService;
  private readonly SEAuditService _secureElementAuditService;
  private readonly LicenseService _licenseService;
  private readonly SecureElementService _secureElementService;
  private readonly FileSystemService _fileSystemService;
  /// <summary>
  /// Used only by Fiscalize to open a new dependency-injection scope for the background audit
  /// submission, which resolves its own AuditPackageService there.
  /// </summary>
  private readonly IServiceScopeFactory _scopeFactory;

  //Pass to methods

  private string _nonFiscalText;
  /// <summary>
  /// Copied from the request only after validation passes. CreateInvoiceResponse stores it on the
  /// response, and Get later finds responses by this value.
  /// </summary>
  private string _requestId;
  /// <summary>
  /// The EF entity built from the request DTO. CreateMissingAuditPackages points it at each stored
  /// request in turn.
  /// </summary>
  private InvoiceRequest _invoiceRequest;
  /// <summary>
  /// Linked both ways to _invoiceRequest by CreateInvoiceResponse. The signing, URL, journal and
  /// audit steps all read it or write to it.
  /// </summary>
  private InvoiceResponse _invoiceResponse;
  /// <summary>
  /// Supplies the UID, the business identity printed on the response and the expiration date
  /// checked before the request is converted.
  /// </summary>
  private CertificateData _certificateData;
  /// <summary>
  /// Holds the package most recently built by CreateAuditPackage. Fiscalize reads its Id in the
  /// background task after the commit.
  /// </summary>
  private AuditPackage _auditPackage;
  /// <summary>
  /// Database record looked up by certificate UID. Its Id selects tax rates and tags the audit
  /// package, its VerificationUrl prefixes the verification code, and its Uid picks the audit
  /// folder.
  /// </summary>
  private Models.EF.SecureElement _secureElement;
  /// <summary>
  /// CreateAuditPackage treats the first 256 bytes as the RSA modulus and the next 3 as the
  /// exponent.
  /// </summary>
  private byte[] _publicKey;
  /// <summary>
  /// Filled through the out parameter of IsPinRequired and handed to the signing service with the
  /// invoice.
  /// </summary>
  private int _pin;

  /// <summary>
  /// Total characters per journal line. Fiscalize sets it to 40, and every padding and centering
  /// calculation in the journal methods depends on it.
  /// </summary>
  private int _journalLineWidth;
  /// <summary>
  /// Character position where the price column of the journal ends, measured from the line start.
  /// </summary>
  private int _column2TotalWidth;
  /// <summary>
  /// Character position where the quantity column of the journal ends. The total column always ends
  /// at _journalLineWidth.
  /// </summary>
  private int _column3TotalWidth;

  /// <summary>
  /// Only stores the injected services. The invoice fields stay unset until Fiscalize or
  /// CreateMissingAuditPackages fills them.
  /// </summary>
  public InvoiceService(ILogger<InvoiceService> logger,
                        SqliteDbContext context,
                        TranslationService translationService,
                        TaxRatesService taxRatesService,
                        ApplicationSettingsService applicationSettingsService,
                        PinService pinService,
                        SESignInvoiceService signInvoiceService,
                        SEExportCertificateService exportCertificateService,
                        EmailSenderService emailSenderService,
                        SettingsService taxCoreSettingService,
                        SEExportPublicKeyService exportPublicKeyService,
                        SEAuditService secureElementAuditService,
                        LicenseService licenseService,
                        SecureElementService secureElementService,
                        FileSystemService fileSystemService,
                        IServiceScopeFactory scopeFactory)
  {
    _logger = logger;
    _signInvoiceService = signInvoiceService;
    _exportCertificateService = exportCertificateService;
    _context = context;
    _translationService = translationService;
    _taxRatesService = taxRatesService;
    _applicationSettingsService = applicationSettingsService;
    _pinService = pinService;
    _emailSenderService = emailSenderService;
    _taxCoreSettingService = taxCoreSettingService;
    _exportPublicKeyService = exportPublicKeyService;
    _secureElementAuditService = secureElementAuditService;
    _licenseService = licenseService;
    _secureElementService = secureElementService;
    _fileSystemService = fileSystemService;
    _scopeFactory = scopeFactory;
  }

  /// <summary>
  /// Each step runs only while response.Success holds, so the first failure skips every later step
  /// and its error is what the caller gets back. Nothing is committed unless every step through
  /// SaveChangesAsync succeeds. On success Data is the new response, with a QR code unless the
  /// options turn it off.
  /// </summary>
  public async Task<ServiceResponse<InvoiceResponse>> Fiscalize(InvoiceRequestDTO invoiceRequestDTO)
  {
    _logger.LogInformation("Fiscalize invoice");

    ServiceResponse<InvoiceResponse> response = new ServiceResponse<Models.EF.InvoiceResponse>();

    // Becomes true only once both locks are held. The catch block emails the failure only then,
    // not when opening the transaction or taking a lock throws.
    var isTransationBegin = false;

    try
    {
      // If any step records an error, the scope is disposed without CommitAsync, so nothing
      // written inside it is kept.
      using (var transactionScope = await _context.Database.BeginTransactionAsync())
      {
        // The DbLockService lock is released in the finally block whether the steps succeed, fail
        // or throw.
        await DbLockService.Lock();
        await _applicationSettingsService.AcquireLock();

        isTransationBegin = true;

        // A failure here leaves _certificateData unset. Every later step is skipped, so none of
        // them dereferences it.
        var getCertificateResponse = await _exportCertificateService.GetCertificateData();
        if (getCertificateResponse.Success)
        {
          _certificateData = getCertificateResponse.Data;
        }
        else
        {
          response.AddError(getCertificateResponse.Error);
          _logger.LogError($"Unable to get certificate {getCertificateResponse.Error.ToJson()}");
        }

        //Get validated Secure Element from db
        if (response.Success)
        {
          _secureElement = await _secureElementService.Get(_certificateData.UID);
        }

        // Check SE Init
        if (response.Success && !_secureElement.Initialized)
        {
          response.SetGlobalError(Translate(TranslationKey.ErrorNotInitialized));
          response.AddError(StatusCode.LPFRNotConfigured, "");
        }

        // Check PIN etc.
        if (response.Success && _pinService.IsPinRequired(out _pin))
        {
          response.SetGlobalError(Translate(TranslationKey.ErrorPinIsRequired));
          response.AddError(StatusCode.YouMustEnterPin, "");
        }

        // Check if the license is valid
        if (response.Success && !await _licenseService.IsLicenseValid())
        {
          response.SetGlobalError(Translate(TranslationKey.ErrorLicenseExpired));
          response.AddError(ManufacturerStatusCode.LicenseExpired, "");
        }

        // Validate invoice request fields
        if (response.Success)
        {
          // Validate queries the last stored response and checks labels against _secureElement, so
          // it has to run after the secure element is loaded.
          Validate(invoiceRequestDTO, response);
        }

        if (response.Success)
        {
          _requestId = invoiceRequestDTO.RequestId;
          _nonFiscalText = invoiceRequestDTO.NonFiscalText;
        }

        // Compared against UTC, so the expiration date is treated as a UTC value.
        if (response.Success && _certificateData.ExpirationDate < DateTime.UtcNow)
        {
          response.AddError(ManufacturerStatusCode.CertificateExpired, "");
          response.SetGlobalError(Translate(TranslationKey.ErrorCertificateExpired));
        }

        // convert the invoice request into an invoice request EF
        if (response.Success)
        {
          // The journal width is fixed at 40 here, which makes GenerateJournal choose column ends
          // of 13 and 25.
          _invoiceRequest = new InvoiceRequest(invoiceRequestDTO);
          _journalLineWidth = 40;
        }

        // Get public key
        if (response.Success)
        {
          // The public key is needed only by CreateAuditPackage, but fetching it early stops the
          // flow before any signing when it is unavailable.
          var getPublicKeyServiceResponse = await _exportPublicKeyService.Get();
          if (getPublicKeyServiceResponse.Success)
          {
            _publicKey = getPublicKeyServiceResponse.Data;
          }
          else
          {
            response.AddError(getPublicKeyServiceResponse.Error);
            _logger.LogError($"Unable to get public key {getPublicKeyServiceResponse.Error.ToJson()}");
          }
        }

        // Create the invoice response
        if (response.Success)
        {
          // Must run before SignInvoice, because signing writes the counters and invoice number
          // into the _invoiceResponse created here.
          CreateInvoiceResponse();
        }

        //sign invoice request
        if (response.Success)
        {
          // The signing service records its errors directly in response, which is how a signing
          // failure stops the remaining steps.
          await SignInvoice(response);
        }

        //generate verification url
        if (response.Success)
        {
          // Reads the counters, encrypted internal data and signature that signing put on the
          // response.
          GenerateVerificationUrl();
        }

        //generate journal
        if (response.Success)
        {
          // Needs InvoiceNumber and InvoiceCounter from SignInvoice and TaxItems from
          // CreateInvoiceResponse. It catches its own exceptions, so a broken journal never fails
          // the invoice.
          GenerateJournal();
        }

        //create audit package
        if (response.Success)
        {
          // The package file is named from InvoiceNumber, so this step must follow SignInvoice. It
          // also writes the file to disk before the database save.
          CreateAuditPackage();
        }

        if (response.Success)
        {
          // Adding the request also makes EF track the linked response and audit package reachable
          // through its navigation properties.
          _context.InvoiceRequests.Add(_invoiceRequest);
        }

        if (response.Success)
        {
          // CommitAsync is reached only when SaveChangesAsync does not throw; an exception there
          // goes to the catch block and the transaction rolls back on dispose.
          await _context.SaveChangesAsync();
          await transactionScope.CommitAsync();
        }
      }
    }
    catch (Exception ex)
    {
      // The message includes the running version, the request DTO and the full exception, and it
      // is both logged and, after the locks, emailed.
      var msg = $"v{AutoUpdaterService.CurrentVersion}. Unable to create invoice: {invoiceRequestDTO}, error: {ex}";
      _logger.LogError(msg);
      if (isTransationBegin)
      {
        _emailSenderService.SendEmail(msg);
      }

      response.AddError(ManufacturerStatusCode.ServerError, "");
      response.SetGlobalError(Translate(TranslationKey.ErrorUnhandled));
    }
    finally
    {
      DbLockService.Unlock();
    }
    if (response.Success)
    {
      // Fire-and-forget: Fiscalize does not await this task and returns while submission may still
      // be running. The task takes the DbLockService lock itself and uses its own scope, and any
      // exception it throws is never observed here.
      Task.Run(async () =>
               {
                 using (var scope = _scopeFactory.CreateScope())
                 {
                   try
                   {
                     await DbLockService.Lock();
                     await scope.ServiceProvider.GetRequiredService<AuditPackageService>()
                                .SubmitAuditPackage(_auditPackage.Id);
                   }
                   finally
                   {
                     DbLockService.Unlock();
                   }
                 }
               });
    }

    try
    {
      if (response.Success)
      {
        // QR generation and journal removal happen after the commit. A missing Options object
        // means the QR code is generated and the journal is kept.
        if (_invoiceRequest.Options?.OmitQRCodeGen != "1")
        {
          //generate QR Code
          GenerateQRCode();
        }
      }

      if (response.Success)
      {
        if (_invoiceRequest.Options?.OmitTextualRepresentation == "1")
        {
          // The journal was already built and saved. It is cleared here, after the save, on the
          // in-memory response that is returned.
          _invoiceResponse.Journal = null;
        }

        // This is the same object as _invoiceResponse, because CreateInvoiceResponse linked the
        // two.
        response.Data = _invoiceRequest.InvoiceResponse;
      }
    }
    catch (Exception ex)
    {
      // Failures from QR generation are caught inside GenerateQRCode, so this block handles errors
      // from the rest of this post-commit section.
      var msg = $"v{AutoUpdaterService.CurrentVersion}. Unable to audit invoice: {invoiceRequestDTO}, error: {ex}";
      _logger.LogError(msg);
      _emailSenderService.SendEmail(msg);
      response.AddError(ManufacturerStatusCode.ServerError, "");
      response.SetGlobalError(Translate(TranslationKey.ErrorUnhandled));
    }

    return response;
  }

  /// <summary>
  /// Sends the request entity and pin to the signing service, which reports failure through the
  /// container. On success it builds the display strings. For example, TransactionTypeCounter 12,
  /// TotalCounter 57 and a Normal Sale give "12/57" followed by the two-letter extension. A UID
  /// "AB12CD34" gives InvoiceNumber "AB12CD34-AB12CD34-57".
  /// </summary>
  private async Task SignInvoice(IErrorContainer errorContainer)
  {
    SignInvoiceRequest signInvoiceRequest = new SignInvoiceRequest { InvoiceRequest = _invoiceRequest, Pin = _pin };

    await _signInvoiceService.SignInvoice(signInvoiceRequest, errorContainer);

    if (!errorContainer.HasErrors())
    {
      _invoiceResponse.InvoiceCounterExtension = GetExtension(_invoiceRequest.InvoiceType,
                                                              _invoiceRequest.TransactionType);
      _invoiceResponse.InvoiceCounter =
              $"{_invoiceResponse.TransactionTypeCounter}/{_invoiceResponse.TotalCounter}{_invoiceResponse.InvoiceCounterExtension}";
      // This three-part UID-UID-counter shape is what Validate accepts for referentDocumentNumber
      // when the UID is eight letters or digits.
      _invoiceResponse.InvoiceNumber = $"{_certificateData.UID}-{_certificateData.UID}-{_invoiceResponse.TotalCounter}";
    }
    else
    {
      _logger.LogError("Error signing invoice, " + errorContainer.ToJson());
    }
  }

  /// <summary>
  /// Appends one letter for the invoice type, then one for the transaction type. A value matched by
  /// neither switch adds nothing, so the result can be one letter or empty.
  /// </summary>
  private string GetExtension(InvoiceType invoiceType, TransactionType transactionType)
  {
    string result = string.Empty;
    switch (invoiceType)
    {
      case InvoiceType.Normal:
        result += "П";
        break;

      case InvoiceType.Proforma:
        result += "Р";
        break;

      case InvoiceType.Copy:
        result += "К";
        break;

      case InvoiceType.Training:
        result += "О";
        break;

      case InvoiceType.Advance:
        result += "А";
        break;
    }

    switch (transactionType)
    {
      case TransactionType.Sale:
        result += "П";
        break;

      case TransactionType.Refund:
        result += "Р";
        break;
    }

    return result;
  }

  /// <summary>
  /// Returns the InvoiceNumber of the response with the highest Id, or null when no responses are
  /// stored. The query runs synchronously.
  /// </summary>
  public string GetLastNumber()
  {
    return _context.InvoiceResponses
                   .OrderByDescending(x => x.Id)
                   .FirstOrDefault()
                   ?.InvoiceNumber;
  }

  /// <summary>
  /// Repeats Fiscalize's certificate, initialization, PIN and license checks, without a transaction
  /// or lock, before loading the newest response for requestId with its tax items and items. An
  /// unknown requestId still succeeds, with Data null.
  /// </summary>
  public async Task<ServiceResponse<InvoiceResponse>> Get(string requestId)
  {
    ServiceResponse<InvoiceResponse> response = new();

    var getCertificateResponse = await _exportCertificateService.GetCertificateData();
    if (getCertificateResponse.Success)
    {
      _certificateData = getCertificateResponse.Data;
    }
    else
    {
      response.AddError(getCertificateResponse.Error);
    }

    //Get validated Secure Element from db
    if (response.Success)
    {
      _secureElement = await _secureElementService.Get(_certificateData.UID);
    }

    // Check SE Init
    if (response.Success && !_secureElement.Initialized)
    {
      response.SetGlobalError(Translate(TranslationKey.ErrorNotInitialized));
      response.AddError(StatusCode.LPFRNotConfigured, "");
    }

    // Check PIN etc.
    if (response.Success && _pinService.IsPinRequired(out _pin))
    {
      response.SetGlobalError(Translate(TranslationKey.ErrorPinIsRequired));
      response.AddError(StatusCode.YouMustEnterPin, "");
    }

    // Check if the license is valid
    if (response.Success && !await _licenseService.IsLicenseValid())
    {
      response.SetGlobalError(Translate(TranslationKey.ErrorLicenseExpired));
      response.AddError(ManufacturerStatusCode.LicenseExpired, "");
    }

    if (response.Success)
    {
      var result = await _context.InvoiceResponses
                                 .Include(x => x.TaxItems)
                                 .Include(x => x.Items)
                                 .Where(x => x.RequestId == requestId)
                                 .OrderByDescending(x => x.Id)
                                 .FirstOrDefaultAsync();

      // An empty item list is replaced by null, so callers see null rather than an empty list when
      // no per-item tax results were stored.
      if (result?.Items != null && !result.Items.Any())
      {
        result.Items = null;
      }

      response.Data = result;
    }

    return response;
  }

  /// <summary>
  /// Builds the response from the certificate data and request, then derives the tax amounts. It
  /// selects the tax group active at the relevant date, keeps only the rates whose labels the items
  /// use, and for each item computes an amount per rate. Those amounts are accumulated per rate
  /// into TaxItems and, when ReturnItemTaxes is set, summed per item into Items.
  /// </summary>
  private void CreateInvoiceResponse()
  {
    _invoiceResponse = new InvoiceResponse
    {
            InvoiceRequest = _invoiceRequest
    };

    // The two-way link lets Fiscalize return _invoiceRequest.InvoiceResponse and lets EF save the
    // response together with the request.
    _invoiceRequest.InvoiceResponse = _invoiceResponse;

    var now = DateTime.UtcNow;
    // Drops the fractional second but keeps the UTC kind, so 10:15:30.789 becomes 10:15:30. The
    // millisecond timestamp in the verification URL is then a whole multiple of 1000.
    now = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second, now.Kind);

    _invoiceResponse.RequestId = _requestId;
    _invoiceResponse.PosInvoiceNumber = _invoiceRequest.InvoiceNumber;
    _invoiceResponse.SdcDateTime = now;
    _invoiceResponse.RequestedBy = _certificateData.UID;
    _invoiceResponse.SignedBy = _certificateData.UID;
    _invoiceResponse.BusinessName = _certificateData.BusinessName;
    _invoiceResponse.LocationName = _certificateData.LocationName;
    _invoiceResponse.Address = _certificateData.Address;
    _invoiceResponse.District = _certificateData.District;
    _invoiceResponse.Tin = _certificateData.Tin;
    _invoiceResponse.TotalAmount = _invoiceRequest.GetTotalAmount();
    _invoiceResponse.Mrc = $"41-0001-{_applicationSettingsService.GetDeviceSerialNumber()}";

    // Defaults to local current time. Copies and refunds that carry a referent date use that date
    // instead, so rates active at the original document apply.
    var dateTimeForTaxGroup = DateTime.Now;
    if (_invoiceRequest.InvoiceType == InvoiceType.Copy || _invoiceRequest.TransactionType == TransactionType.Refund)
    {
      if (_invoiceRequest.ReferentDocumentDT != null)
      {
        dateTimeForTaxGroup = _invoiceRequest.ReferentDocumentDT.Value;
      }
    }

    // The list is created only when per-item taxes are requested, and the Add calls further down
    // run only under the same condition.
    if (_invoiceRequest.ReturnItemTaxes.GetValueOrDefault() && _invoiceResponse.Items == null)
    {
      _invoiceResponse.Items = new List<InvoiceResponseItem>();
    }

    // GroupId is stored on the response as the revision of the tax group used.
    var taxGroup = _taxRatesService.FindActive(_secureElement.Id, dateTimeForTaxGroup);
    _invoiceResponse.TaxGroupRevision = taxGroup.GroupId;
    
    var taxLabels = _invoiceRequest.Items
                                   .SelectMany(x => x.Labels)
                                   .Distinct()
                                   .ToList();

    // Labels missing from the active group produce no rate here, so they contribute no tax.
    var taxRates = taxGroup.TaxCategories
                           .SelectMany(x => x.TaxRates)
                           .Where(x => taxLabels.Contains(x.Label))
                           .Distinct();

    // Accumulates each rate's tax across all items. Values are summed after rounding each item's
    // amount.
    var labelTaxAmounts = new Dictionary<TaxRate, decimal>();

    foreach (var item in _invoiceRequest.Items)
    {
      // Starts at the item's gross total and is reduced by each Total-category amount, which
      // lowers the base for rates processed later.
      var itemAmount = item.TotalAmount;

      // The sort order decides which rates see the reduced itemAmount: a Total-category rate
      // affects only the rates that come after it in this list.
      var currentTaxRates = taxRates
                            .Where(x => item.Labels.Contains(x.Label))
                            .OrderByDescending(x => x.TaxCategory.CategoryType)
                            .ThenBy(x => x.Label)
                            .ToList();

      decimal taxAmountSum = 0;

      // True when the item has no Deducing rate. All non-Total rates then use the extraction
      // formula below. For example, amount 118 with Tax rates 10 and 8 gives 118*10/118 = 10 and
      // 118*8/118 = 8.
      var taxLabelsAreDeductedFromTotalAmount = currentTaxRates.All(x => x.TaxCategory.CategoryType != TaxCategoryType.Deducing);

      foreach (var taxRate in currentTaxRates)
      {
        var taxCategory = taxRate.TaxCategory;

        decimal taxAmount = 0;

        // A fixed amount per unit rather than a percentage. For example, quantity 2 at rate 5
        // gives 10, and itemAmount drops by 10.
        if (taxCategory.CategoryType == TaxCategoryType.Total)
        {
          taxAmount = item.Quantity * taxRate.Rate;
          itemAmount -= taxAmount;
        }
        else if (taxLabelsAreDeductedFromTotalAmount)
        {
          //formula for Pdv is Iznos * 18/118 
          taxAmount = itemAmount * taxRate.Rate / (100m + currentTaxRates
                                                           .Where(x => x.TaxCategory.CategoryType == TaxCategoryType.Tax)
                                                           .Sum(x => x.Rate));
        }
        else if (taxCategory.CategoryType == TaxCategoryType.Deducing)
        {
          //fromula for Osnovica is Iznos/(1+Pdv/100)*(Osnovica/100)
          taxAmount = itemAmount / (1m + currentTaxRates
                                        .Where(x => x.TaxCategory.CategoryType == TaxCategoryType.Deducing)
                                        .Sum(x => x.Rate) / 100)
                      * (taxRate.Rate / 100);
        }
        else if (taxCategory.CategoryType == TaxCategoryType.Tax)
        {
          // With a Deducing rate present, the Deducing share is removed first. For example, 120
          // with Deducing 20 and Tax 10 gives 120/1.2 = 100, then 100*10/110 = 9.0909.
          taxAmount = itemAmount / (1m + currentTaxRates
                                          .Where(x => x.TaxCategory.CategoryType == TaxCategoryType.Deducing)
                                          .Sum(x => x.Rate) / 100)
                      * (taxRate.Rate / (100 + currentTaxRates
                                               .Where(x => x.TaxCategory.CategoryType == TaxCategoryType.Tax)
                                               .Sum(x => x.Rate)));
        }

        if (!labelTaxAmounts.ContainsKey(taxRate))
        {
          labelTaxAmounts.Add(taxRate, 0);
        }

        //round tax amount to n number of decimal places for specific item
        labelTaxAmounts[taxRate] += taxAmount.Round(4);
        // Each item's amount is rounded to four places before it is added, so the totals are sums
        // of rounded per-item values.
        taxAmountSum += taxAmount.Round(4);
      }

      if (_invoiceRequest.ReturnItemTaxes.GetValueOrDefault())
      {
        // One entry per request item, with the item's ClientId and the sum of its rounded taxes.
        _invoiceResponse.Items.Add(new InvoiceResponseItem
        {
                ClientId = item.ClientId,
                Amount = taxAmountSum
        });
      }
    }

    // Produces one tax item per rate that received any amount, carrying its category data for the
    // journal and the stored response.
    _invoiceResponse.TaxItems = labelTaxAmounts.Keys
                                               .Select(x => new InvoiceResponseTaxItem
                                               {
                                                       Rate = x.Rate,
                                                       Label = x.Label,
                                                       CategoryName = x.TaxCategory.Name,
                                                       CategoryType = (int)x.TaxCategory.CategoryType,
                                                       CategoryOrderId = x.TaxCategory.OrderId,
                                                       Amount = labelTaxAmounts[x],
                                               })
                                               .ToList();
  }
  /// <summary>
  /// Concatenates fixed fields of the signed invoice into one byte buffer, appends the MD5 hash of
  /// that buffer, and Base64-encodes the result after the secure element's verification URL.
  /// Signing must already have filled the counters, the encrypted internal data and the signature.
  /// </summary>
  private void GenerateVerificationUrl()
  {
    // A missing buyer becomes an empty string, so its length byte below is 0 and no buyer bytes
    // follow.
    var invoiceRequestBuyerId = _invoiceResponse.InvoiceRequest.BuyerId ?? "";

    var verificationCodeComponents = new List<byte>();

    //Data version
    verificationCodeComponents.AddRange(new byte[] { 0x03 });

    // RequestedBy
    verificationCodeComponents.AddRange(Encoding.ASCII.GetBytes(_invoiceResponse.RequestedBy));

    // SignedBy
    verificationCodeComponents.AddRange(Encoding.ASCII.GetBytes(_invoiceResponse.SignedBy));

    // TotalCounter
    verificationCodeComponents.AddRange(BitConverter.GetBytes(_invoiceResponse.TotalCounter));

    // TransactionTypeCounter
    verificationCodeComponents.AddRange(BitConverter.GetBytes(_invoiceResponse.TransactionTypeCounter));

    // TotalAmount
    verificationCodeComponents.AddRange(BitConverter.GetBytes((ulong)(_invoiceResponse.TotalAmount * 10_000m)));//example: TotalAmount 2.279613 => 22796/10^4

    // DateTime - [RACUNI] sdcDateTime (timeOfIssue je iz request-a)
    verificationCodeComponents.AddRange(BitConverter.GetBytes((ulong)new
                                                               DateTimeOffset(_invoiceResponse.SdcDateTime).ToUnixTimeMilliseconds())
                                                    .Reverse());
    // InvoiceType
    verificationCodeComponents.Add(BitConverter.GetBytes((int)_invoiceResponse.InvoiceRequest.InvoiceType).ElementAt(0));
    // TransactionType
    verificationCodeComponents.Add(BitConverter.GetBytes((int)_invoiceResponse.InvoiceRequest.TransactionType)
                                               .ElementAt(0));

    var invoiceBuyerIdBytes = Encoding.ASCII.GetBytes(invoiceRequestBuyerId);
    // Length of buyer
    verificationCodeComponents.Add(BitConverter.GetBytes(invoiceBuyerIdBytes.Length).ElementAt(0));

    // Buyer
    verificationCodeComponents.AddRange(invoiceBuyerIdBytes);

    // EncryptedInternalData
    verificationCodeComponents.AddRange(_invoiceResponse.EncryptedInternalDataByteArray);

    // Signature
    verificationCodeComponents.AddRange(_invoiceResponse.SignatureByteArray);

    using (MD5 md5 = MD5.Create())
    {
      // Hashes the whole buffer in one final block. The 16-byte digest is appended to the same
      // list, so the encoded code ends with the hash of everything before it.
      md5.TransformFinalBlock(verificationCodeComponents.ToArray(), 0, verificationCodeComponents.Count);

      verificationCodeComponents.AddRange(md5.Hash);
    }

    _invoiceResponse.VerificationUrl = _secureElement.VerificationUrl +
                                       Convert.ToBase64String(verificationCodeComponents.ToArray());
  }

  /// <summary>
  /// Encodes VerificationUrl as a QR image at error-correction level L, 3 pixels per module, black
  /// on white, returned as a Base64 string. Any failure is logged and swallowed, leaving
  /// VerificationQRCode unset.
  /// </summary>
  private void GenerateQRCode()
  {
    try
    {
      // Generate a QR code
      using (QRCodeGenerator qrGenerator = new QRCodeGenerator())
      {
        // QR code data
        using (var qrCodeData = qrGenerator.CreateQrCode(_invoiceResponse.VerificationUrl, QRCodeGenerator.ECCLevel.L))
        {
          // Create a QR code base64 image
          using (var qrCode = new Base64QRCode(qrCodeData))
          {
            _invoiceResponse.VerificationQRCode =
                    qrCode.GetGraphic(3, System.Drawing.Color.Black, System.Drawing.Color.White);
          }
        }
      }
    }
    catch (Exception ex)
    {
      _logger.LogError(ex, $"Error generating QR code for invoice id: {_invoiceResponse.Id}");
    }
  }

  /// <summary>
  /// Loads the public key and secure element, then builds an audit package for every stored request
  /// that has none and saves them all at once. It runs without a transaction or DbLockService lock,
  /// and any exception becomes an IndeterminateWarning with the exception text as the global error.
  /// </summary>
  public async Task<ServiceResponse<bool>> CreateMissingAuditPackages()
  {
    ServiceResponse<bool> response = new ServiceResponse<bool>();

    try
    {
      if (response.Success)
      {
        var publicKeyResponse = await _exportPublicKeyService.Get();
        if (!publicKeyResponse.Success)
        {
          response.AddError(publicKeyResponse.Error);
        }
        else
        {
          _publicKey = publicKeyResponse.Data;
        }
      }

      if (response.Success)
      {
        var getCertificateResponse = await _exportCertificateService.GetCertificateData();
        if (getCertificateResponse.Success)
        {
          _secureElement = await _secureElementService.Get(getCertificateResponse.Data.UID);
        }
        else
        {
          response.AddError(getCertificateResponse.Error);
        }
      }

      if (response.Success)
      {
        // The includes load the items, labels, options, payment and response, which makes each
        // request complete in memory before it is serialized.
        List<InvoiceRequest> invoiceRequests = await _context.InvoiceRequests
                                                             .Include(x => x.Items)
                                                             .ThenInclude(x => x.ItemLabels)
                                                             .Include(x => x.Options)
                                                             .Include(x => x.Payment)
                                                             .Include(x => x.InvoiceResponse)
                                                             .ThenInclude(x => x.Items)
                                                             .Where(x => x.AuditPackage == null)
                                                             .ToListAsync();

        // When no request lacks a package, nothing is built and SaveChangesAsync is not called.
        if (invoiceRequests.Any())
        {
          foreach (var invoiceRequest in invoiceRequests)
          {
            // CreateAuditPackage reads only the fields, so they are reassigned for each request.
            // _auditPackage ends up pointing at the last package built.
            _invoiceRequest = invoiceRequest;
            _invoiceResponse = invoiceRequest.InvoiceResponse;

            CreateAuditPackage();
          }

          await _context.SaveChangesAsync();
        }
      }
    }
    catch (Exception ex)
    {
      response.AddError(StatusCode.IndeterminateWarning, "");
      response.SetGlobalError($"Error: {ex}");
    }

    return response;
  }

  /// <summary>
  /// Encrypts the serialized request and response with a fresh AES key and IV, then encrypts that
  /// key and IV with the RSA public key. All three are stored as Base64 on a package in NotStarted
  /// state. The package is linked to the request and also written as "&lt;InvoiceNumber&gt;.json"
  /// to the secure element's audit folder.
  /// </summary>
  private void CreateAuditPackage()
  {
    var auditData = new AuditData
    {
            Request = _invoiceRequest,
            Result = _invoiceResponse
    };

    _auditPackage = new AuditPackage
    {
            InvoiceRequest = _invoiceRequest,
            AuditStatus = AuditStatus.NotStarted,
            Status = (int)AuditStatus.NotStarted,
            SecureElementId = _secureElement.Id,
    };

    _invoiceRequest.AuditPackage = _auditPackage;

    // The full plaintext payload is written to the information log before encryption.
    var payload = auditData.ToString();

    _logger.LogInformation("Creating audit package for auditData: " + payload);

    // Create an AES object.
    // This object will generate a key and an IV when it is created.
    using (Aes aesAlg = Aes.Create())
    {
      //256-bit AES
      aesAlg.KeySize = 256;

      // Create an encryptor to perform the stream transform.
      ICryptoTransform encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);

      // Create the streams used for encryption.
      using (MemoryStream msEncrypt = new MemoryStream())
      {
        // Disposing the writer and the CryptoStream flushes the final padded block into msEncrypt,
        // which is why ToArray is called only after those blocks close.
        using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
        {
          // Write all data to the stream.
          using (StreamWriter swEncrypt = new StreamWriter(csEncrypt))
          {
            swEncrypt.Write(payload);
          }
        }

        // A 256-byte modulus means a 2048-bit RSA key. A public key shorter than 259 bytes yields
        // truncated parameters here.
        var rsaParameters = new RSAParameters
        {
                Modulus = _publicKey.Take(256).ToArray(), Exponent = _publicKey.Skip(256).Take(3).ToArray()
        };

        using RSACryptoServiceProvider rsaProvider = new RSACryptoServiceProvider();
        rsaProvider.ImportParameters(rsaParameters);

        _auditPackage.Payload = Convert.ToBase64String(msEncrypt.ToArray());
        // Passing false selects PKCS#1 v1.5 padding. The key and IV are encrypted as two separate
        // RSA blocks.
        _auditPackage.Key = Convert.ToBase64String(rsaProvider.Encrypt(aesAlg.Key, false));
        _auditPackage.Iv = Convert.ToBase64String(rsaProvider.Encrypt(aesAlg.IV, false));
      }
    }

    _auditPackage.Name = _invoiceResponse.InvoiceNumber + ".json";

    _fileSystemService.Save(Path.Combine(_fileSystemService.GetAuditFolder(_secureElement.Uid), _auditPackage.Name),
                            _auditPackage);
  }
  
  /// <summary>
  /// Gathers the UID from the settings service, then local ARP data and POA data from the
  /// secure-element audit service, and finally every unfinished audit package whose name starts
  /// with that UID. Each step runs only if the previous one succeeded, and any exception is
  /// reported as an IndeterminateWarning.
  /// </summary>
  public async Task<ServiceResponse<LocalAuditResponse>> GetLocalAudit()
  {
    var response = new ServiceResponse<LocalAuditResponse>();

    try
    {
      var localAuditResponse = new LocalAuditResponse();

      if (response.Success)
      {
        var getTaxCoreSettingsResponse = await _taxCoreSettingService.GetSettings();
        if (getTaxCoreSettingsResponse.Success)
        {
          localAuditResponse.Uid = getTaxCoreSettingsResponse.Data.Uid;
        }
        else
        {
          response.AddError(getTaxCoreSettingsResponse.Error);
        }
      }

      if (response.Success)
      {
        var localArpResponse = await _secureElementAuditService.StartLocal();
        if (localArpResponse.Success)
        {
          localAuditResponse.Arp = localArpResponse.Data;
        }
        else
        {
          response.AddError(localArpResponse.Error);
        }
      }

      if (response.Success)
      {
        var poaResponse = await _secureElementAuditService.Start();
        if (poaResponse.Success)
        {
          localAuditResponse.Poa = poaResponse.Data;
        }
        else
        {
          response.AddError(poaResponse.Error);
        }
      }

      if (response.Success)
      {
        // Package names begin with the invoice number, which SignInvoice builds starting with the
        // certificate UID, so the prefix match selects this device's packages. AsNoTracking keeps
        // these read-only rows out of the change tracker.
        var auditPackages = await _context.AuditPackages
                                          .AsNoTracking()
                                          .Where(x => x.AuditStatus != AuditStatus.Finished &&
                                                      x.Name.StartsWith(localAuditResponse.Uid))
                                          .ToListAsync();

        localAuditResponse.AuditPackages = auditPackages.Select(x => new LocalAuditPackage
                                                        {
                                                                Name = x.Name, AuditPackage = x
                                                        })
                                                        .ToList();
      }

      if (response.Success)
      {
        response.Data = localAuditResponse;
      }
    }
    catch (Exception ex)
    {
      response.AddError(StatusCode.IndeterminateWarning, "");
      response.SetGlobalError($"Error: {ex}");
    }

    return response;
  }

  /// <summary>
  /// Renders the receipt text line by line into a builder at _journalLineWidth characters, with a
  /// header, the identity block, the request details, the items table, totals and payments, the tax
  /// table, the signing data and a footer. An exception is logged, and whatever was built up to
  /// that point is still stored as the journal.
  /// </summary>
  private void GenerateJournal()
  {
    var builder = new StringBuilder();

    try
    {
      // The thresholds pick where the price and quantity columns end. A width of 40 takes the
      // second branch, giving column ends of 13 and 25.
      if (_journalLineWidth > 40)
      {
        _column2TotalWidth = 16;
        _column3TotalWidth = 30;
      }
      else if (_journalLineWidth > 36)
      {
        _column2TotalWidth = 13;
        _column3TotalWidth = 25;
      }
      else if (_journalLineWidth > 32)
      {
        _column2TotalWidth = 12;
        _column3TotalWidth = 23;
      }
      else if (_journalLineWidth > 30)
      {
        _column2TotalWidth = 12;
        _column3TotalWidth = 21;
      }
      else
      {
        _column2TotalWidth = 11;
        _column3TotalWidth = 21;
      }

      // Only Normal and Advance invoices get the fiscal header and footer. All other types print
      // the not-fiscal text in both places, plus an extra banner.
      var isFiscal = _invoiceRequest.InvoiceType == InvoiceType.Normal ||
                     _invoiceRequest.InvoiceType == InvoiceType.Advance;

      //HEADER
      AppendJournalLine(builder,
                        (" " + Translate(isFiscal
                                                 ? TranslationKey.FiscalReceiptStart
                                                 : TranslationKey.ThisIsNotFiscalReceipt) + " ").ToUpper(),
                        alignCenter: true, '=');

      // LEFT COLUMN
      AppendJournalLine(builder, _invoiceResponse.Tin, alignCenter: true);
      AppendJournalLine(builder, _invoiceResponse.BusinessName, alignCenter: true);
      AppendJournalLine(builder, _invoiceResponse.LocationName, alignCenter: true);
      AppendJournalLine(builder, _invoiceResponse.Address, alignCenter: true);
      AppendJournalLine(builder, _invoiceResponse.District, alignCenter: true);

      // The char overload draws a full-width separator line of that character.
      AppendJournalLine(builder, '-');

      // The two-text overload right-aligns the value against the line end when both parts fit on
      // one line.
      AppendJournalLine(builder, $"{Translate(TranslationKey.Cashier)}:", _invoiceRequest.Cashier);

      if (_invoiceRequest.BuyerId.HasValue())
      {
        AppendJournalLine(builder, $"{Translate(TranslationKey.BuyerId)}:", _invoiceRequest.BuyerId);
      }

      if (_invoiceRequest.BuyerCostCenterId.HasValue())
      {
        AppendJournalLine(builder,
                          $"{Translate(TranslationKey.BuyerCostCenter)}:",
                          _invoiceRequest.BuyerCostCenterId);
      }

      if (_invoiceRequest.InvoiceNumber.HasValue())
      {
        AppendJournalLine(builder, $"{Translate(TranslationKey.PosNumber)}:", _invoiceRequest.InvoiceNumber);
      }

      if (_invoiceRequest.DateAndTimeOfIssue != null)
      {
        AppendJournalLine(builder, $"{Translate(TranslationKey.PosTime)}:",  _invoiceRequest.DateAndTimeOfIssue.Value.ToPrintTime());
      }

      if (_invoiceRequest.InvoiceType == InvoiceType.Copy || _invoiceRequest.TransactionType == TransactionType.Refund)
      {
        if (_invoiceRequest.ReferentDocumentNumber.HasValue())
        {
          AppendJournalLine(builder,
                            $"{Translate(TranslationKey.ReferentDocumentNumber)}:",
                            _invoiceRequest.ReferentDocumentNumber);
        }

        if (_invoiceRequest.ReferentDocumentDT != null)
        {
          AppendJournalLine(builder,
                            $"{Translate(TranslationKey.ReferentDocumentDateTime)}:",
                            _invoiceRequest.ReferentDocumentDT.Value.ToPrintTime());
        }
      }

      AppendJournalLine(builder,
                        $"{_translationService.Get(_invoiceRequest.InvoiceType)} {_translationService.Get(_invoiceRequest.TransactionType)}"
                                .ToUpper(), alignCenter: true, '-');

      AppendJournalLine(builder, Translate(TranslationKey.Items) ?? "");

      AppendJournalLine(builder, '=');

      // Each header text is padded so that it ends at its column boundary. For example, a
      // 4-character label pads the price to 9 so it ends at 13, the quantity to 25-4-9 = 12, and
      // the total to 40-4-9-12 = 15. PadLeft never truncates, so an overlong text pushes the later
      // columns right.
      var itemLabelText = Translate(TranslationKey.Name);
      var itemPriceText = Translate(TranslationKey.Price).PadLeft(_column2TotalWidth - itemLabelText.Length);
      var itemQuantityText = Translate(TranslationKey.QuanityShort).PadLeft(_column3TotalWidth - itemLabelText.Length - itemPriceText.Length);
      var itemTotalText = Translate(TranslationKey.Total).PadLeft(_journalLineWidth - itemLabelText.Length - itemQuantityText.Length - itemPriceText.Length);

      // LIST OF ITEMS
      AppendJournalLine(builder, itemLabelText + itemPriceText + itemQuantityText + itemTotalText);
      
      foreach (var item in _invoiceRequest.Items)
      {
        AppendJournalLine(builder, item.Name + " (" + string.Join(", ", item.Labels) + ")");
        
        // Prices end at column 13, quantities at column 25 and totals at the line end, matching
        // the header positions.
        var itemPrice = item.UnitPrice.ToPrice().PadLeft(_column2TotalWidth);
        var itemQuantity = item.Quantity.ToQuantity().PadLeft(_column3TotalWidth - itemPrice.Length);
        // Refund totals are shown negated. Only the printed sign changes, not the stored amounts.
        var itemTotal = ((_invoiceRequest.TransactionType == TransactionType.Sale ? 1 : -1) * item.TotalAmount).ToPrice().PadLeft(_journalLineWidth - itemPrice.Length - itemQuantity.Length);
        
        AppendJournalLine(builder, itemPrice + itemQuantity + itemTotal);
      }

      AppendJournalLine(builder, '-');

      AppendJournalLine(builder,
                        $"{Translate(_invoiceRequest.TransactionType == TransactionType.Sale ? TranslationKey.TotalPurchase : TranslationKey.TotalRefund)}:",
                        _invoiceRequest.GetTotalAmount().ToPrice());

      foreach (var payment in _invoiceRequest.Payment)
      {
        AppendJournalLine(builder, $"{_translationService.Get(payment.PaymentType)}:", payment.Amount.ToPrice());
      }

      AppendJournalLine(builder, '=');

      if (!isFiscal)
      {
        AppendJournalLine(builder, Translate(TranslationKey.ThisIsNotFiscalReceipt).ToUpper(), alignCenter: true);

        AppendJournalLine(builder, '=');
      }

      var taxGroupText = Translate(TranslationKey.Label);
      var taxNameText = Translate(TranslationKey.Title).PadLeft(_column2TotalWidth - taxGroupText.Length);
      var taxRateText = Translate(TranslationKey.Rate).PadLeft(_column3TotalWidth - taxGroupText.Length - taxNameText.Length);
      var taxAmountText = Translate(TranslationKey.Tax).PadLeft(_journalLineWidth - taxGroupText.Length - taxNameText.Length - taxRateText.Length);

      AppendJournalLine(builder, taxGroupText + taxNameText + taxRateText + taxAmountText);

      foreach (var taxItem in _invoiceResponse.TaxItems)
      {
        var taxLabel = taxItem.Label;
        var taxCategoryName = taxItem.CategoryName.PadLeft(_column2TotalWidth - taxLabel.Length);
        // A Total-category rate is a fixed amount, so it is shown with the currency code; every
        // other rate is shown as a percentage.
        var taxSuffix = taxItem.CategoryType == (int)TaxCategoryType.Total
                                ? Translate(TranslationKey.CurrencyCode)
                                : "%";
        var taxRate = (taxItem.Rate.ToPrice() + taxSuffix).PadLeft(_column3TotalWidth - taxLabel.Length - taxCategoryName.Length);
        var taxAmount = taxItem.Amount.ToPrice().PadLeft(_journalLineWidth - taxLabel.Length - taxCategoryName.Length - taxRate.Length);

        AppendJournalLine(builder, taxLabel + taxCategoryName + taxRate + taxAmount);
      }

      AppendJournalLine(builder, '-');

      AppendJournalLine(builder,
                        $"{Translate(TranslationKey.TotalTaxAmount)}:",
                        _invoiceResponse.GetTotalTaxAmount().ToPrice());

      AppendJournalLine(builder, '=');

      AppendJournalLine(builder,
                        $"{Translate(TranslationKey.SdcDateTime)}:",
                        _invoiceResponse.SdcDateTime.ToPrintTime());
      AppendJournalLine(builder,
                        $"{Translate(TranslationKey.SdcInvoiceNumber)}:",
                        _invoiceResponse.InvoiceNumber);
      AppendJournalLine(builder,
                        $"{Translate(TranslationKey.InvoiceCounter)}:",
                        _invoiceResponse.InvoiceCounter);

      AppendJournalLine(builder, '=');

      // FOOTER
      AppendJournalLine(builder,
                        (" " + Translate(isFiscal
                                                 ? TranslationKey.FiscalReceiptEnd
                                                 : TranslationKey.ThisIsNotFiscalReceipt) + " ").ToUpper(),
                        alignCenter: true, '=');

      // The free text is printed after a line of spaces, below the footer.
      if (_nonFiscalText.HasValue())
      {
        AppendJournalLine(builder, ' ');
        AppendJournalLine(builder, _nonFiscalText);
      }
    }
    catch (Exception ex)
    {
      _logger.LogError(ex, $"Error creating journal for invoice id: {_invoiceRequest.Id}");
    }

    // Assigned even after an exception, so a partial journal can be stored.
    _invoiceResponse.Journal = builder.ToString();
  }

  /// <summary>
  /// Repeats the character across the whole line width, for example 40 '=' characters.
  /// </summary>
  private void AppendJournalLine(StringBuilder stringBuilder, char c)
  {
    AppendJournalLine(stringBuilder, new string(c, _journalLineWidth));
  }

  /// <summary>
  /// An empty right text prints the left text alone. If "left right" fits, the right text is padded
  /// so it ends at the line end. For example, "Cashier:" plus "A12" becomes 8 chars, a space, then
  /// "A12" padded to 31. Otherwise both parts are joined and passed on to be split over several
  /// lines.
  /// </summary>
  private void
          AppendJournalLine(StringBuilder stringBuilder, string leftText, string rightText) //if right text is too long, it gets put beneath
  {
    if (!rightText.HasValue())
    {
      AppendJournalLine(stringBuilder, leftText);
      return;
    }

    if ((leftText + ' ' + rightText).Length <= _journalLineWidth)
    {
      AppendJournalLine(stringBuilder, leftText + ' ' + rightText.PadLeft(_journalLineWidth - leftText.Length - 1));
      return;
    }

    AppendJournalLine(stringBuilder, leftText + ' ' + rightText);
  }

  /// <summary>
  /// Each piece from Split(_journalLineWidth) is either centered with the padding character or
  /// right-padded to the full width. A piece already at or beyond the width is written unchanged.
  /// </summary>
  private void AppendJournalLine(StringBuilder stringBuilder,
                                 string text,
                                 bool alignCenter = false,
                                 char paddingChar = ' ')
  {
    var lines = text.Split(_journalLineWidth);

    foreach (var line in lines)
    {
      if (alignCenter && line.Length < _journalLineWidth) // just for alignment to middle
      {
        var fill = _journalLineWidth - line.Length;

        if (fill <= 0)
        {
          continue;
        }

        int leftFill, rightFill;

        // An odd fill puts the extra character on the right. For example, a 35-character line gets
        // 2 characters on the left and 3 on the right.
        if (fill % 2 == 0)
        {
          leftFill = rightFill = fill / 2;
        }
        else
        {
          leftFill = (fill - 1) / 2;
          rightFill = leftFill + 1;
        }

        stringBuilder.AppendLine($"{new string(paddingChar, leftFill)}{line}{new string(paddingChar, rightFill)}");
      }
      else
      {
        stringBuilder.AppendLine(line.PadRight(_journalLineWidth, paddingChar));
      }
    }
  }

  /// <summary>
  /// Adds one error per invalid field rather than stopping at the first. Only a null DTO returns
  /// early. It also flags SdcTimeIsWrong when the newest stored signature lies ahead of the local
  /// clock, and it checks each item label against the tax rates that apply now.
  /// </summary>
  private void Validate(InvoiceRequestDTO invoiceRequestDto, IErrorContainer errorContainer)
  {
    if (invoiceRequestDto is null)
    {
      errorContainer.AddError(StatusCode.FieldIsRequired, "invoiceRequest");
      errorContainer.SetGlobalError("Invalid invoice request payload");
      return;
    }
    
    // The newest stored response stands for the last signature time when the clock is checked.
    var lastSign = _context.InvoiceResponses
                           .OrderByDescending(x => x.Id)
                           .FirstOrDefault();

    if (lastSign != null)
    {
      var lastSignDateTime = lastSign.SdcDateTime;

      //DTU validation to be skipped
      if (lastSignDateTime.ToLocalTime().IsDaylightTransitionDate() &&
          lastSignDateTime.ToLocalTime().Hour <= 3)
      {
        //skip
      }
      else if (lastSign.SdcDateTime.ToLocalTime() > DateTime.Now)
      {
        errorContainer.AddError(ManufacturerStatusCode.SdcTimeIsWrong, "");
      }
    }

    invoiceRequestDto.DateAndTimeOfIssue.ValidateDateTime("dateAndTimeOfIssue", errorContainer);

    // A null cashier passes this check; only a cashier longer than 50 characters is rejected.
    if (invoiceRequestDto.Cashier is {Length: > 50})
    {
      errorContainer.AddError(StatusCode.FieldHasInvalidLength, "cashier");
    }

    // A cost center is accepted only together with a buyer ID, and a present buyer ID must be 1 to
    // 20 characters long.
    if (invoiceRequestDto.BuyerId == null && invoiceRequestDto.BuyerCostCenterId.HasValue())
    {
      errorContainer.AddError(StatusCode.FieldIsRequired, "buyerId");
    }
    else if (invoiceRequestDto.BuyerId != null)
    {
      if (invoiceRequestDto.BuyerId.Length is < 1 or > 20)
      {
        errorContainer.AddError(StatusCode.FieldHasInvalidLength, "buyerId");
      }
    }

    invoiceRequestDto.BuyerCostCenterId
                     .ValidateString("buyerCostCenterId", errorContainer, false, 1, 50);

    invoiceRequestDto.InvoiceType.ValidateEnum<InvoiceType>("invoiceType", errorContainer);
    invoiceRequestDto.TransactionType.ValidateEnum<TransactionType>("transactionType", errorContainer);

    // && binds tighter than ||, so this reads as (a valid Copy type) or (a valid Refund
    // transaction). An invalid enum value never counts here.
    var isRefundOrCredit = invoiceRequestDto.InvoiceType.IsValidEnum<InvoiceType>() &&
                           invoiceRequestDto.InvoiceType.ToEnum<InvoiceType>() == InvoiceType.Copy ||
                           invoiceRequestDto.TransactionType.IsValidEnum<TransactionType>() &&
                           invoiceRequestDto.TransactionType.ToEnum<TransactionType>() == TransactionType.Refund;

    if (isRefundOrCredit && invoiceRequestDto.ReferentDocumentNumber == null)
    {
      errorContainer.AddError(StatusCode.FieldIsRequired, "referentDocumentNumber");
    }
    else
    {
      // Any non-null number is checked here, even when the invoice is neither a copy nor a refund.
      if (invoiceRequestDto.ReferentDocumentNumber is {Length: < 1 or > 50})
      {
        errorContainer.AddError(StatusCode.FieldHasInvalidLength, "referentDocumentNumber");
      }
      else if (invoiceRequestDto.ReferentDocumentNumber is not null)
      {
        var parts = invoiceRequestDto.ReferentDocumentNumber.Split('-');

        // Requires two 8-character letter-or-digit parts and an integer part.
        // "AB12CD34-EF56GH78-57" passes, while "AB12CD34-EF56GH78-x" fails. char.IsLetter also
        // accepts non-ASCII letters.
        if (parts.Length != 3 || parts[0].Length != 8 || parts[1].Length != 8 || !int.TryParse(parts[2], out _)
                               || !parts[0].All(c => char.IsDigit(c) || char.IsLetter(c))
                               || !parts[1].All(c => char.IsDigit(c) || char.IsLetter(c)))
        {
          errorContainer.AddError(StatusCode.DataFormatIsInvalid, "referentDocumentNumber");
        }
      }
    }

    // The third argument follows isRefundOrCredit, the same condition that makes
    // referentDocumentNumber required.
    invoiceRequestDto.ReferentDocumentDT
                     .ValidateDateTime("referentDocumentDT", errorContainer, isRefundOrCredit);

    invoiceRequestDto.Payment.ValidateCollection("payments", errorContainer);
    if (invoiceRequestDto.Payment != null)
    {
      for (int i = 0; i < invoiceRequestDto.Payment.Count; i++)
      {
        var payment = invoiceRequestDto.Payment[i];

        payment.PaymentType.ValidateEnum<PaymentType>($"payment[{i}].paymentType", errorContainer);
        payment.Amount.ValidateDecimal($"payment[{i}].amount", errorContainer, 18, 2);
      }
    }

    if (invoiceRequestDto.InvoiceNumber != null)
    {
      if (invoiceRequestDto.InvoiceNumber.Length is < 1 or > 60)
      {
        errorContainer.AddError(StatusCode.FieldHasInvalidLength, "invoiceNumber");
      }
    }

    if (invoiceRequestDto.Options != null)
    {
      // The trailing arguments restrict both options to "0" or "1". Fiscalize acts only on "1".
      invoiceRequestDto.Options.OmitQRCodeGen
                       .ValidateString("options.omitQRCodeGen", errorContainer, false, 0, 1, "0", "1");

      invoiceRequestDto.Options.OmitTextualRepresentation
                       .ValidateString("options.omitTextualRepresentation", errorContainer, false, 0, 1, "0", "1");
    }

    invoiceRequestDto.Items.ValidateCollection("items", errorContainer);
    if (invoiceRequestDto.Items != null)
    {
      for (int i = 0; i < invoiceRequestDto.Items.Count; i++)
      {
        var item = invoiceRequestDto.Items[i];

        // The third argument follows ReturnItemTaxes, the flag that makes CreateInvoiceResponse
        // copy ClientId into the per-item results.
        item.ClientId
            .ValidateString($"items[{i}].clientId", errorContainer, invoiceRequestDto.ReturnItemTaxes.GetValueOrDefault());

        var keyGtin = $"items[{i}].gtin";
        if (item.Gtin is not null)
        {
          if (item.Gtin.Length is < 8 or > 14)
          {
            errorContainer.AddError(StatusCode.FieldHasInvalidLength, keyGtin);
          }
        }

        var keyName = $"items[{i}].name";
        // A null name fails this pattern too, because null matches no property pattern.
        if (item.Name is not {Length: >= 1 and <= 2048})
          errorContainer.AddError(StatusCode.FieldHasInvalidLength, keyName);

        item.Quantity.ValidateDecimal($"items[{i}].quantity", errorContainer, 14, 3, minValue: 0.001m);

        item.UnitPrice.ValidateDecimal($"items[{i}].unitPrice", errorContainer, 14, 2);

        item.TotalAmount.ValidateDecimal($"items[{i}].totalAmount", errorContainer, 14, 2);

        item.Labels.ValidateCollection($"items[{i}].labels", errorContainer);
        if (item.Labels != null)
        {
          for (int j = 0; j < item.Labels.Count; j++)
          {
            var label = item.Labels[j];

            var key = $"items[{i}].labels[{j}]";

            // An empty label gets a length error, and the tax-rate lookup is skipped for it.
            if (!label.HasValue())
            {
              errorContainer.AddError(StatusCode.FieldHasInvalidLength, key);
              continue;
            }

            // Label existence is checked at the current time, even for copies and refunds whose
            // tax rates CreateInvoiceResponse selects at the referent date.
            if (!_taxRatesService.LabelExists(_secureElement.Id, DateTime.Now, label))
            {
              errorContainer.AddError(StatusCode.IncorrectTaxRates, key);
            }
          }
        }
      }
    }
  }

  /// <summary>
  /// Shorthand for looking up a fixed text key through the translation service.
  /// </summary>
  private string Translate(TranslationKey translationKey)
  {
    return _translationService.Get(translationKey);
  }
}
