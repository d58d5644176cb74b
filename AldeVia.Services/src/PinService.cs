/*
 * Keeps the entered PIN in the memory cache under the IsPinRequired key, and treats a PIN of 0 as
 * no PIN.
 */
using Microsoft.Extensions.Caching.Memory;
using CacheKey = AldeVia.Models.EF.CacheKey;

namespace AldeVia.Services
{
    public class PinService
    {
        private readonly IMemoryCache _memoryCacheService;

        private readonly CacheKey _cacheKey = CacheKey.IsPinRequired;

        public PinService(IMemoryCache memoryCacheService)
        {
            _memoryCacheService = memoryCacheService;
        }

        public bool IsPinRequired(out int pin)
        {
            pin = _memoryCacheService.TryGetValue(_cacheKey, out int cachedPin) ? cachedPin : default;
            // A missing entry and a cached 0 both give pin 0 and true, so 0 can never serve as an
            // entered PIN.
            return pin == default;
        }

        public void SetPin(int pin)
        {
            // Clearing the PIN also removes the cached TaxCore settings, so they are not reused
            // while no PIN is set.
            if (pin == default)
            {
                _memoryCacheService.Remove(_cacheKey);
                _memoryCacheService.Remove(CacheKey.TaxCoreSettings);
            }
            else
            {
                _memoryCacheService.Set(_cacheKey, pin);
            }
        }
    }
}
