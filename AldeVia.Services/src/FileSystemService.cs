/*
 * Builds and creates the audit folder for each card and writes an audit package to disk as JSON.
 * The settings service is taken from a new scope on each call, so the class itself holds only the
 * scope factory.
 */
using Microsoft.Extensions.DependencyInjection;
using AldeVia.Models.EF;
using AldeVia.Models.Helpers;

namespace AldeVia.Services
{
    public class FileSystemService
    {
        private readonly IServiceScopeFactory _scopeFactory;

        public FileSystemService(IServiceScopeFactory scopeFactory)
        {
            _scopeFactory = scopeFactory;
        }

        /// <summary>
        /// The card's audit folder under ESDC_RootFolder (relative to the program's folder), created when missing.
        /// </summary>
        public string GetAuditFolder(string uid)
        {
            using var scope = _scopeFactory.CreateScope();
            // A missing setting gives an empty root, putting the folder straight under the program
            // folder; an absolute root replaces the base directory in Path.Combine.
            var rootFolder = scope.ServiceProvider.GetRequiredService<ApplicationSettingsService>().Get<string>(ApplicationSettingsType.ESDC_RootFolder) ?? "";
            var folder = Path.Combine(AppContext.BaseDirectory, rootFolder, uid);
            Directory.CreateDirectory(folder);
            return folder;
        }

        public void Save(string path, AuditPackage auditPackage)
        {
            // Overwrites any existing file at the path.
            File.WriteAllText(path, auditPackage.ToJson());
        }
    }
}
