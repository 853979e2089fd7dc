/*
 * Writes one scan task's results into a SQLite file that Init creates. Every later insert, update
 * and delete runs on the single connection and open transaction that Init leaves behind, and
 * FinalizeDB commits them and closes the file, so Init must come first and FinalizeDB last.
 * Domain, host and resource ids come from the ResourceTree passed in: each InsertXIfNotExists
 * looks the name up there, and only on a miss takes the next id from the tree, inserts the row and
 * records it in the tree, so one name gets one row. Folder, file and secret ids are supplied by
 * the caller, and all SQL goes through Execute with positional @pN parameters.
 */
using System;
using System.IO;
using DLPScanner.DB;
using Mono.Data.Sqlite;
using NLog;

namespace DLPScanner
{
    /// <summary>
    /// A scan task's results in its own SQLite file: the domain, host and resource scanned, its
    /// folders and files, each match (secret) with its context, per-file and per-pattern
    /// statistics and the resource's totals. The tables are those of DLPQueries.DLPCreationScript.
    /// Everything is written in one transaction that FinalizeDB commits.
    /// </summary>
    public class Storage
    {
        /// <summary>
        /// Stored as an int in the Flags column; InsertSummarySecretsFromChild copies only rows
        /// whose Flags equal None, so a secret marked CutOff is never carried into a summary
        /// pattern.
        /// </summary>
        public enum SecretFlags
        {
            None = 0,
            CutOff = 1
        }

        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Lookup table and id source for domains, hosts and resources; the file itself is never
        /// queried for them.
        /// </summary>
        private readonly ResourceTree _tree;
        /// <summary>
        /// Null before Init and after FinalizeDB; while set, every command joins _transaction.
        /// </summary>
        private SqliteConnection _connection;
        private SqliteTransaction _transaction;

        public Storage(ResourceTree tree)
        {
            _tree = tree;
        }

        /// <summary>
        /// Creates the file afresh (a file of an earlier run with the same name is replaced) and
        /// its tables.
        /// </summary>
        public void Init(string dbFileName)
        {
            try
            {
                // Deleting first makes the creation script run on an empty file; if the old file
                // can't be deleted, File.Delete throws and the catch below turns that into
                // DbException.
                if (File.Exists(dbFileName))
                    File.Delete(dbFileName);
                _connection = new SqliteConnection("Data Source=" + dbFileName + ";Version=3");
                _connection.Open();
                _transaction = _connection.BeginTransaction();
                Execute(DLPQueries.DLPCreationScript);
                // The tables are there at once, even for a task that is stopped before it runs.
                _transaction.Commit();
                // This second transaction holds all result writes until FinalizeDB commits it.
                _transaction = _connection.BeginTransaction();
                logger.Info("Task database {0} created", dbFileName);
            }
            catch (Exception e)
            {
                logger.Error("Couldn't create task database {0}: {1}", dbFileName, e);
                // Every failure here (deleting, opening, the script, the commit) reaches the
                // caller as a DbException carrying only the message; the full exception goes to
                // the log.
                throw new DbException(e.Message);
            }
        }

        /// <summary>
        /// Guid values are bound as their string form (Guid.ToString(), hyphenated), every other
        /// value as is, so PatternId columns hold text and match only that same string form.
        /// </summary>
        private SqliteCommand Command(string sql, object[] values)
        {
            var command = new SqliteCommand(sql, _connection, _transaction);
            for (int i = 0; i < values.Length; i++)
                command.Parameters.AddWithValue("@p" + i, values[i] is Guid ? values[i].ToString() : values[i]);
            return command;
        }

        /// <summary>Runs sql with values bound to @p0, @p1, ...; returns the rows changed.</summary>
        private int Execute(string sql, params object[] values)
        {
            // The command is disposed after each call; Init's creation script comes through here
            // with no values.
            using (var command = Command(sql, values))
                return command.ExecuteNonQuery();
        }

        public long InsertDomainIfNotExists(string domainName)
        {
            long id;
            // A null domain name is looked up and stored as the empty string, so null and "" are
            // the same domain; host and resource names get no such mapping.
            if (!_tree.GetDomainId(domainName ?? "", out id))
            {
                // The id is recorded in the tree only after the INSERT returns, so an INSERT that
                // throws leaves the name unknown to the tree.
                id = _tree.CalcNextDomainId();
                Execute("INSERT INTO Domains (DomainId, Name) VALUES (@p0, @p1)", id, domainName ?? "");
                _tree.InsertDomain(id, domainName ?? "");
            }
            return id;
        }

