/*
 * Builds the TaxCore settings (API URL, UID, subject name, PIN) from the card's exported
 * certificate and the PIN held by the PIN service. The result is kept in memory so later calls
 * skip the card. A cached value is returned first, and no certificate export happens while a PIN
 * is still required.
 */
using Microsoft.Extensions.Caching.Memory;
using AldeVia.Models.EF;
using AldeVia.Models.Response;
using AldeVia.Models.Settings;
using AldeVia.SecureElement;
using AldeVia.SecureElement.Models;
using System;
using System.Threading.Tasks;
using CacheKey = AldeVia.Models.EF.CacheKey;

namespace AldeVia.Services
{
    public class SettingsService
    {
        private readonly SEExportCertificateService _exportCertificateService;
        private readonly IMemoryCache _memoryCacheService;
        private readonly PinService _pinService;

        private readonly CacheKey _cacheKey = CacheKey.TaxCoreSettings;

        public SettingsService(SEExportCertificateService exportCertificateService, IMemoryCache memoryCacheService, PinService pinService)
        {
            _exportCertificateService = exportCertificateService;
            _memoryCacheService = memoryCacheService;
            _pinService = pinService;
        }

        /// <summary>
        /// Not written to disk
        /// </summary>
        /// <returns></returns>
        public async Task<ServiceResponse<TaxCoreSettings>> GetSettings()
        {
            var response = new ServiceResponse<TaxCoreSettings>();
            if (_memoryCacheService.TryGetValue(_cacheKey, out TaxCoreSettings settings))
            {
                response.Data = settings;
                return response;
            }

            // While a PIN is still required, the response has neither data nor error and nothing
            // is cached, so the next call tries again; pin is used only once this check passes.
            if (_pinService.IsPinRequired(out Int32 pin))
            {
                return response;
            }

            var exportCertificateResponse = await _exportCertificateService.GetCertificateData();
            if (exportCertificateResponse.Success)
            {
                settings = new TaxCoreSettings();
                settings.ApiUrl = exportCertificateResponse.Data.ApiUrl;
                settings.Uid = exportCertificateResponse.Data.UID;
                settings.SubjectName = exportCertificateResponse.Data.SubjectName;
                settings.Pin = pin;
            }
            else
            {
                // settings is still null here, the default left by TryGetValue, so a failed export
                // is not cached and is retried on the next call.
                response.AddError(exportCertificateResponse.Error);
            }


            if (settings != null)
            {
                _memoryCacheService.Set(_cacheKey, settings);
            }
            response.Data = settings;

            return response;
        }
    }
}
