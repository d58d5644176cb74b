/*
 * Looks up display texts by key. For enum values the key is the type name, an underscore and the
 * value's name, so a PaymentType value becomes PaymentType_ followed by its name.
 */
using System.Globalization;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using AldeVia.Models.EF;
using CacheKey = AldeVia.Models.EF.CacheKey;

namespace AldeVia.Services
{
    public class TranslationService
    {
        private readonly SqliteDbContext _context;
        private readonly IMemoryCache _memoryCacheService;
        private readonly LanguageService _languageService;

        public TranslationService(SqliteDbContext context, IMemoryCache memoryCacheService, LanguageService languageService)
        {
            _context = context;
            _memoryCacheService = memoryCacheService;
            _languageService = languageService;
        }

        public string Get(TranslationKey key) => Get(key.ToString());

        public string Get(InvoiceType invoiceType) => Get($"{nameof(InvoiceType)}_{invoiceType}");

        public string Get(TransactionType transactionType) => Get($"{nameof(TransactionType)}_{transactionType}");

        public string Get(PaymentType paymentType) => Get($"{nameof(PaymentType)}_{paymentType}");

        /// <summary>
        /// The text in the request's culture, else in the default language, else the key itself.
        /// </summary>
        private string Get(string key)
        {
            // All translations are loaded once into the memory cache and reused. Changes to the
            // table aren't seen until that cache entry is removed.
            var translations = _memoryCacheService.GetOrCreate(CacheKey.Translations, _ => _context.Translations.AsNoTracking().ToList())!;
            // The first supported language serves as the default, so an empty supported list makes
            // First throw.
            var languages = new[] { CultureInfo.CurrentUICulture.Name, _languageService.GetSupported().First() };

            // A value for the UI culture wins even if the default language has one too. Matching
            // uses the culture's full name, so a culture with a region doesn't fall back to its
            // neutral language.
            return languages.Select(language => translations.FirstOrDefault(x => x.Key == key && x.LanguageCode == language)?.Value)
                            .FirstOrDefault(x => x != null) ?? key;
        }
    }
}
