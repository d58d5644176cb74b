/*
 * Picks a request culture from the Accept-Language header among a fixed list of supported language
 * names, and falls back to the first name in that list when none matches.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Localization;
using Microsoft.Extensions.Primitives;

namespace AldeVia.Api.Helpers
{
    public class CustomRequestCultureProvider : RequestCultureProvider
    {
        private readonly IEnumerable<string> _supportedLanguages;

        public CustomRequestCultureProvider(IEnumerable<string> supportedLanguages)
        {
            _supportedLanguages = supportedLanguages;
        }

        public override Task<ProviderCultureResult> DetermineProviderCultureResult(HttpContext httpContext)
        {
            if (httpContext == null)
            {
                throw new ArgumentNullException(nameof(httpContext));
            }

            // First() throws on an empty list, so at least one supported language is required.
            var defaultLanguage = _supportedLanguages.First();

            if (httpContext.Request.Headers.TryGetValue("Accept-Language", out StringValues acceptLanguageHeaderValues))
            {
                var preferredCultures = acceptLanguageHeaderValues
                    .SelectMany(x => x.Split(','))
                    .Select(x => x.Split(';')[0].Trim());

                // Intersect keeps the order of the supported list, compares exact case-sensitive
                // strings and ignores quality values: supported [sr-Cyrl, en] with header
                // "en-US,en;q=0.9,sr-Cyrl;q=0.8" yields sr-Cyrl, not en.
                var matchedCulture = _supportedLanguages.Intersect(preferredCultures).FirstOrDefault();

                if (matchedCulture != null)
                {
                    defaultLanguage = matchedCulture;
                }
            }

            return Task.FromResult(new ProviderCultureResult(defaultLanguage));
        }
    }
}
