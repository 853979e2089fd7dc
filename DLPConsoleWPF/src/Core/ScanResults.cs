using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using DLPConsoleWPF.Properties;

namespace DLPConsoleWPF.Core
{
    /// <summary>
    /// One match a scan task recorded: its pattern, the file (folder and name below the scanned
    /// share or drive) and the text around it.
    /// </summary>
    public class ScanMatch
    {
        public Guid PatternId { get; set; }
        public string Path { get; set; }
        public string Prefix { get; set; }
        public string Match { get; set; }
        public string Suffix { get; set; }
    }

    /// <summary>
    /// A scan run's results: each completed target's task database, brought by
    /// DLPScanner.DownloadDB into the scans folder as Scans\&lt;scan id&gt;\&lt;run time&gt;\&lt;target id&gt;.db,
    /// and read in the schema the scanner's Storage writes (DLPScanner's DB/DLPQueries: Stats holds each
    /// pattern's hits in the files with at least 1, 2, 5, 10, 25, 50 or 99 hits; Secrets the matches).
    /// </summary>
    public static class ScanResults
    {
        /// <summary>
        /// The hit thresholds of the Stats columns, as the hit filter offers them.
        /// </summary>
        public static readonly int[] Buckets = { 1, 2, 5, 10, 25, 50, 99 };

        public static string RunFolder(Guid scanId, DateTime runTime)
        {
            return Path.Combine(Settings.Default.ScansFolder, scanId.ToString(), runTime.ToString("yyyyMMdd-HHmmss"));
        }

        public static string TargetDbPath(Guid scanId, DateTime runTime, ScanTarget target)
        {
            return Path.Combine(RunFolder(scanId, runTime), target.Id + ".db");
        }

        private static SQLiteConnection Open(string dbPath)
        {
            var connection = new SQLiteConnection("Data Source=" + dbPath + ";Version=3;Read Only=True");
            connection.Open();
            return connection;
        }

        /// <summary>
        /// Each pattern's hits in the files that have at least bucket hits of it.
        /// </summary>
        public static Dictionary<Guid, long> ReadHits(string dbPath, int bucket)
        {
            if (Array.IndexOf(Buckets, bucket) < 0)
                throw new ArgumentOutOfRangeException("bucket");
            var hits = new Dictionary<Guid, long>();
            using (var connection = Open(dbPath))
            using (var command = new SQLiteCommand("SELECT PatternId, SUM(TotalHitsCount" + bucket + ") FROM Stats GROUP BY PatternId", connection))
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                    hits[new Guid(reader.GetString(0))] = reader.GetInt64(1);
            }
            return hits;
        }

        /// <summary>
        /// The recorded matches, file by file, of the given patterns (all when null).
        /// </summary>
        public static List<ScanMatch> ReadMatches(string dbPath, ICollection<Guid> patternIds)
        {
            var matches = new List<ScanMatch>();
            using (var connection = Open(dbPath))
            using (var command = new SQLiteCommand(
                "SELECT s.PatternId, d.Path, f.Name, s.Prefix, s.Match, s.Suffix FROM Secrets s " +
                "JOIN Files f ON f.DomainId = s.DomainId AND f.HostId = s.HostId AND f.ResourceId = s.ResourceId AND f.FileId = s.FileId " +
                "JOIN Folders d ON d.DomainId = s.DomainId AND d.HostId = s.HostId AND d.ResourceId = s.ResourceId AND d.FolderId = s.FolderId " +
                "ORDER BY d.Path, f.Name, s.SecretId", connection))
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    var patternId = new Guid(reader.GetString(0));
                    if (patternIds != null && !patternIds.Contains(patternId))
                        continue;
                    string folder = reader.GetString(1);
                    matches.Add(new ScanMatch
                    {
                        PatternId = patternId,
                        Path = folder.Length == 0 ? reader.GetString(2) : folder + "\\" + reader.GetString(2),
                        Prefix = reader.IsDBNull(3) ? "" : reader.GetString(3),
                        Match = reader.IsDBNull(4) ? "" : reader.GetString(4),
                        Suffix = reader.IsDBNull(5) ? "" : reader.GetString(5)
                    });
                }
            }
            return matches;
        }
    }
}
