/*
 * Applies the SQL statements in _scripts that this database has not yet run. It tracks progress as
 * an index stored in the ApplicationSettings row DB_LastScriptIndex.
 */
using Microsoft.EntityFrameworkCore;
using AldeVia.Models.EF;
using AldeVia.Models.Interfaces;

namespace AldeVia.Services
{
    public class DBMigrationService
    {
        private readonly SqliteDbContext _context;
        /// <summary>
        /// Order matters because the stored index counts positions in this array. New statements
        /// must be appended, and existing ones never reordered or removed.
        /// </summary>
        private readonly string[] _scripts = new[]
        {
            "PRAGMA journal_mode = WAL;",
            "DELETE FROM ApplicationSettings WHERE Id=1000;"
        };

        public DBMigrationService(SqliteDbContext context)
        {
            _context = context;
        }

        public void PerformUpdate()
        {
            var dbScriptIndex = _context.ApplicationSettings.Where(x => x.Id == ApplicationSettingsType.DB_LastScriptIndex).SingleOrDefault();
            if (dbScriptIndex == null)
            {
                // A value of -1 means no statement has run yet, so Migrate starts at index 0.
                dbScriptIndex = new ApplicationSettings
                {
                    Id = ApplicationSettingsType.DB_LastScriptIndex,
                    Name = "DB - Last script index",
                    Value = "-1",
                };
                _context.ApplicationSettings.Add(dbScriptIndex);
            }

            var lastScriptIndex = Migrate(int.Parse(dbScriptIndex.Value));
            dbScriptIndex.Value = lastScriptIndex.ToString();

            _context.SaveChanges();
        }

        /// <summary>
        /// Runs the statements after lastScriptIndex and returns the last index. With two
        /// statements, a stored 0 runs only index 1 and returns 1, while a stored 1 runs none.
        /// </summary>
        private int Migrate(int lastScriptIndex)
        {
            for (int i = lastScriptIndex + 1; i < _scripts.Length; i++)
            {
                _context.Database.ExecuteSqlRaw(_scripts[i]);
            }

            return _scripts.Length - 1;
        }
    }
}
