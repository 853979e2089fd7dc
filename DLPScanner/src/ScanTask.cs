/*
 * Runs one scan over a list of paths on a single host and records what it finds. Execute checks
 * that the host can be reached and accessed, registers the domain, host and resource in storage,
 * and attaches callbacks to a text extractor and a file tree walker. It then walks every path
 * while impersonating the given login. For each file the walker callback runs the extractor, whose
 * chunk callback matches patterns and writes secrets; afterwards it writes per-file stats, cut-off
 * and summary records. Closure variables and the _folderId/_fileId counters tie each record to the
 * current file. A parallel FilesCounterTask counts total files for progress. It is stopped before
 * the database is finalized, the status is set and the completion callback fires.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Runtime.Remoting;
using System.Text;
using System.Threading;
using DLPCommon;
using DLPScanner.Patterns;
using NLog;
using ZetaLongPaths;

using System.Net;
using System.Runtime.InteropServices;

namespace DLPScanner
{
    /// <summary>
    /// Scan task
    /// </summary>
    public class ScanTask : AbstractScanTask
    {
        /// <summary>
        /// Receives the finished task. Execute calls it once, after the final status is set and
        /// CompletedEvent is signalled.
        /// </summary>
        public delegate void OnScanTaskCompletedHandler(ScanTask task);

        /// <summary>
        /// Shared by every file of the scan. It collects matches, holds per-pattern skip flags and
        /// cut-off counts, and is saved to storage once the walk ends.
        /// </summary>
        private readonly ScanStatistics _statistics = new ScanStatistics();

        /// <summary>
        /// Built from the constructor's path list. It supplies the host, domain, resource name and
        /// type, and the resource path length used to make directory paths relative.
        /// </summary>
        private readonly TargetInfo _targetInfo;

        /// <summary>
        /// Running ids for stored directories and files. Each is pre-incremented before its insert,
        /// so the first directory and the first file both get id 1. A file is stored under the
        /// _folderId of the directory most recently visited.
        /// </summary>
        private long _folderId;
        private long _fileId;
        private readonly PatternMatcher _patternMatcher;
        /// <summary>
        /// Used both for the access check and for impersonation during the walk.
        /// </summary>
        private readonly string _login;
        private readonly string _password;
        private readonly Storage _storage;

        /// <summary>
        /// Holds entries in ".ext" form after the constructor normalizes them. The same list goes
        /// to the extractor, the walker and the files counter.
        /// </summary>
        private readonly List<string> _excludeExtensions = new List<string>();
        /// <summary>
        /// Never null once the constructor returns. It supplies the per-file hit cap for each
        /// pattern and the number of cut-off files after which a pattern is skipped.
        /// </summary>
        private readonly ExtraScanOptions _extraScanOptions;

        /// <summary>
        /// Invoked then task completed
        /// </summary>
        public OnScanTaskCompletedHandler OnScanTaskCompleted { get; set; }

        private static Logger logger = LogManager.GetCurrentClassLogger();
    

        /// <summary>
        /// In seconds. A file is reported as slow only when its elapsed time is strictly greater
        /// than this value.
        /// </summary>
        private int _slowFileTimeout = 10; // 10 seconds

        /// <summary>
        /// Slow File Timeout - An Indicator of file scan which took extra long to complete
        /// </summary>
        public int SlowFileTimeout
        {
            get { return _slowFileTimeout; }
            set { _slowFileTimeout = value; }
        }

        /// <summary>
        /// Builds the task name, normalizes the excluded extensions and fills in default extra
        /// options when none are given.
        /// </summary>
        public ScanTask(Scan scan, List<string> pathList, PatternMatcher matcher,
            Storage storage, int scanTaskId, ScanOptions options, string login, string password)
        {
            Priority = ThreadPriority.Lowest;

            _patternMatcher = matcher;
            _login = login;
            _password = password;
            _storage = storage;
            _scan = scan;

            StringBuilder nameBuilder = new StringBuilder("Scan for ");

            // Joins the paths with ", " between them. For example ["C:\a", "C:\b"] gives "Scan for
            // C:\a, C:\b".
            foreach (string path in pathList)
            {

                nameBuilder.Append(path);
                if (pathList.Count > 1 && pathList.IndexOf(path) != pathList.Count - 1)
                    nameBuilder.Append(", ");
            }
            Name = nameBuilder.ToString();
            Id = scanTaskId;

            if (options != null)
            {
                if (options.ExcludeExtensions != null)
                {
                    foreach (string extension in options.ExcludeExtensions)
                    {
                        // Keeps only the text after the last dot. For example "*.docx" and "docx"
                        // both become ".docx", and "tar.gz" becomes ".gz".
                        string[] parts = extension.Split('.');
                        if (parts.Length > 0)
                        {
                            string fileExtension = parts[parts.Length - 1];
                            _excludeExtensions.Add("." + fileExtension);
                        }
                    }
                }

                // Can be null. The fallback below covers that case as well as a missing options
                // object.
                _extraScanOptions = options.PerScanExtraScanOptions;
            }

            // The test modes pass no options: the console's default settings stand in.
            if (_extraScanOptions == null)
                _extraScanOptions = new ExtraScanOptions { MaxHitsPerFileForPattern = 1000, MaxCutOffFilesForPattern = 100 };


            
            // Derives host, domain and resource details from the paths. The constructor reads the
            // host from it immediately.
            _targetInfo = new TargetInfo(pathList);

    

            //set hostname
            _host = _targetInfo.Host;
        }

        /// <summary>
        /// Returns host name
        /// </summary>
        public string Host
        {
            get { return _host; }
        }
        private readonly string _host;

        public Scan Scan
        {
            get { return _scan; }
        }
        private readonly Scan _scan;

        /// <summary>
        /// The final status starts as Completed and changes only in the catch blocks. The finally
        /// block always stops the files counter and finalizes the database before the status is
        /// published.
        /// </summary>
        protected override void Execute()
        {
            Status finalStatus = Status.Completed;
            // Stays null for local targets. When set, its string form replaces the host name for
            // the access check and for impersonation.
            IPAddress ip = null;

            try
            {
                logger.Info("Starting new scan");
                CurrentStatus = Status.Running;
                CurrentProgress.IsQueued = false;

                // Only remote targets get the offline check. It runs with the shared static
                // CheckOfflineTimeout.
                if(!_targetInfo.IsLocal)
                    ip = AccessCheck.CheckOffline(_targetInfo.Host, CheckOfflineTimeout);

                // Runs before any storage insert. If one of the exception types caught below is
                // thrown here, the task fails without having created domain, host or resource
                // rows.
                AccessCheck.CheckAccessDenied(
                    _targetInfo.PathList,
                    ip != null ? ip.ToString() : _targetInfo.Host, 
                    _login, 
                    _password,
                    CheckAccessDeniedTimeout);             

                // Each id feeds the next insert: domain, then host, then resource. All three ids
                // are passed to every later storage call for this scan.
                long domainId = _storage.InsertDomainIfNotExists(_targetInfo.DomainName);
                long hostId = _storage.InsertHostIfNotExists(domainId, _targetInfo.Host);
                long resourceId = _storage.InsertResourceIfNotExists(
                    domainId,
                    hostId,
                    _targetInfo.ResourceName,
                    (int)_targetInfo.ResourceType);

                // Shared by the extractor callbacks and walker.OnFile. OnFile sets folderId and
                // fileId before it extracts, so callback records land on the current file. OnFile
                // also resets secretId to 0, so secret ids restart at 1 for each file.
                long folderId = 0;
                long fileId = 0;
                long secretId = 0;
                Dictionary<string, List<string>> additionalDocCats = new Dictionary<string, List<string>>();

                // Upper-cases each category value and splits it on ';'. For example "doc;Rtf"
                // becomes ["DOC", "RTF"]. A duplicate key makes Dictionary.Add throw, and the
                // generic catch then marks the task Failed.
                _extraScanOptions.AdditionalDocumentCategoriesList.ForEach((p) =>
                                                                    additionalDocCats.Add(p.Key, new List<string>(p.Value.ToUpper().Split(';'))));

                ITextExtractor extractor =
                    TextExtractorFactory.Instance.CreateTextExtractor(_excludeExtensions, additionalDocCats);
                secretId = 0;

                // Holds matches back per pattern across the chunks of one file until that
                // pattern's hit count reaches NumMatches. OnFile's finally clears it for every
                // file.
                MatchesByPattern matchesByPattern = new MatchesByPattern();
                
                // f is the file and d is the detected type. The secret stores d as its match text
                // under the current folderId and fileId. The update call runs even when the
                // pattern is null.
                extractor.OnWrongDocumentType = (f, d) =>
                {
                    logger.Warn("Wrong document type for file: {0}, real document type is {1}", f, d);
                    if (_patternMatcher.IncorrectExtensionPattern != null)
                    {
                        _storage.InsertSecret(
                                    domainId,
                                    hostId,
                                    resourceId,
                                    folderId,
                                    fileId,
                                    ++secretId,
                                    _patternMatcher.IncorrectExtensionPattern.DefinitionId,
                                    "",
                                    d, "", Storage.SecretFlags.None);
                    }
                    _patternMatcher.UpdateIncorrectExtensionPattern();
                };

                // Stores the file path as the match text. Unlike the wrong-type callback, it calls
                // the update method only when the pattern exists.
                extractor.OnPasswordProtectedFile = (f) =>
                    {
                        logger.Warn("Password protected file found: {0}", f);
                        if (_patternMatcher.PasswordProtectedPattern != null)
                        {
                            _storage.InsertSecret(
                                domainId,
                                hostId,
                                resourceId,
                                folderId,
                                fileId,
                                ++secretId,
                                _patternMatcher.PasswordProtectedPattern.DefinitionId,
                                "",
                                f, "", Storage.SecretFlags.None);
                            _patternMatcher.UpdatePasswordProtectedPattern();
                        }
                    };

                // Called with the file, a text chunk and the per-file stats. Pause and shutdown
                // are checked once per chunk, so a pause takes effect between chunks. The abort
                // exception thrown here is turned into FSTreeWalkerAbortedException by OnFile.
                extractor.OnTextChunk = (f, s, sp) =>
                {
                    // Blocks for as long as the pause event stays unsignalled.
                    PauseEvent.WaitOne(Timeout.Infinite);

                    // A zero timeout tests the shutdown event without waiting.
                    if (ShutdownEvent.WaitOne(0, false))
                    {
                        logger.Warn("extractor.OnTextChunk => aborting.. ");
                        throw new TextExtractorAbortedException(f);
                    }

                    if (String.IsNullOrEmpty(s))
                        return;

                    foreach (PatternMatches matches in  _patternMatcher.GetAllMatches(s, sp, _statistics))
                    {
                        if (matches != null)
                        {
                            // Hits already counted for this pattern in this file, or 0 if the
                            // pattern has not matched yet.
                            ulong hits = (ulong)(sp.PPStat.ContainsKey(matches.Pattern.DefinitionId) ? sp.PPStat[matches.Pattern.DefinitionId].HitsCount : 0);
                            int cnt = matches.Items.Count;
                            bool isKeyword = matches.Pattern is AbstractKeywordPattern;
                            bool isDistinct = isKeyword && ((AbstractKeywordPattern)matches.Pattern)._distinct;
                            
                            if (cnt > 0)
                            {
                                // Distinct keyword patterns keep every match. Other patterns keep
                                // only what fits under the per-file cap. For example, with a cap
                                // of 1000, 990 earlier hits and 25 new ones, incr is 10, so only
                                // the first 10 items are buffered and the file is flagged as cut
                                // off.
                                int incr = isDistinct ? cnt : (int)Math.Min((ulong)cnt, sp.MaxHitsForPattern - hits);
                                matchesByPattern.AddMatches(matches.Pattern, matches.Items, 0, incr);
                                PPStatValue stat = sp.AddHitsCount(matches.Pattern, incr);

                                // Distinct keyword patterns also record the matched words. Later
                                // per-file logic compares their distinct count with NumMatches.
                                if (isKeyword)
                                {
                                    if (isDistinct)
                                    {
                                        stat.AddDistinctWords(matches.Items);
                                    }
                                }
                            
                                if (incr < cnt)
                                {
                                    stat.CutOff = true;
                                    logger.Warn("Scan cut off for file {0}, scan results are truncated to {1}", f, stat.HitsCount);
                                }
                            }
                        }
                    }

                    {
                    // Iterates over a copy because RemoveMatches below changes the live map.
                    // Removing entries while enumerating the dictionary itself would throw
                    // InvalidOperationException.
                    var temp = new Dictionary<Guid, PatternMatches>(matchesByPattern.GetMap());
                        foreach (PatternMatches m in temp.Values)
                        {
                            // Buffered matches are written only once the pattern's hit count for
                            // the file reaches NumMatches. For example, with NumMatches 3, two
                            // hits in the first chunk are held back; one more hit in a later chunk
                            // brings the count to 3, and all three are written.
                            if (sp.PPStat.ContainsKey(m.Pattern.DefinitionId) &&
                                sp.PPStat[m.Pattern.DefinitionId].HitsCount >= m.Pattern.NumMatches)
                            {
                                foreach (var match in m.Items)
                                {
                                    _statistics.Collect(match);

                                    var prefix = match.Prefix;
                                    var matchString = match.Match;
                                    var suffix = match.Suffix;

                                    // Masks each non-empty part with the same number of '*'
                                    // characters, so "1234" becomes "****" and the lengths are
                                    // kept.
                                    if (ProgramOptions.Instance.NoScanData)
                                    {
                                        if (!String.IsNullOrEmpty(prefix))
                                            prefix = new string('*', prefix.Length);
                                        if (!String.IsNullOrEmpty(matchString))
                                            matchString = new string('*', matchString.Length);
                                        if (!String.IsNullOrEmpty(suffix))
                                            suffix = new string('*', suffix.Length);
                                    }

                                    // Uses the ids carried in sp, which OnFile sets to the same
                                    // values as the closure ids.
                                    _storage.InsertSecret(
                                        sp.DomainId,
                                        sp.HostId,
                                        sp.ResourceId,
                                        sp.FolderId,
                                        sp.FileId,
                                        ++secretId,
                                        match.PatternDefinitionId,
                                        prefix,
                                        matchString,
                                        suffix, Storage.SecretFlags.None);

                                }
                                // Notifies the pattern only when it has no distinct words, or when
                                // its distinct word count has reached NumMatches.
                                if (m.Items.Count > 0 && 
                                    (sp.PPStat[m.Pattern.DefinitionId].DistinctWords.Count == 0 ||
                                    sp.PPStat[m.Pattern.DefinitionId].DistinctWords.Count >= sp.PPStat[m.Pattern.DefinitionId].NumMatches))
                                {
                                    m.Pattern.NotifyPatternsMatched(m.Items);
                                }

                                // Drops the flushed buffer. Because the hit count already meets
                                // NumMatches, later matches for this pattern are flushed at the
                                // end of the chunk that adds them.
                                matchesByPattern.RemoveMatches(m.Pattern);
                            }
                        }
                    }

                    
                };

                // Whole-scan totals. Each "not less than N" bucket counts files whose highest
                // per-pattern hit count reached N; a file whose maximum is 7 increments the 1, 2
                // and 5 buckets.
                long foldersCount = 0;
                long filesCount = 0;
                long filesSize = 0;
                long filesWithNotLessThan1TotalHits = 0;
                long filesWithNotLessThan2TotalHits = 0;
                long filesWithNotLessThan5TotalHits = 0;
                long filesWithNotLessThan10TotalHits = 0;
                long filesWithNotLessThan25TotalHits = 0;
                long filesWithNotLessThan50TotalHits = 0;
                long filesWithNotLessThan99TotalHits = 0;

                

                FSTreeWalker walker = new FSTreeWalker();
                // Handles one file in this order: register it, extract and match, write
                // per-pattern stats, write cut-off records, write summaries, clear per-file state,
                // then check for a slow file and update progress.
                walker.OnFile = (
                    o =>
                        {
                            // Secret ids are numbered per file and restart here.
                            secretId = 0;

                            logger.Debug("Processing file: {0}", o.FullName);

                            // Fresh per-file stats. The extractor callbacks fill them during
                            // extraction, and the code below reads them afterwards.
                            PerFilePerPatternStat sp = new PerFilePerPatternStat();
                            sp.FileName = o.FullName;
                            sp.MaxHitsForPattern = _extraScanOptions.MaxHitsPerFileForPattern;

                            // Start time for the slow-file check after extraction.
                            DateTime scanStart = DateTime.Now;


                            // Counted before the pause and shutdown checks, so a file at which the
                            // scan aborts is still included in filesCount.
                            filesCount++;
                            PauseEvent.WaitOne(Timeout.Infinite);

                            if (ShutdownEvent.WaitOne(0, false))
                            {
                                logger.Warn("walker.OnFile => aborting.. ");
                                throw new FSTreeWalkerAbortedException(o.Name);
                            }

                            _currentProgress.CurrentObject = o.FullName;

                            // Pre-increments the file id and links the file to the directory
                            // registered most recently by OnDirectory.
                            _storage.InsertFile(
                                domainId,
                                hostId,
                                resourceId,
                                _folderId,
                                ++_fileId,
                                o.Name);


                            // Copied into the closure variables so the extractor callbacks write
                            // to this file.
                            folderId = _folderId;
                            fileId = _fileId;

                            sp.DomainId = domainId;
                            sp.HostId = hostId;
                            sp.ResourceId = resourceId;
                            sp.FolderId = folderId;
                            sp.FileId = fileId;

                            try
                            {
                                // The largest hit count stored for any pattern or summary in this
                                // file. It decides which threshold buckets the file counts toward.
                                long maxFileHitsCount = 0;
                   
                                //extract text
                                extractor.Execute(o.FullName, sp);

                                //matches for whole file (stat)

                                foreach (AbstractTextPattern p in _patternMatcher.Patterns)
                                {
                                    // A pattern marked to skip, after too many cut-off files, gets
                                    // a "File scan skipped" record on every later file, provided
                                    // the skipped-scan pattern exists.
                                    if (_statistics.GetSkip(p.DefinitionId))
                                    {
                                        if (_patternMatcher.FileScanSkippedPattern != null)
                                        {
                                            _storage.InsertSecret(
                                                domainId,
                                                hostId,
                                                resourceId,
                                                folderId,
                                                fileId,
                                                ++secretId,
                                                _patternMatcher.FileScanSkippedPattern.DefinitionId,
                                                p.Name, "File scan skipped", o.Name, Storage.SecretFlags.None);
                                            _patternMatcher.UpdateFileScanSkippedPattern();
                                        }
                                    }

                                }

                                // Writes per-pattern stats for this file. Patterns without
                                // distinct words use their plain hit count. Distinct-word patterns
                                // are gated by their distinct word count and trimmed to the
                                // per-file cap.
                                foreach (KeyValuePair<Guid, PPStatValue> stat in sp.PPStat)
                                {
                                    if (stat.Value.DistinctWords.Count == 0)
                                    {
                                        // Requires at least one hit and at least NumMatches hits.
                                        // These are the same hits that decided whether secrets
                                        // were flushed in the chunk callback.
                                        if (stat.Value.HitsCount > 0 && stat.Value.HitsCount >= stat.Value.NumMatches)
                                        {
                                            _storage.InsertSecretStat(
                                                domainId,
                                                hostId,
                                                resourceId,
                                                folderId,
                                                fileId,
                                                stat.Key,
                                                stat.Value.HitsCount);
                                            maxFileHitsCount = Math.Max(maxFileHitsCount, stat.Value.HitsCount);
                                        }
                                    }
                                    else
                                    {
                                        // Example with NumMatches 3 and a cap of 1000: 1500 hits
                                        // and 5 distinct words give cut 1000, so hits become 1000
                                        // and the file is flagged as cut off. With only 2 distinct
                                        // words, sum and cut are 0, so the stat is zeroed and
                                        // nothing is written.
                                        bool match = stat.Value.HitsCount >= stat.Value.NumMatches;
                                        bool dwmatch = stat.Value.DistinctWords.Count >= stat.Value.NumMatches;

                                        long sum = dwmatch ? stat.Value.HitsCount : 0;
                                        long cut = Math.Min(sum, (long)sp.MaxHitsForPattern);

                                        if (cut != stat.Value.HitsCount)
                                        {
                                            if (match)
                                            {
                                                // Runs only when match is true. That is exactly when
                                                // the chunk callback flushed this pattern's secrets,
                                                // so stored rows exist. cut is passed as the limit.
                                                _storage.DeleteSecrets(
              domainId,
              hostId,
              resourceId,
              folderId,
              fileId,
              stat.Key,
              cut);

                                                // Passes the number of hits removed, for example
                                                // 1500 - 1000 = 500.
                                                _statistics.AdjustDistinct(stat.Key, stat.Value.HitsCount - cut);

                                            }

                                            stat.Value.HitsCount = cut;

                                            if (dwmatch)
                                                stat.Value.CutOff = true;

                                        }

                                        if (dwmatch)
                                        {
                                            _storage.InsertSecretStat(
                                                domainId,
                                                hostId,
                                                resourceId,
                                                folderId,
                                                fileId,
                                                stat.Key,
                                                stat.Value.HitsCount);

                                            maxFileHitsCount = Math.Max(maxFileHitsCount, stat.Value.HitsCount);
                                        }
                                    }



                                }

              
                                //Cut Off
                                foreach (KeyValuePair<Guid, PPStatValue> stat in sp.PPStat)
                                {
                                    // A cut-off file gets a CutOff-flagged record under the
                                    // pattern's own id and, if configured, a record under the
                                    // cut-off pattern. Once a pattern's cut-off file count reaches
                                    // MaxCutOffFilesForPattern (for example the 100th file with a
                                    // limit of 100), the pattern is marked to skip.
                                    if (stat.Value.CutOff)
                                    {
                                        _storage.InsertSecret(
                                               domainId,
                                               hostId,
                                               resourceId,
                                               folderId,
                                               fileId,
                                               ++secretId,
                                               stat.Key,
                                               "", $"Scan interrupted. Number of matches is limited to {stat.Value.HitsCount}", "", Storage.SecretFlags.CutOff);
                                        if (_patternMatcher.FileScanCutOffPattern != null)
                                        {
                                            _storage.InsertSecret(
                                                domainId,
                                                hostId,
                                                resourceId,
                                                folderId,
                                                fileId,
                                                ++secretId,
                                                _patternMatcher.FileScanCutOffPattern.DefinitionId,
                                                stat.Value.PatternName,
                                                $"Number of matches is limited to {stat.Value.HitsCount}", o.Name, Storage.SecretFlags.None);
                                            _patternMatcher.UpdateFileScanCutOffPattern();
                                        }

                                        _statistics.AddCutOff(stat.Key);
                                        if ((ulong)_statistics.CutOffCount(stat.Key) >=
                                            _extraScanOptions.MaxCutOffFilesForPattern)
                                        {
                                            _statistics.SetSkip(stat.Key, true);
                                        }
                                    }
                                }


                                //Summaries 
                                foreach (SummaryPattern s in _patternMatcher.Summaries)
                                {
                                    // The root pattern is exempt from the per-file cap applied to
                                    // other summaries.
                                    bool isRootPattern = s.GetType() == typeof (RootPattern);
                                    // A skipped summary gets only the "File scan skipped" record
                                    // and writes no stats.
                                    if (s.Skip)
                                    {
                                        if (_patternMatcher.FileScanSkippedPattern != null)
                                        {
                                            _storage.InsertSecret(
                                                domainId,
                                                hostId,
                                                resourceId,
                                                folderId,
                                                fileId,
                                                ++secretId,
                                                _patternMatcher.FileScanSkippedPattern.DefinitionId,
                                                s.Name, "File scan skipped", o.Name, Storage.SecretFlags.None);
                                            _patternMatcher.UpdateFileScanSkippedPattern();
                                        }
                                        continue;
                                    }

                                    // h2 is the raw count and h1 is the capped count. For example,
                                    // h2 1500 with a cap of 1000 gives h1 1000, and the cut-off
                                    // branch below then runs because 1000 < 1500.
                                    int h2 = s.CurrentHitCount;
                                    ulong h1 = isRootPattern ? (ulong)h2 : Math.Min((ulong)h2, sp.MaxHitsForPattern);

                                    if (h1 > 0 && h1 >= (ulong)s.NumMatches)
                                    {

                                        s.Update((int)h1);

                                        ulong ss = 0;
                                        if (!isRootPattern)
                                        {
                                            // Copies secrets from the direct children until h1
                                            // rows have been copied. ss tracks rows copied so far,
                                            // and secretId is advanced by the same amount so later
                                            // ids do not collide. For example, with h1 10, a first
                                            // child yielding 7 leaves 3 to request from the next
                                            // child.
                                            foreach (var id in s.GetDirectChildrenIds())
                                            {
                                                if (ss >= h1)
                                                    break;

                                                ulong ms = h1 - ss;
                                                long inserted = _storage.InsertSummarySecretsFromChild(
                                                    domainId,
                                                    hostId,
                                                    resourceId,
                                                    folderId,
                                                    fileId,
                                                    s.DefinitionId,
                                                    id,
                                                    secretId,
                                                    (long)ms
                                                );
                                                ss += (ulong)inserted;
                                                secretId += inserted;
                                            }
                                        }

                                        _storage.InsertSecretStat(
                                            domainId,
                                            hostId,
                                            resourceId,
                                            folderId,
                                            fileId,
                                            s.DefinitionId,
                                            (long) h1);

                                        maxFileHitsCount = Math.Max(maxFileHitsCount, (long)h1);

                                        // Same cut-off handling as for patterns, using the
                                        // summary's own counter and Skip flag.
                                        if (h1 < (ulong)h2)
                                        {
                                            _storage.InsertSecret(
                                                domainId,
                                                hostId,
                                                resourceId,
                                                folderId,
                                                fileId,
                                                ++secretId,
                                                s.DefinitionId,
                                                "", $"Scan interrupted. Number of matches is limited to {h1}", "", Storage.SecretFlags.CutOff);
                                            if (_patternMatcher.FileScanCutOffPattern != null)
                                            {
                                                _storage.InsertSecret(
                                                    domainId,
                                                    hostId,
                                                    resourceId,
                                                    folderId,
                                                    fileId,
                                                    ++secretId,
                                                    _patternMatcher.FileScanCutOffPattern.DefinitionId,
                                                    s.Name,
                                                    $"Number of matches is limited to {h1}", o.Name, Storage.SecretFlags.None);
                                                _patternMatcher.UpdateFileScanCutOffPattern();
                                            }

                                            s.AddCutOff();
                                            if ((ulong) s.CutOffCount >= _extraScanOptions.MaxCutOffFilesForPattern)
                                            {
                                                s.Skip = true;
                                            }
                                        }
                                        
                                        
                                    }
                                }

                                //update progress only for root pattern
                                _currentProgress.MatchesCount += _patternMatcher.RootPattern.CurrentHitCount;

                                // Threshold buckets follow the highest count among the stats
                                // written above.
                                if (maxFileHitsCount >= 1)
                                    filesWithNotLessThan1TotalHits++;

                                if (maxFileHitsCount >= 2)
                                    filesWithNotLessThan2TotalHits++;

                                if ( maxFileHitsCount >= 5)
                                    filesWithNotLessThan5TotalHits++;

                                if (maxFileHitsCount >= 10)
                                    filesWithNotLessThan10TotalHits++;

                                if (maxFileHitsCount >= 25)
                                    filesWithNotLessThan25TotalHits++;

                                if (maxFileHitsCount >= 50)
                                    filesWithNotLessThan50TotalHits++;

                                if (maxFileHitsCount >= 99)
                                    filesWithNotLessThan99TotalHits++;

                                // Runs after the summaries have copied from their direct children,
                                // so it removes those indirect child rows only once they are no
                                // longer needed.
                                foreach (var childId in _patternMatcher.RootPattern.GetIndirectChildrenIds())
                                {
                                    _storage.RemoveSecrets(domainId, hostId, resourceId, folderId, fileId, childId);
                                }

                                // Every summary is reset, including skipped ones, so counts from
                                // this file do not carry into the next.
                                foreach (var s in _patternMatcher.Summaries)
                                     s.Reset();

                            }
                            catch (TextExtractorInitException ex)
                            {
                                // The matcher may map the failure to an exception pattern. When it
                                // does, the pattern's name is stored as the match text.
                                AbstractPattern pattern = _patternMatcher.GetMatchedException(o, ex);

                                if (pattern != null)
                                {
                                    _storage.InsertSecret(
                                        domainId,
                                        hostId,
                                        resourceId,
                                        folderId,
                                        fileId,
                                        ++secretId,
                                        pattern.DefinitionId,
                                        "",
                                        pattern.Name,
                                        "", Storage.SecretFlags.None);
                                }
                            }
                            catch (MaliciousArchiveException ex)
                            {
                                logger.Error(ex);
                                if (_patternMatcher.MaliciousArchivePattern != null)
                                {
                                    logger.Warn(String.Format("Malicious archive: detected {0}", o.FullName));
                                    _storage.InsertSecret(
                                        domainId,
                                        hostId,
                                        resourceId,
                                        folderId,
                                        fileId,
                                        ++secretId,
                                        _patternMatcher.MaliciousArchivePattern.DefinitionId,
                                        "",
                                        _patternMatcher.MaliciousArchivePattern.Name,
                                        "", Storage.SecretFlags.None);
                                }
                                // Called whether or not the malicious-archive pattern exists.
                                _patternMatcher.UpdateMaliciousArchivePattern();
                            }
                            catch (TextExtractorAbortedException ex)
                            {
                                logger.Warn(String.Format("TextExtractor has been aborted on object: {0}", ex.Message));
                                // Turned into the walker's abort exception so the outer catch ends
                                // the scan. The slow-file and progress block below is skipped
                                // because the throw leaves this callback.
                                throw new FSTreeWalkerAbortedException(o.Name);
                            }
                            finally
                            {
                                // Runs on every exit, so held-back matches from one file never
                                // reach the next file's flush.
                                matchesByPattern.Clear();
                            }
                            {
                                // Elapsed time covers extraction and all the storage writes for
                                // this file.
                                TimeSpan scanTimespan = DateTime.Now - scanStart;
                                if (scanTimespan.TotalSeconds > this.SlowFileTimeout)
                                {
                                    logger.Warn(String.Format("Slow file: processing '{0}' took {1}",
                                        o.FullName, scanTimespan));
                                    if (_patternMatcher.SlowFilePattern != null)
                                    {
                                        _storage.InsertSecret(domainId,
                                            hostId,
                                            resourceId,
                                            folderId,
                                            fileId,
                                            ++secretId,
                                            _patternMatcher.SlowFilePattern.DefinitionId,
                                            "", scanTimespan.ToString(), "", Storage.SecretFlags.None);
                                    }
                                    // Called whether or not the slow-file pattern exists.
                                    _patternMatcher.UpdateSlowFilePattern();
                                }

                                _statistics.Update();

                                foreach (PPStatValue ppstat in sp.PPStat.Values)
                                {
                                    // Logs TicksCount / 10000 using integer division, so 25000 is
                                    // logged as 2.
                                    logger.Trace("Criteria Timings for file: {0}, Criteria: {1}, Milliseconds: {2}",
                                        sp.FileName, ppstat.PatternName, ppstat.TicksCount/10000);
                                }

                                // Reached only when the file's processing did not throw out of the
                                // callback.
                                _currentProgress.ProcessedObjects++;
                            }
                        });

                // Computes the directory path relative to the resource root and registers the
                // directory under the next folder id.
                walker.OnDirectory = (
                    o =>
                    {
                        logger.Debug("Processing directory: {0}", o.FullName);
                        foldersCount++;

                        PauseEvent.WaitOne(Timeout.Infinite);

                        if (ShutdownEvent.WaitOne(0, false))
                        {
                            logger.Warn("walker.OnDirectory => aborting.. ");
                            throw new FSTreeWalkerAbortedException(o.Name);
                        }

                        string relativePath = "";
                        int prefixLen = 0;
                        // Long-path prefixes are skipped. "\\?\UNC\" is 8 characters and replaces
                        // the leading two-character "\\", so 6 are skipped. The remainder then has
                        // the same length as the plain "\\server\share\..." form.
                        if (o.FullName.StartsWith(@"\\?\"))
                        {
                            prefixLen = @"\\?\".Length;
                            if (o.FullName.StartsWith(@"\\?\UNC\"))
                                prefixLen = @"\\?\UNC\".Length - 2;
                        }

                        int pathLen = o.FullName.Length - prefixLen;
                        // Example: if ResourcePathLength is 14, the length of "\\server\share",
                        // then "\\?\UNC\server\share\docs\a" gives prefixLen 6 and pathLen 21.
                        // Substring(21, 6) then yields "docs\a". The resource root itself keeps
                        // the empty relative path.
                        if (pathLen > _targetInfo.ResourcePathLength)
                                relativePath =    o.FullName.Substring(prefixLen + _targetInfo.ResourcePathLength + 1,
                                                        pathLen - _targetInfo.ResourcePathLength - 1);

                        // Incremented before the insert. Files visited next are stored under this
                        // id.
                        _folderId ++;

                        _storage.InsertDirectory(domainId, hostId, resourceId, _folderId, relativePath);
                    });

                // Sums the reported directory sizes into the resource's total byte count.
                walker.OnDirectorySizeCalculated = (
                    (o, s) =>
                    {
                        logger.Debug("Directory: {0}, DirectorySize: {1}", o.FullName, s);
                        filesSize += s;
                    });

                walker.SetExcludeExtensions(_excludeExtensions);

                walker.SetExtraScanOptions(_extraScanOptions);

                // The counter start and the walk both run impersonated. The finally block disposes
                // the impersonator even when the walk aborts.
                Impersonator impersonator = new Impersonator();
                try
                {                 
                    impersonator.Impersonate( ip != null ? ip.ToString() : _targetInfo.Host, 
                        _login, _password);

                    // Start TotalFiles counting
                    StartFilesCounter();

                    // Walks each path in list order on this thread. An abort exception stops the
                    // remaining paths.
                    _targetInfo.PathList.ForEach(walker.Execute);
                   
                }
                finally
                {
                    if (impersonator != null)
                        ((IDisposable)impersonator).Dispose();
                }

                // Writes aggregate stats only for root summaries that had at least one hit.
                foreach (SummaryPattern summary in _patternMatcher.RootPattern.Summaries)
                {
                    if (summary.TotalHitCount1 > 0)
                    {
                        _storage.InsertStat(
                            domainId,
                            hostId,
                            resourceId,
                            summary.DefinitionId,
                            summary.TotalHitCount1,
                            summary.TotalHitCount2,
                            summary.TotalHitCount5,
                            summary.TotalHitCount10,
                            summary.TotalHitCount25,
                            summary.TotalHitCount50,
                            summary.TotalHitCount99,
                            summary.TotalFilesCount1,
                            summary.TotalFilesCount2,
                            summary.TotalFilesCount5,
                            summary.TotalFilesCount10,
                            summary.TotalFilesCount25,
                            summary.TotalFilesCount50,
                            summary.TotalFilesCount99);
                    }
                }

                // Only patterns listed in the root pattern's statistics are passed to
                // _statistics.Save.
                List<Guid> toSave = new List<Guid>();

                _patternMatcher.RootPattern.PatternsStatistics.ForEach(p =>
                    toSave.Add(p.Pattern.DefinitionId));

                _statistics.Save(_storage, domainId, hostId, resourceId, toSave);

                // Exception patterns have a single total, which is written into every hit-count
                // and file-count slot of the stat row.
                foreach (PatternWithStatistics pattern in _patternMatcher.ExceptionsPatternDefinitions)
                {
                    if (pattern.TotalHitCount > 0)
                    {
                        _storage.InsertStat(
                            domainId,
                            hostId,
                            resourceId,
                            pattern.DefinitionId,
                            pattern.TotalHitCount,
                            pattern.TotalHitCount,
                            pattern.TotalHitCount,
                            pattern.TotalHitCount,
                            pattern.TotalHitCount,
                            pattern.TotalHitCount,
                            pattern.TotalHitCount,
                            pattern.TotalHitCount,
                            pattern.TotalHitCount,
                            pattern.TotalHitCount,
                            pattern.TotalHitCount,
                            pattern.TotalHitCount,
                            pattern.TotalHitCount,
                            pattern.TotalHitCount);
                    }
                }

                // Records folder, file and byte totals together with the root pattern's file-count
                // buckets.
                _storage.UpdateResource(
                    domainId,
                    hostId,
                    resourceId,
                    foldersCount,
                    filesCount,
                    filesSize,
                    filesWithNotLessThan1TotalHits,
                    filesWithNotLessThan2TotalHits,
                    _patternMatcher.RootPattern.TotalFilesCount1,
                    _patternMatcher.RootPattern.TotalFilesCount2,
                    _patternMatcher.RootPattern.TotalFilesCount5,
                    _patternMatcher.RootPattern.TotalFilesCount10,
                    _patternMatcher.RootPattern.TotalFilesCount25,
                    _patternMatcher.RootPattern.TotalFilesCount50,
                    _patternMatcher.RootPattern.TotalFilesCount99
                    );
            }
            catch (FSTreeWalkerAbortedException ex)
            {
                logger.Warn(
                    String.Format("Scan task aborted: FSTreeWalker has been aborted on object '{0}'", ex.Message));

                // Manual abort gives Terminated and an inaccessible path gives Failed. Any other
                // reason leaves the status as Completed.
                if (ex.Reason == FSTreeWalkerAbortedException.Reasons.ManualAbort)
                {
                    finalStatus = Status.Terminated;
                }
                else if (ex.Reason == FSTreeWalkerAbortedException.Reasons.PathNotAccessible)
                {

                    finalStatus = Status.Failed;
                    _currentProgress.Error = Errors.PathNotAccessible;
                }

            }
            catch (SmbPortClosedException)
            {
                logger.Warn("Scan task aborted: samba port is closed");

                finalStatus = Status.Failed;
                _currentProgress.Error = Errors.PathNotAccessible;

            }
            catch (PathNotAccessibleException ex)
            {
                logger.Error("Scan task aborted: path '{0}' is not accessible: {1}", ex.Path, ex.Message);
                finalStatus = Status.Failed;

                // Not-ready and network-name errors are reported as an inaccessible path. Every
                // other code is reported as a logon failure.
                switch (ex.ErrorCode)
                {
                    case (int)AccessCheck.Win32ErrorCode.ERROR_NOT_READY:
                    case (int)AccessCheck.Win32ErrorCode.ERROR_NETNAME_DELETED:
                    case (int)AccessCheck.Win32ErrorCode.ERROR_BAD_NET_NAME:
                        _currentProgress.Error = Errors.PathNotAccessible;
                        break;
                    default:
                        _currentProgress.Error =  Errors.LogonFailure;
                        break;
                }
            }
            catch (DbException ex)
            {
                logger.Error("Scan task aborted: Couldn't init db for taskId = {1}", Id, ex.Message);

                finalStatus = Status.Failed;
                _currentProgress.Error = Errors.DbInitFailed;
            }
 
            catch (Exception ex)
            {
                // Any other exception, including ones thrown from the walker callbacks, marks the
                // task Failed without setting a progress error.
                logger.Warn(String.Format("Scan task aborted with unexpected error: {0}", ex.Message));
                finalStatus = Status.Failed;
            }
            finally
            {
                // Runs for every outcome, including failures before any storage insert.
                logger.Info($"Finalizing scan task {GetTaskName()}, stopping filesCounter...");

                // before anything, stop FilesCounter
                if(_filesCounter != null)
                    if (!_filesCounter.Stop(5000))
                    {
                        _filesCounter.Terminate();
                    }

                logger.Warn($"FilesCounter for scan task {GetTaskName()} stopped, scan task done.. ");

                // The database is finalized before the status becomes visible.
                _storage.FinalizeDB();

                logger.Warn($"DB Finalized for scan task {GetTaskName()}.. ");
            }

            // The status is published and CompletedEvent is signalled before the callback runs, so
            // an exception from the callback cannot change them.
            CurrentStatus = finalStatus;
            CompletedEvent.Set();

            try
            {

                // fire OnScanTaskCompleted
                if (OnScanTaskCompleted != null)
                    OnScanTaskCompleted(this);
            }
            catch (Exception)
            {
                // Ignore OnScanTaskCompleted exceptions  
            }
        }

        /// <summary>
        /// Starts a background count of files under the same paths, exclusions and options, feeding
        /// TotalFiles and TotalFilesCounted. It also installs pause, resume and stop hooks so that
        /// controlling the scan controls the counter too.
        /// </summary>
        private void StartFilesCounter()
        {
            _filesCounter = new FilesCounterTask(_targetInfo.PathList, _excludeExtensions, _extraScanOptions)
            {
                OnFile = o =>
                {
                    _currentProgress.TotalFiles++;
                },
                OnCompleted = s =>
                {
                    _currentProgress.TotalFilesCounted = true;
                },
                Name = "FilesCounter for (" + Name + ")"
            };

            OnPause = () =>
            {
                if (_filesCounter != null)
                    _filesCounter.Pause();
            };

            OnResume = () =>
            {
                if (_filesCounter != null)
                    _filesCounter.Resume();
            };

            OnStop = () =>
            {
                // Gives the counter up to 5000 to stop, then terminates it.
                if (_filesCounter != null && !_filesCounter.Stop(5000))
                {
                    logger.Fatal("We couldn't get files counter stopped for {0} and have no choice other than terminate it", 5000);
                    _filesCounter.Terminate();
                }
            };

            _filesCounter.Start(true);
        }

        /// <summary>
        /// Null until StartFilesCounter runs. The hooks and the finally block check it for null.
        /// </summary>
        FilesCounterTask _filesCounter;

        /// <summary>
        /// Per-file buffer of matches, keyed by pattern DefinitionId.
        /// </summary>
        private class MatchesByPattern
        {
            private Dictionary<Guid, PatternMatches> _matches = new Dictionary<Guid, PatternMatches>();

            /// <summary>
            /// Returns a new empty PatternMatches for an unknown id without storing it.
            /// </summary>
            public PatternMatches Matches(Guid id)
            {
                PatternMatches matches;
                if (_matches.TryGetValue(id, out matches))
                {
                    return matches;
                }
                return new PatternMatches();
            }
            public int MatchesCount(Guid id)
            {
                PatternMatches matches;
                if (_matches.TryGetValue(id, out matches))
                {
                    return matches.Items.Count;
                }
                return 0;
            }

            /// <summary>
            /// The first add for a pattern copies the range with GetRange, so the buffer does not
            /// share the caller's list. Later adds append items index through index + count - 1
            /// after growing the capacity to the exact size needed.
            /// </summary>
            public void AddMatches(AbstractTextPattern pattern, List<PatternMatch> matches, int index, int count)
            {
                PatternMatches patternMatches;
                if (!_matches.TryGetValue(pattern.DefinitionId, out patternMatches))
                {
                    _matches[pattern.DefinitionId] = new PatternMatches()
                    {
                        Pattern = pattern,
                        Items = matches.GetRange(index, count)
                    };
                }
                else
                {
                    patternMatches.Items.Capacity = patternMatches.Items.Count + count;
                    for (int t = 0; t < count; t++)
                    {
                        patternMatches.Items.Add(matches[t + index]);
                    }
                }
            }


            public void RemoveMatches(AbstractTextPattern pattern)
            {
                if (_matches.ContainsKey(pattern.DefinitionId))
                {
                    _matches.Remove(pattern.DefinitionId);
                }
            }

            public void Clear()
            {
                _matches.Clear();
            }

            /// <summary>
            /// Returns the live dictionary rather than a copy. Callers that remove entries while
            /// iterating must copy it first.
            /// </summary>
            public Dictionary<Guid, PatternMatches> GetMap()
            {
                return _matches;
            }
        };

        /// <summary>
        /// Static, so the value is shared by every ScanTask. Execute reads it when it checks
        /// access.
        /// </summary>
        private static int _checkAccessDeniedTimeout = 5000;
        public static int CheckAccessDeniedTimeout
        {
            get => _checkAccessDeniedTimeout;
            set => _checkAccessDeniedTimeout = value;
        }

        /// <summary>
        /// Static and shared like the access timeout. It is used only for remote targets.
        /// </summary>
        private static int _checkOfflineTimeout = 5000;
        public static int CheckOfflineTimeout
        {
            get => _checkOfflineTimeout;
            set => _checkOfflineTimeout = value;
        }
    }

    
}
