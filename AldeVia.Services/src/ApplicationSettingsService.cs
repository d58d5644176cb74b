/*
 * Reads and writes the application settings rows in SQLite, converting stored values to the type
 * asked for. It also keeps a device serial number, creating one on first use, and writes a
 * lock-time row used to take the database write lock.
 */
using System.Globalization;
using Microsoft.EntityFrameworkCore;
using AldeVia.Models.EF;
using AldeVia.Models.Helpers;

namespace AldeVia.Services
{
    public class ApplicationSettingsService
    {
        private readonly SqliteDbContext _context;

        public ApplicationSettingsService(SqliteDbContext context)
        {
            _context = context;
        }

        public T? Get<T>(ApplicationSettingsType type)
        {
            var value = _context.ApplicationSettings.AsNoTracking().SingleOrDefault(x => x.Id == type)?.Value;
            // A missing row gives a null value and so default(T), for example 0 for int.
            // Conversion uses the invariant culture, so "1.5" parses the same under any locale,
            // and a value that does not convert makes ChangeType throw.
            return value.HasValue() ? (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture) : default;
        }

        public List<ApplicationSettings> GetAll()
        {
            return _context.ApplicationSettings.AsNoTracking().OrderBy(x => x.Id).ToList();
        }

        public void Update(IEnumerable<ApplicationSettings> applicationSettings)
        {
            foreach (var setting in applicationSettings)
            {
                // Single throws if a setting id has no row; the rows are tracked here (no
                // AsNoTracking), so the one SaveChanges call writes all the new values.
                _context.ApplicationSettings.Single(x => x.Id == setting.Id).Value = setting.Value;
            }

            _context.SaveChanges();
        }

        public string ResetDeviceSerialNumber()
        {
            // Takes 16 upper-case hexadecimal characters from a new GUID and replaces any stored
            // serial.
            var serialNumber = Guid.NewGuid().ToString("N").Substring(0, 16).ToUpperInvariant();
            Update(new[] { new ApplicationSettings { Id = ApplicationSettingsType.ESDC_DeviceSerialNumber, Value = serialNumber } });
            return serialNumber;
        }

        public string GetDeviceSerialNumber()
        {
            var serialNumber = Get<string>(ApplicationSettingsType.ESDC_DeviceSerialNumber);
            // The first call on a device with no stored serial creates and saves one, so later
            // calls return the same value.
            return serialNumber.HasValue() ? serialNumber : ResetDeviceSerialNumber();
        }

        /// <summary>
        /// Writes inside the open transaction, so SQLite's write lock is held until it ends.
        /// </summary>
        public async Task AcquireLock()
        {
            // The {0} and {1} placeholders are sent by ExecuteSqlRawAsync as SQL parameters, not
            // spliced into the text.
            await _context.Database.ExecuteSqlRawAsync("UPDATE ApplicationSettings SET Value = {0} WHERE Id = {1}",
                DateTime.Now.ToIso8601(), (int)ApplicationSettingsType.DB_LockTime);
        }
    }
}