        public long InsertHostIfNotExists(long domainId, string hostName)
        {
            long id;
            if (!_tree.GetHostId(domainId, hostName, out id))
            {
                // The next host id is asked for within the domain, and the row is keyed by both
                // ids.
                id = _tree.CalcNextHostId(domainId);
                Execute("INSERT INTO Hosts (DomainId, HostId, Name) VALUES (@p0, @p1, @p2)", domainId, id, hostName);
                _tree.InsertHost(domainId, id, hostName);
            }
            return id;
        }

        public long InsertResourceIfNotExists(long domainId, long hostId, string resourceName, int resourceType)
        {
            long id;
            if (!_tree.GetResourceId(domainId, hostId, resourceName, out id))
            {
                // Resource ids are asked for within the domain and host; resourceType is stored as
                // given in the Type column.
                id = _tree.CalcNextResourceId(domainId, hostId);
                Execute("INSERT INTO Resources (DomainId, HostId, ResourceId, Name, Type) VALUES (@p0, @p1, @p2, @p3, @p4)",
                    domainId, hostId, id, resourceName, resourceType);
                _tree.InsertResource(domainId, hostId, id, resourceName);
            }
            return id;
        }

        public void InsertDirectory(long domainId, long hostId, long resourceId, long folderId, string path)
        {
            // Nothing here checks folderId or path for duplicates.
            Execute("INSERT INTO Folders (DomainId, HostId, ResourceId, FolderId, Path) VALUES (@p0, @p1, @p2, @p3, @p4)",
                domainId, hostId, resourceId, folderId, path);
        }

        public void InsertFile(long domainId, long hostId, long resourceId, long folderId, long fileId, string name)
        {
            Execute("INSERT INTO Files (DomainId, HostId, ResourceId, FolderId, FileId, Name) VALUES (@p0, @p1, @p2, @p3, @p4, @p5)",
                domainId, hostId, resourceId, folderId, fileId, name);
        }

        public void InsertSecret(long domainId, long hostId, long resourceId, long folderId, long fileId, long secretId,
            Guid patternId, string prefix, string match, string suffix, SecretFlags flags)
        {
            Execute("INSERT INTO Secrets (DomainId, HostId, ResourceId, FolderId, FileId, SecretId, PatternId, Prefix, Match, Suffix, Flags) " +
                    "VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10)",
                domainId, hostId, resourceId, folderId, fileId, secretId, patternId, prefix, match, suffix, (int)flags);
        }

        /// <summary>
        /// A plain INSERT of one pattern's hit count in one file; a second call for the same file
        /// and pattern writes another row unless the table's key rejects it.
        /// </summary>
        public void InsertSecretStat(long domainId, long hostId, long resourceId, long folderId, long fileId, Guid patternId, long hitsCount)
        {
            Execute("INSERT INTO SecretStats (DomainId, HostId, ResourceId, FolderId, FileId, PatternId, HitsCount) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6)",
                domainId, hostId, resourceId, folderId, fileId, patternId, hitsCount);
        }

        private const string FileSecrets = "DomainId = @p0 AND HostId = @p1 AND ResourceId = @p2 AND FileId = @p3 AND PatternId = @p4";

        /// <summary>Keeps the first keepCount secrets of the pattern in the file and deletes the rest.</summary>
        public void DeleteSecrets(long domainId, long hostId, long resourceId, long folderId, long fileId, Guid patternId, long keepCount)
        {
            // Example: with keepCount 3 and secrets numbered 1 to 5, the subquery picks the rowids
            // of secrets 1, 2 and 3 and the DELETE removes 4 and 5. keepCount 0 makes the subquery
            // empty and deletes them all; a negative LIMIT means no limit in SQLite, so a negative
            // keepCount deletes none.
            Execute("DELETE FROM Secrets WHERE " + FileSecrets + " AND rowid NOT IN " +
                    "(SELECT rowid FROM Secrets WHERE " + FileSecrets + " ORDER BY SecretId LIMIT @p5)",
                domainId, hostId, resourceId, fileId, patternId, keepCount);
        }

        /// <summary>
        /// Copies at most maxCount of the child pattern's matches in the file to the summary
        /// pattern, numbered on from lastSecretId; returns how many were copied.
        /// </summary>
        public long InsertSummarySecretsFromChild(long domainId, long hostId, long resourceId, long folderId, long fileId,
            Guid summaryId, Guid childId, long lastSecretId, long maxCount)
        {
            // Child rows with Flags None are ordered by SecretId and cut to maxCount; each copy
            // gets summaryId as PatternId and lastSecretId plus its row number as SecretId.
            // Example: lastSecretId 10 and child secrets 4, 7 and 9 give summary secrets 11, 12
            // and 13, and the method returns 3, so lastSecretId plus the result is the last number
            // used.
            return Execute("INSERT INTO Secrets (DomainId, HostId, ResourceId, FolderId, FileId, SecretId, PatternId, Prefix, Match, Suffix, Flags) " +
                           "SELECT DomainId, HostId, ResourceId, FolderId, FileId, @p5 + ROW_NUMBER() OVER (ORDER BY SecretId), @p6, Prefix, Match, Suffix, Flags " +
                           "FROM Secrets WHERE " + FileSecrets + " AND Flags = @p7 ORDER BY SecretId LIMIT @p8",
                domainId, hostId, resourceId, fileId, childId, lastSecretId, summaryId, (int)SecretFlags.None, maxCount);
        }

