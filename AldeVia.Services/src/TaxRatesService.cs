/*
 * Reads the tax rate groups stored for a secure element, with their categories and rates. It finds
 * the group in force at a given time and checks whether a rate label exists in that group.
 */
using Microsoft.EntityFrameworkCore;
using AldeVia.Models.EF;

namespace AldeVia.Services
{
    public class TaxRatesService
    {
        private readonly SqliteDbContext _context;

        public TaxRatesService(SqliteDbContext context)
        {
            _context = context;
        }

        public List<TaxRateGroup> GetAll(int secureElementId)
        {
            return _context.TaxRateGroups
                           .Include(x => x.TaxCategories)
                           .ThenInclude(x => x.TaxRates)
                           .Where(x => x.SecureElementId == secureElementId)
                           .ToList();
        }

        /// <summary>
        /// The group in force at the given time: the latest one valid from then or before.
        /// </summary>
        public TaxRateGroup? FindActive(int secureElementId, DateTime time)
        {
            // Filtering and sorting run in memory on the full list. Example: with groups valid
            // from times 1 and 5, asking at 3 gives the first group. Groups with the same
            // ValidFrom are decided by the higher Id.
            return GetAll(secureElementId).Where(x => x.ValidFrom <= time)
                                          .OrderByDescending(x => x.ValidFrom)
                                          .ThenByDescending(x => x.Id)
                                          .FirstOrDefault();
        }

        public bool LabelExists(int secureElementId, DateTime time, string label)
        {
            // Gives false when no group is active; the label must match exactly.
            return FindActive(secureElementId, time)?.TaxCategories.SelectMany(x => x.TaxRates).Any(x => x.Label == label) ?? false;
        }
    }
}
