using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.EntityClient;
using System.Data.Entity.Infrastructure;
using System.Data.SQLite;
using System.Data.SQLite.EF6;
using System.Linq;
using System.Security.Cryptography;

namespace DLPConsoleWPF.Core
{
    /// <summary>
    /// Registers System.Data.SQLite as Entity Framework's provider, so the console needs no provider
    /// section in its configuration file.
    /// </summary>
    public class DLPDbConfiguration : DbConfiguration
    {
        public DLPDbConfiguration()
        {
            SetProviderFactory("System.Data.SQLite", SQLiteFactory.Instance);
            SetProviderFactory("System.Data.SQLite.EF6", SQLiteProviderFactory.Instance);
            SetProviderServices("System.Data.SQLite", (DbProviderServices)SQLiteProviderFactory.Instance.GetService(typeof(DbProviderServices)));
            SetProviderFactoryResolver(new ProviderFactoryResolver());
        }

        /// <summary>
        /// The .NET Standard build of System.Data.SQLite does not tell its connections' factory.
        /// </summary>
        private class ProviderFactoryResolver : IDbProviderFactoryResolver
        {
            public DbProviderFactory ResolveProviderFactory(DbConnection connection)
            {
                if (connection is SQLiteConnection)
                    return SQLiteFactory.Instance;
                if (connection is EntityConnection)
                    return EntityProviderFactory.Instance;
                return DbProviderFactories.GetFactory(connection);
            }
        }
    }

    /// <summary>
    /// The console's database: one SQLite file beside the program, opened with the password the
    /// user sets at the first start and gives at each later one (CheckPassword). Its tables are made by the
    /// creation script (DB/Resource.resx, "create"); nothing here creates or alters them. One
    /// shared context serves the whole console; callers lock DbLock around its use.
    /// </summary>
    [DbConfigurationType(typeof(DLPDbConfiguration))]
    public class DLPDbContext : DbContext
    {
        /// <summary>
        /// How SaveChanges treats edited patterns (criteria), with their removal from scans: saved
        /// with everything else (chmSave), held back while the settings dialog is open
        /// (chmPending), or undone (chmRollback, after which the mode returns to chmSave).
        /// </summary>
        public enum CriteriaHandlingModes
        {
            chmPending,
            chmSave,
            chmRollback
        }

        public const string DLPDbName = "DLP.db";

        private static readonly object InstanceLock = new object();
        private static DLPDbContext _instance;
        private readonly object _dbLock = new object();

        static DLPDbContext()
        {
            Database.SetInitializer<DLPDbContext>(null);
        }

        private DLPDbContext()
            : base(CreateConnection(), true)
        {
            CriteriaHandlingMode = CriteriaHandlingModes.chmSave;
        }

        /// <summary>
        /// Must be set before Instance is first used.
        /// </summary>
        public static string Password { get; set; }

        /// <summary>
        /// The shared context, made on first use; a failure to make it comes out as DLPDbException.
        /// </summary>
        public static DLPDbContext Instance
        {
            get
            {
                lock (InstanceLock)
                {
                    if (_instance == null)
                    {
                        try
                        {
                            _instance = new DLPDbContext();
                        }
                        catch (Exception ex)
                        {
                            throw new DLPDbException(ex);
                        }
                    }
                    return _instance;
                }
            }
        }

        /// <summary>
        /// Discards the shared context, e.g. one opened with a wrong password.
        /// </summary>
        public static void DropInstance()
        {
            lock (InstanceLock)
            {
                if (_instance != null)
                {
                    _instance.Dispose();
                    _instance = null;
                }
            }
        }

        public static IObjectContextAdapter ObjectContextAdapter
        {
            get { return Instance; }
        }

        public object DbLock
        {
            get { return _dbLock; }
        }

        /// <summary>
        /// A context of its own, outside the shared one's cache; the caller disposes it.
        /// </summary>
        public DLPDbContext NonCachedContext
        {
            get { return new DLPDbContext(); }
        }

        public CriteriaHandlingModes CriteriaHandlingMode { get; set; }

        public DbSet<Scan> Scans { get; set; }
        public DbSet<PatternDefinition> Patterns { get; set; }
        public DbSet<HostGroup> HostGroups { get; set; }
        public DbSet<Host> Hosts { get; set; }
        public DbSet<Share> Shares { get; set; }
        public DbSet<ScanTarget> ScanTargets { get; set; }
        public DbSet<ScanPattern> ScanPatterns { get; set; }

        private static DbConnection CreateConnection()
        {
            var builder = new SQLiteConnectionStringBuilder
            {
                DataSource = DLPDbName,
                ForeignKeys = true,
                BinaryGUID = true
            };
            var connection = new SQLiteConnection(builder.ConnectionString);
            connection.StateChange += CheckPassword;
            return connection;
        }

        /// <summary>
        /// The served System.Data.SQLite encrypts a file only with the vendor's licensed encryption
        /// extension, which the product does not have, so the file is not encrypted: the password
        /// set at the first start is kept as a salted hash (DbPassword) and each opening checks it.
        /// The first opening after the creation script stores it; a wrong one is refused.
        /// </summary>
        private static string _checkedPassword;

