/*
 * Runs manual database checks against SQLite. testSqlite only opens and closes a connection to a
 * local Test.db. dlpDBTest saves a small linked graph of hosts, shares, a host group, a scan and
 * patterns through the shared DLPDbContext. entityTest first calls testSqlite, so a failed
 * connection stops it before any Entity Framework work, and then writes and reads one row through
 * a separate BubkiContext on a provider-created connection.
 */
using DLPConsoleWPF.Core;
using System;
using System.Collections.Generic;
using System.Data.EntityClient;
using System.Data.SQLite;
using System.Data.SqlClient;
using System.Linq;

namespace DLPConsoleWPF.Test
{
    public class SqliteTest
    {
        /// <summary>
        /// Returns true whenever the open succeeds; a failed open throws instead of returning
        /// false.
        /// </summary>
        public static bool testSqlite()
        {
            var connectionString = "Data Source=Test.db; Journal Mode=wal; Pooling = On;";

            using (SQLiteConnection conn = new SQLiteConnection(connectionString))
            {
                conn.Open();
            }

            return true;
        }

        public static void dlpDBTest()
        {
            // Holding the context's DbLock keeps other users of the shared DLPDbContext from
            // interleaving with these adds and the final save.
            lock (DLPDbContext.Instance.DbLock)
            {
                var host1 = new Host
                {
                    Name = "host1",
                    Id = Guid.NewGuid()
                };
                var host2 = new Host
                {
                    Name = "host2",
                    Id = Guid.NewGuid()
                };
                var share1 = new Share
                {
                    Id = Guid.NewGuid(),
                    Name = "share1",
                    Host = host1
                };
                var share2 = new Share
                {
                    Id = Guid.NewGuid(),
                    Name = "share2",
                    Host = host2
                };
                // Links are set on both sides: each share points to its host and is also added to
                // that host's Shares.
                host1.Shares.Add(share1);
                host2.Shares.Add(share2);

                var hostgroup1 = new HostGroup { Name = "group1", Id = Guid.NewGuid() };
                hostgroup1.Hosts.Add(host1);
                hostgroup1.Hosts.Add(host2);

                var scan1 = new Scan { Name = "TestScan1" };
                var target1 = new ScanTarget(scan1, share1) { UncPath = "XYZ" };
                // The three history entries are spaced one second apart so each has a distinct
                // ScanDateTime.
                var historyList = new List<ScanHistory>
                {
                    new ScanHistory() { Scan = scan1, ScanDateTime = DateTime.Now },
                    new ScanHistory() { Scan = scan1, ScanDateTime = DateTime.Now.AddSeconds(1) },
                    new ScanHistory() { Scan = scan1, ScanDateTime = DateTime.Now.AddSeconds(2) }
                };
                scan1.HistoryList = historyList;

                var patternGroup1 = new PatternDefinition
                {
                    Name = "Credit Cards",
                    Id = Guid.NewGuid(),
                    Type = (long)DLPPatternTypes.Group
                };

                var pattern1 = new PatternDefinition
                {
                    Name = "CC: VISA",
                    Id = Guid.NewGuid(),
                    Type = (long)DLPPatternTypes.Regex,
                    Parent = patternGroup1
                };

                // Links the scan to the pattern group, not directly to the child VISA pattern.
                var scanPattern1 = new ScanPattern(scan1, patternGroup1);

                DLPDbContext.Instance.Hosts.Add(host1);
                DLPDbContext.Instance.Hosts.Add(host2);
                DLPDbContext.Instance.Scans.Add(scan1);
                DLPDbContext.Instance.ScanTargets.Add(target1);
                DLPDbContext.Instance.Patterns.Add(patternGroup1);
                DLPDbContext.Instance.Patterns.Add(pattern1);
                DLPDbContext.Instance.HostGroups.Add(hostgroup1);
                DLPDbContext.Instance.ScanPatterns.Add(scanPattern1);
                // A single SaveChanges writes the whole graph built above in one call.
                DLPDbContext.Instance.SaveChanges();
            }
        }

        public static void entityTest()
        {
            testSqlite();

            var connectionString = "Data Source=Test.db; Version=3; Journal Mode=wal; Pooling = On;";

            var entityConnBldr = new EntityConnectionStringBuilder()
            {
                Provider = "System.Data.SQLite",
                ProviderConnectionString =
                    (new SqlConnectionStringBuilder()
                        {
                            DataSource = "Test.db",
                            Pooling = false
                        }).ConnectionString
            };
            var modelConnectionString = entityConnBldr.ConnectionString;

            // A null initializer turns off Entity Framework's database initialization for
            // BubkiContext, which is why the Bubki table is created below with raw SQL.
            System.Data.Entity.Database.SetInitializer<BubkiContext>(null);

            System.Data.Common.DbConnection connection = null;
            // Looks up the SQLite provider by its invariant name and builds a connection from it,
            // using the Version=3 string rather than the Entity Framework string built above.
            var f = System.Data.Common.DbProviderFactories.GetFactory("System.Data.SQLite");
            connection = f.CreateConnection();
            connection.ConnectionString = connectionString;

            var new_guid = Guid.NewGuid();
            using (var db = new BubkiContext(connection))
            {
                // Creating the table throws once it already exists, as on a second run against the
                // same Test.db; the empty catch lets the insert go ahead either way.
                try
                {
                    db.Database.ExecuteSqlCommand(
                        "create table Bubki(" +
                        "Id INTEGER PRIMARY KEY, " +
                        "Guid uniqueidentifier, " +
                        "DateTime DateTimE, " +
                        "Name String)");
                }
                catch (Exception)
                {

                }

                // The fresh Guid set here is the key the second context uses to find this row
                // again.
                var blog = new Bubka { Name = "buy", DateTime = DateTime.Now, Guid = new_guid };
                db.Bubki.Add(blog);
                db.SaveChanges();
            }

            // A second context on the same connection object reads every row back and then looks
            // up the one just saved by its Guid.
            using (var db = new BubkiContext(connection))
            {
                var b = db.Bubki.ToList();
                var k = db.Bubki.Where(x => x.Guid == new_guid).FirstOrDefault();
            }
        }

    }
}