        /// <summary>Deletes all the pattern's secrets in the file.</summary>
        public void RemoveSecrets(long domainId, long hostId, long resourceId, long folderId, long fileId, Guid patternId)
        {
            // Unlike DeleteSecrets, this keeps none, whatever their Flags.
            Execute("DELETE FROM Secrets WHERE " + FileSecrets, domainId, hostId, resourceId, fileId, patternId);
        }

        /// <summary>A pattern's totals over the resource: hits and files with at least 1, 2, 5, 10, 25, 50, 99 hits.</summary>
        public void InsertStat(long domainId, long hostId, long resourceId, Guid patternId,
            long totalHitsCount1, long totalHitsCount2, long totalHitsCount5, long totalHitsCount10,
            long totalHitsCount25, long totalHitsCount50, long totalHitsCount99,
            long totalFilesCount1, long totalFilesCount2, long totalFilesCount5, long totalFilesCount10,
            long totalFilesCount25, long totalFilesCount50, long totalFilesCount99)
        {
            // The eighteen values bind in the order of the column list, so two swapped arguments
            // at a call land in each other's columns with no error.
            Execute("INSERT INTO Stats (DomainId, HostId, ResourceId, PatternId, " +
                    "TotalHitsCount1, TotalHitsCount2, TotalHitsCount5, TotalHitsCount10, TotalHitsCount25, TotalHitsCount50, TotalHitsCount99, " +
                    "TotalFilesCount1, TotalFilesCount2, TotalFilesCount5, TotalFilesCount10, TotalFilesCount25, TotalFilesCount50, TotalFilesCount99) " +
                    "VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11, @p12, @p13, @p14, @p15, @p16, @p17)",
                domainId, hostId, resourceId, patternId,
                totalHitsCount1, totalHitsCount2, totalHitsCount5, totalHitsCount10, totalHitsCount25, totalHitsCount50, totalHitsCount99,
                totalFilesCount1, totalFilesCount2, totalFilesCount5, totalFilesCount10, totalFilesCount25, totalFilesCount50, totalFilesCount99);
        }

        public void UpdateResource(long domainId, long hostId, long resourceId, long foldersCount, long filesCount, long filesSize,
            long filesWithHits1, long filesWithHits2,
            long totalFilesCount1, long totalFilesCount2, long totalFilesCount5, long totalFilesCount10,
            long totalFilesCount25, long totalFilesCount50, long totalFilesCount99)
        {
            // The key values are @p0 to @p2, so the SET list starts at @p3; if no such resource
            // row exists, the UPDATE changes nothing and the method gives no sign of it.
            Execute("UPDATE Resources SET FoldersCount = @p3, FilesCount = @p4, FilesSize = @p5, FilesWithHits1 = @p6, FilesWithHits2 = @p7, " +
                    "TotalFilesCount1 = @p8, TotalFilesCount2 = @p9, TotalFilesCount5 = @p10, TotalFilesCount10 = @p11, " +
                    "TotalFilesCount25 = @p12, TotalFilesCount50 = @p13, TotalFilesCount99 = @p14 " +
                    "WHERE DomainId = @p0 AND HostId = @p1 AND ResourceId = @p2",
                domainId, hostId, resourceId, foldersCount, filesCount, filesSize, filesWithHits1, filesWithHits2,
                totalFilesCount1, totalFilesCount2, totalFilesCount5, totalFilesCount10, totalFilesCount25, totalFilesCount50, totalFilesCount99);
        }

        /// <summary>Commits what was written and closes the file; a second call does nothing.</summary>
        public void FinalizeDB()
        {
            // Null before Init or after an earlier call, which is what makes a repeat a no-op.
            if (_connection == null)
                return;
            try
            {
                // A failed commit is logged, not rethrown, and the connection is closed either
                // way, which ends the uncommitted transaction.
                _transaction.Commit();
            }
            catch (Exception e)
            {
                logger.Error("Couldn't commit task database: {0}", e);
            }
            _connection.Close();
            _connection = null;
        }
    }
}