        private static void CheckPassword(object sender, StateChangeEventArgs e)
        {
            var connection = (SQLiteConnection)sender;
            if (e.CurrentState != ConnectionState.Open || Password == null || Password == _checkedPassword)
                return;
            using (var exists = new SQLiteCommand("SELECT count(*) FROM sqlite_master WHERE type = 'table' AND name = 'DbPassword'", connection))
                if ((long)exists.ExecuteScalar() == 0)
                    return;
            using (var read = new SQLiteCommand("SELECT Salt, Hash FROM DbPassword", connection))
            using (var reader = read.ExecuteReader())
            {
                if (reader.Read())
                {
                    if (HashPassword((byte[])reader["Salt"]).SequenceEqual((byte[])reader["Hash"]))
                    {
                        _checkedPassword = Password;
                        return;
                    }
                    reader.Close();
                    connection.Close();
                    throw new UnauthorizedAccessException("Incorrect database password");
                }
            }
            var salt = new byte[16];
            using (var random = RandomNumberGenerator.Create())
                random.GetBytes(salt);
            using (var write = new SQLiteCommand("INSERT INTO DbPassword (Salt, Hash) VALUES (@salt, @hash)", connection))
            {
                write.Parameters.AddWithValue("@salt", salt);
                write.Parameters.AddWithValue("@hash", HashPassword(salt));
                write.ExecuteNonQuery();
            }
            _checkedPassword = Password;
        }

        private static byte[] HashPassword(byte[] salt)
        {
            using (var pbkdf2 = new Rfc2898DeriveBytes(Password, salt, 10000, HashAlgorithmName.SHA256))
                return pbkdf2.GetBytes(32);
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            modelBuilder.Entity<HostGroup>()
                .HasMany(g => g.Hosts)
                .WithMany(h => h.HostGroups)
                .Map(m => m.ToTable("HostGroupHost").MapLeftKey("HostGroupId").MapRightKey("HostId"));

            modelBuilder.Entity<Share>().HasKey(s => new { s.HostId, s.Id });
            modelBuilder.Entity<Host>()
                .HasMany(h => h.Shares)
                .WithRequired(s => s.Host)
                .HasForeignKey(s => s.HostId);

            modelBuilder.Entity<ScanTarget>().HasKey(t => new { t.ScanId, t.Id });
            modelBuilder.Entity<ScanTarget>()
                .HasRequired(t => t.Scan)
                .WithMany(s => s.Targets)
                .HasForeignKey(t => t.ScanId);
            modelBuilder.Entity<ScanTarget>()
                .HasRequired(t => t.Share)
                .WithMany()
                .HasForeignKey(t => new { t.HostId, t.ShareId });

            modelBuilder.Entity<ScanPattern>().HasKey(p => new { p.ScanId, p.PatternId });
            modelBuilder.Entity<ScanPattern>()
                .HasRequired(p => p.Scan)
                .WithMany(s => s.Patterns)
                .HasForeignKey(p => p.ScanId);

            modelBuilder.Entity<ScanHistory>()
                .HasRequired(h => h.Scan)
                .WithMany(s => s.HistoryList)
                .HasForeignKey(h => h.ScanId);

            modelBuilder.Entity<ScanTargetDefinition>().HasKey(d => new { d.ScanId, d.Id });
            modelBuilder.Entity<Scan>()
                .HasMany(s => s.ScanTargetDefinitions)
                .WithRequired()
                .HasForeignKey(d => d.ScanId);
            modelBuilder.Entity<HostGroupScanTargetDefinition>();
            modelBuilder.Entity<HostScanTargetDefinition>();
            modelBuilder.Entity<AllSharesScanTargetDefinition>();
            modelBuilder.Entity<RiskSharesTargetDefinition>();
            modelBuilder.Entity<TypeSharesTargetDefinition>();
            modelBuilder.Entity<ShareScanTargetDefinition>();
            modelBuilder.Entity<FolderScanTargetDefinition>();
            modelBuilder.Entity<LocalDriveScanTargetDefinition>();
        }

        /// <summary>
        /// Saves as CriteriaHandlingMode says for the edited patterns; everything else is saved.
        /// </summary>
        public override int SaveChanges()
        {
            // Patterns, and their removal from scans (DLPPatternsModel.Remove).
            var edited = ChangeTracker.Entries()
                .Where(e => e.Entity is PatternDefinition || (e.Entity is ScanPattern && e.State == EntityState.Deleted))
                .Where(e => e.State != EntityState.Unchanged && e.State != EntityState.Detached)
                .ToList();
            if (CriteriaHandlingMode == CriteriaHandlingModes.chmPending && edited.Count > 0)
            {
                // Held back: marked unchanged for this save, then put back as they were.
                var states = edited.Select(e => e.State).ToList();
                edited.ForEach(e => e.State = EntityState.Unchanged);
                try
                {
                    return base.SaveChanges();
                }
                finally
                {
                    for (int i = 0; i < edited.Count; i++)
                        edited[i].State = states[i];
                }
            }
            if (CriteriaHandlingMode == CriteriaHandlingModes.chmRollback)
            {
                foreach (var entry in edited)
                {
                    if (entry.State == EntityState.Added)
                    {
                        entry.State = EntityState.Detached;
                    }
                    else
                    {
                        entry.State = EntityState.Unchanged;
                        entry.Reload();
                    }
                }
                CriteriaHandlingMode = CriteriaHandlingModes.chmSave;
            }
            return base.SaveChanges();
        }
    }
}
