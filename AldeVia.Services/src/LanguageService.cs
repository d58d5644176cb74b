/*
 * Lists the supported language codes from the database, caching the list in memory after the first
 * read.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using CacheKey = AldeVia.Models.EF.CacheKey;

namespace AldeVia.Services
{
    public class LanguageService
    {
        private readonly SqliteDbContext _context;
        private readonly IMemoryCache _memoryCacheService;

        public LanguageService(SqliteDbContext context, IMemoryCache memoryCacheService)
        {
            _context = context;
            _memoryCacheService = memoryCacheService;
        }

        /// <summary>
        /// The supported languages in the order they were added; the first is the default.
        /// </summary>
        public List<string> GetSupported()
        {
            return _memoryCacheService.GetOrCreate(CacheKey.SupportedLanguages,
                _ => _context.Languages.FromSqlRaw("SELECT * FROM Language ORDER BY rowid").Select(x => x.Code).ToList())!;
        }
    }
}
