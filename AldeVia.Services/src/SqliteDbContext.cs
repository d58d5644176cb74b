/*
 * Entity Framework Core context over a local SQLite file, exposing tables for settings, tax rates,
 * invoice requests and responses, translations, audit packages and secure elements. It configures
 * itself in OnConfiguring and takes no options from its constructor. OnModelCreating declares the
 * keys and foreign keys that link these entities.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using AldeVia.Models.EF;
using System;
using System.IO;
using System.Text.Json;

namespace AldeVia.Services
{
    using SecureElement = AldeVia.Models.EF.SecureElement;

    public class SqliteDbContext : DbContext
    {
        private ILogger _logger;

        public SqliteDbContext(ILogger<SqliteDbContext> logger)
        {
            _logger = logger;
        }

        public virtual DbSet<ApplicationSettings> ApplicationSettings { get; set; }

        public virtual DbSet<TaxRate> TaxRates { get; set; }
        public virtual DbSet<TaxRateGroup> TaxRateGroups { get; set; }
        public virtual DbSet<TaxCategory> TaxCategories { get; set; }

        public virtual DbSet<InvoiceRequest> InvoiceRequests { get; set; }
        public virtual DbSet<InvoiceRequestItem> InvoiceRequestItems { get; set; }
        public virtual DbSet<InvoiceRequestItemLabel> InvoiceRequestItemLabels { get; set; }
        public virtual DbSet<InvoiceRequestPayment> InvoiceRequestPayments { get; set; }
        public virtual DbSet<InvoiceRequestOptions> InvoiceRequestOptions { get; set; }

        public virtual DbSet<Language> Languages { get; set; }
        public virtual DbSet<Translation> Translations { get; set; }

        public virtual DbSet<InvoiceResponse> InvoiceResponses { get; set; }
        public virtual DbSet<InvoiceResponseTaxItem> InvoiceResponseTaxItems { get; set; }
        public virtual DbSet<InvoiceResponseItem> InvoiceResponseItems { get; set; }

        public virtual DbSet<AuditPackage> AuditPackages { get; set; }

        public virtual DbSet<DeployScript> DeployScripts { get; set; }

        public virtual DbSet<SecureElement> SecureElements { get; set; }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            // Routes EF's log output at Debug level to an empty action, so those messages are
            // discarded rather than written anywhere.
            optionsBuilder.LogTo((string message) => { }, Microsoft.Extensions.Logging.LogLevel.Debug);

            // The database is the file named AldeVia.Data.dll in the application's base directory,
            // which UseSqlite below opens as a SQLite database.
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "AldeVia.Data.dll");
            if (!File.Exists(path))
            {
                // A missing file is only logged; configuration continues, and the connection
                // string still points at that path.
                _logger.LogError($"Can't find data file: {path}!");
            }

            // Migrations are looked up in the assembly that is running this code, the one defining
            // this context.
            optionsBuilder.UseSqlite($"FileName={path}", option => option.MigrationsAssembly(System.Reflection.Assembly.GetExecutingAssembly().FullName));
            base.OnConfiguring(optionsBuilder);
        }

        /// <summary>
        /// Relationships are declared from the dependent side. Tax data forms a chain: a
        /// SecureElement has many TaxRateGroups, each group has many TaxCategories, and each
        /// category has many TaxRates.
        /// </summary>
        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // Maps ApplicationSettings to a table of that exact name.
            modelBuilder.Entity<ApplicationSettings>().ToTable("ApplicationSettings");

            modelBuilder.Entity<TaxRateGroup>(entity =>
            {
                entity.HasOne(x => x.SecureElement)
                .WithMany(x => x.TaxRateGroups)
                .HasForeignKey(x => x.SecureElementId);
            });

            modelBuilder.Entity<TaxCategory>(entity =>
            {
                entity.HasOne(x => x.TaxRateGroup)
                .WithMany(x => x.TaxCategories)
                .HasForeignKey(x => x.TaxRateGroupId);
            });

            modelBuilder.Entity<TaxRate>(entity =>
            {
                entity.HasOne(x => x.TaxCategory)
                .WithMany(x => x.TaxRates)
                .HasForeignKey(x => x.TaxCategoryId);
            });

            // An InvoiceRequest has many Items, each item has many ItemLabels, and the request
            // also has many Payment rows; each child is keyed back to its parent by its foreign
            // key column.
            modelBuilder.Entity<InvoiceRequestItem>(entity =>
            {
                entity.HasOne(x => x.InvoiceRequest)
                .WithMany(x => x.Items)
                .HasForeignKey(x => x.InvoiceRequestId);
            });

            modelBuilder.Entity<InvoiceRequestItemLabel>(entity =>
            {
                entity.HasOne(x => x.InvoiceRequestItem)
                .WithMany(x => x.ItemLabels)
                .HasForeignKey(x => x.InvoiceRequestItemId);
            });

            modelBuilder.Entity<InvoiceRequestPayment>(entity =>
            {
                entity.HasOne(x => x.InvoiceRequest)
                .WithMany(x => x.Payment)
                .HasForeignKey(x => x.InvoiceRequestId);
            });

            // One-to-one where the options row reuses the InvoiceRequest's Id as both its key and
            // its foreign key, so each request has at most one options row. InvoiceResponse and
            // AuditPackage below follow the same pattern.
            modelBuilder.Entity<InvoiceRequestOptions>(entity =>
            {
                entity.HasOne(x => x.InvoiceRequest)
                .WithOne(x => x.Options)
                .HasForeignKey<InvoiceRequestOptions>(x => x.Id);
            });

            // Translation has no single key; a row is identified by the pair Key and LanguageCode,
            // so the same Key may appear once per language.
            modelBuilder.Entity<Translation>(entity =>
            {
                entity.HasKey(x => new { x.Key, x.LanguageCode });
            });

            // An InvoiceResponse likewise has many TaxItems and many Items, each linked by
            // InvoiceResponseId.
            modelBuilder.Entity<InvoiceResponseTaxItem>(entity =>
            {
                entity.HasOne(x => x.InvoiceResponse)
                .WithMany(x => x.TaxItems)
                .HasForeignKey(x => x.InvoiceResponseId);
            });

            modelBuilder.Entity<InvoiceResponseItem>(entity =>
            {
                entity.HasOne(x => x.InvoiceResponse)
                .WithMany(x => x.Items)
                .HasForeignKey(x => x.InvoiceResponseId);
            });

            modelBuilder.Entity<InvoiceResponse>(entity =>
            {
                entity.HasOne(x => x.InvoiceRequest)
                .WithOne(x => x.InvoiceResponse)
                .HasForeignKey<InvoiceResponse>(x => x.Id);
            });

            modelBuilder.Entity<AuditPackage>(entity =>
            {
                entity.HasOne(x => x.InvoiceRequest)
                .WithOne(x => x.AuditPackage)
                .HasForeignKey<AuditPackage>(x => x.Id);
            });

            // A second configuration of AuditPackage. EF applies both calls to the same entity, so
            // a package links one-to-one to its InvoiceRequest by Id and also many-to-one to a
            // SecureElement through SecureElementId.
            modelBuilder.Entity<AuditPackage>(entity =>
            {
                entity.HasOne(x => x.SecureElement)
                .WithMany(x => x.AuditPackages)
                .HasForeignKey(x => x.SecureElementId);
            });

            base.OnModelCreating(modelBuilder);
        }
    }
}
