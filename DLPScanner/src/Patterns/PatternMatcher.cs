/*
 * Builds the scanner's pattern set from definitions and runs the text patterns against file
 * content. Regex and keyword definitions become text patterns, composite and root definitions
 * become summary patterns, and exception definitions are bound by their exact names to fixed
 * status patterns. After reading all definitions, the constructor links each summary to its child
 * text patterns and summaries, then reorders the summaries so that every summary comes after the
 * summaries it depends on. GetAllMatches then yields, lazily, each text pattern's matches and adds
 * timing to per-file statistics. The Update methods and GetMatchedException only increment hit
 * counters on whichever status patterns exist.
 */
using System;
using System.Collections.Generic;
using ZetaLongPaths;
using DLPCommon;
using DLPScanner.Patterns.Validation;

namespace DLPScanner.Patterns
{
    /// <summary>
    /// Thrown out of the definitions constructor when the summaries cannot be ordered so that each
    /// one follows its child summaries.
    /// </summary>
    public class CycleDetectedException : Exception
    {
        public CycleDetectedException() :
            base()
        {
        }
    }

    public class PatternMatcher
    {
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        private readonly RootPattern _rootPattern;
        private readonly AccessDeniedPattern _accessDeniedPatternDefinition = null;
        private readonly FileIsEncryptedPattern _encryptedPatternDefinition = null;
        private readonly NotDocumentPattern _notDocumentPatternDefinition = null;
        private readonly SlowFilePattern _slowFilePatternDefinition = null;
        private readonly IncorrectExtensionPattern _incorrectExtensionPatternDefinition = null;
        private readonly MaliciousArchivePattern _maliciousArchivePatternDefinition = null;
        private readonly PasswordProtectedPattern _passwordProtectedPatternDefinition = null;
        private readonly FileScanCutOffPattern _fileScanCutOffPattern = null;
        private readonly FileScanSkippedPattern _fileScanSkippedPattern = null;

        private readonly List<AbstractTextPattern> _patterns = new List<AbstractTextPattern>();
        private readonly List<SummaryPattern> _summaryPatterns = new List<SummaryPattern>();
        /// <summary>
        /// Lists only the status patterns whose definitions were present, always in the fixed order
        /// they are added at the end of construction.
        /// </summary>
        private readonly List<PatternWithStatistics> _exceptionsPatternDefinitions = new List<PatternWithStatistics>();

        /// <summary>
        /// With this constructor the summaries stay empty, RootPattern is null and no status
        /// patterns exist.
        /// </summary>
        public PatternMatcher(List<AbstractTextPattern> patterns)
        {
            _patterns = patterns;
        }

        public List<PatternWithStatistics> ExceptionsPatternDefinitions => _exceptionsPatternDefinitions;

        /// <summary>
        /// Returns true when every child summary of pattern appears in patterns from the start up
        /// to stopIndex. A pattern with no child summaries passes even when stopIndex is -1, while
        /// any child fails when stopIndex is below zero.
        /// </summary>
        bool CheckDependencies(SummaryPattern pattern, List<SummaryPattern> patterns, int stopIndex)
        {
            if (pattern.Summaries.Count == 0)
                return true;

            if (stopIndex < 0)
                return false;

            foreach (SummaryPattern s in pattern.Summaries)
            {
                bool found = false;

                for (int i = 0; i <= stopIndex; ++i)
                {
                    if (patterns[i].DefinitionId == s.DefinitionId)
                        found = true;
                }

                if (!found)
                    return false;
            }
            return true;
        }

        [CLSCompliant(false)]
        public PatternMatcher(List<PatternDefinition> definitions)
        {
            List<AbstractTextPattern> patterns = new List<AbstractTextPattern>();
            List<SummaryPattern> summaryPatterns = new List<SummaryPattern>();
            // Maps each summary id to its child ids, which may name text patterns or summaries.
            // Linking waits until all definitions are read, because a child may come later in the
            // list.
            Dictionary<Guid, List<Guid>> summaryPatternsConsistOf = new Dictionary<Guid, List<Guid>>();

            // When definitions is null, nothing is built, not even a default root, so RootPattern
            // stays null.
            if (definitions != null)
            {
                foreach (PatternDefinition definition in definitions)
                {
                    //Game on, try
                    try
                    {
                        //Regex requires just need the Name, Value and IgnoreCase properties of the definition
                        if (definition.Type == PatternDefinition.Types.Regex)
                        {
                            // Regex definitions use the general default regex engine, not the
                            // keyword default.
                            AbstractRegExpPattern p = RegexPatternFactory.CreateRegexPattern(new RegExDefinition(definition.Name, definition.Value, definition.IgnoreCase), definition.PatternId, definition.NumMatches, ProgramOptions.Instance.DefaultRegexEngine);
                            p.Name = definition.Name;
                            // A validator is attached only when the definition names the Luhn
                            // validator; in every other case it is null.
                            p.Validator = definition.Validator == PatternDefinition.LuhnValidator ? new LuhnsValidator() : null;
                            patterns.Add(p);
                        }
                        else if (definition.Type == PatternDefinition.Types.Keyword)
                        {
                            // The value is split on commas and each piece is trimmed, so a keyword
                            // cannot contain a comma. For example, "acme, 'x y'" gives acme and 'x
                            // y'. A null value gives an empty list.
                            List<String> keywords = new List<string>();

                            if (definition.Value != null)
                            {
                                string[] tokens = definition.Value.Split(',');
                                foreach (string s in tokens)
                                    keywords.Add(s.Trim());
                            }

                            // create the keyword pattern.
                            AbstractKeywordPattern p = KeywordPatternFactory.CreateKeywordPattern(keywords, definition.PatternId, definition.NumMatches, definition.IgnoreCase, definition.Distinct,
                                                                                       ProgramOptions.Instance.DefaultUseRegexForKeywords != DefaultUseRegexForKeywordsEnum.Never);
                            // The keyword pattern is regex-based for every
                            // DefaultUseRegexForKeywords setting other than Never.
                            p.Name = definition.Name;
                            p.Validator = definition.Validator == PatternDefinition.LuhnValidator ? new LuhnsValidator() : null;
                            patterns.Add(p);
                        }
                        else if (definition.Type == PatternDefinition.Types.Composite)
                        {
                            // A null value or "Or" in any case gives Or; any other value,
                            // including an empty string, gives And. For example, "OR" gives Or and
                            // "xor" gives And.
                            SummaryPattern.Type type = (definition.Value == null || definition.Value.Equals("Or", StringComparison.CurrentCultureIgnoreCase))
                                                       ? SummaryPattern.Type.Or
                                                       : SummaryPattern.Type.And;

                            // Create the summary pattern linked to the other patterns.
                            summaryPatterns.Add(new SummaryPattern(definition.PatternId, definition.Name, type, definition.NumMatches));
                            // The indexer overwrites, so a repeated PatternId keeps only the last
                            // child list, although both summary objects remain in the list.
                            summaryPatternsConsistOf[definition.PatternId] = definition.ChildrenIds;
                        }
                        else if (definition.Type == PatternDefinition.Types.Root)
                        {
                            // If several Root definitions exist, RootPattern is the last one and
                            // each is still added as a summary.
                            _rootPattern = new RootPattern(definition.PatternId);
                            summaryPatterns.Add(_rootPattern);
                            summaryPatternsConsistOf[definition.PatternId] = definition.ChildrenIds;
                        }
                        else if (definition.Type == PatternDefinition.Types.Exception)
                        {
                            //This logic is sad, binding to the name rather than the scriptId, but I can't update all the scripts
                            if (definition.Name == "Access Denied")
                                _accessDeniedPatternDefinition = new AccessDeniedPattern(definition.PatternId, definition.Name);
                            else if (definition.Name == "Encrypted")
                                _encryptedPatternDefinition = new FileIsEncryptedPattern(definition.PatternId, definition.Name);
                            else if (definition.Name == "Unsupported File Type")
                                _notDocumentPatternDefinition = new NotDocumentPattern(definition.PatternId, definition.Name);
                            else if (definition.Name == "Slow file")
                                _slowFilePatternDefinition = new SlowFilePattern(definition.PatternId, definition.Name);
                            else if (definition.Name == "Mismatched Extension")
                                _incorrectExtensionPatternDefinition = new IncorrectExtensionPattern(definition.PatternId, definition.Name);
                            else if (definition.Name == "Possibly malicious file")
                                _maliciousArchivePatternDefinition = new MaliciousArchivePattern(definition.PatternId, definition.Name);
                            else if (definition.Name == "Password protected")
                                _passwordProtectedPatternDefinition = new PasswordProtectedPattern(definition.PatternId, definition.Name);
                            else if (definition.Name == "File cutoff")
                                _fileScanCutOffPattern = new FileScanCutOffPattern(definition.PatternId, definition.Name);
                            else if (definition.Name == "File skipped")
                                _fileScanSkippedPattern = new FileScanSkippedPattern(definition.PatternId, definition.Name);
                        }
                    }
                    catch (Exception ex)
                    {
                        // A definition that throws is logged and left out, so its id cannot be
                        // found when children are linked.
                        logger.Error("Error on initializing pattern {0}: {1}", definition.Name, ex);
                    }
                }

                //Scripts might not have the root script predefined, so we can add it here
                if (_rootPattern == null)
                {
                    // The default root's children are all summary ids recorded so far. The key
                    // list is copied before the root's own entry is stored, so the root is not its
                    // own child. Text patterns are not direct children of this root.
                    _rootPattern = new RootPattern(PatternDefinition.RootPatternGuid);
                    summaryPatterns.Add(_rootPattern);
                    summaryPatternsConsistOf[_rootPattern.DefinitionId] = new List<Guid>(summaryPatternsConsistOf.Keys);
                }

                // Status fields are set only when an Exception definition's name matches one of
                // the known strings exactly and with the same case; other names are ignored.
                if (_accessDeniedPatternDefinition != null)
                    _exceptionsPatternDefinitions.Add(_accessDeniedPatternDefinition);

                if (_encryptedPatternDefinition != null)
                    _exceptionsPatternDefinitions.Add(_encryptedPatternDefinition);

                if (_notDocumentPatternDefinition != null)
                    _exceptionsPatternDefinitions.Add(_notDocumentPatternDefinition);

                if (_slowFilePatternDefinition != null)
                    _exceptionsPatternDefinitions.Add(_slowFilePatternDefinition);

                if (_incorrectExtensionPatternDefinition != null)
                    _exceptionsPatternDefinitions.Add(_incorrectExtensionPatternDefinition);

                if (_maliciousArchivePatternDefinition != null)
                    _exceptionsPatternDefinitions.Add(_maliciousArchivePatternDefinition);

                if (_passwordProtectedPatternDefinition != null)
                    _exceptionsPatternDefinitions.Add(_passwordProtectedPatternDefinition);

                if (_fileScanCutOffPattern != null)
                    _exceptionsPatternDefinitions.Add(_fileScanCutOffPattern);

                if (_fileScanSkippedPattern != null)
                    _exceptionsPatternDefinitions.Add(_fileScanSkippedPattern);

                // Each child id is looked up among text patterns first and becomes a statistics
                // entry; otherwise it is looked up among summaries and becomes a nested summary.
                // An id found in neither place is dropped.
                foreach (SummaryPattern s in summaryPatterns)
                {
                    List<Guid> keys = null;

                    if (summaryPatternsConsistOf.TryGetValue(s.DefinitionId, out keys))
                    {
                        if (keys != null)
                        {
                            foreach (Guid childId in keys)
                            {
                                AbstractTextPattern tempPattern = patterns.Find(p => p.DefinitionId == childId);

                                if (tempPattern != null)
                                {
                                    s.PatternsStatistics.Add(new SummaryPattern.PatternStatistics(tempPattern));
                                }
                                else
                                {
                                    SummaryPattern tempSummaryPattern = summaryPatterns.Find(s1 => s1.DefinitionId == childId);
                                    if (tempSummaryPattern != null)
                                        s.Summaries.Add(tempSummaryPattern);
                                }
                            }
                        }
                    }
                }

                // try to generate a reasonable ordering of the patterns so they are always
                // evaluated in a topologically sorted order.
                int attempts = 0;
                // A summary whose child summaries are not all earlier in the list is moved to the
                // end, and the same index is checked again. For example, [Root(child A), A]
                // becomes [A, Root], which passes. attempts counts moves in a row and resets after
                // each summary that passes; for a cycle such as A under B and B under A, it
                // exceeds the list count and the exception is thrown.
                for (int pi = 0; pi < summaryPatterns.Count; ++pi)
                {
                    if (!CheckDependencies(summaryPatterns[pi], summaryPatterns, pi - 1))
                    {
                        SummaryPattern o = summaryPatterns[pi];
                        summaryPatterns.RemoveAt(pi);
                        summaryPatterns.Add(o);
                        --pi;

                        ++attempts;
                        if (attempts > summaryPatterns.Count)
                            throw new CycleDetectedException();
                    }
                    else
                        attempts = 0;
                }
            }

            // The built lists replace the field initializers only after ordering succeeds; a cycle
            // exception leaves the constructor before this point.
            _patterns = patterns;
            _summaryPatterns = summaryPatterns;
        }

        /// <summary>
        /// This is an iterator, so no pattern runs until the result is enumerated. Each pattern
        /// runs with MaxCount 0, which means no limit. Patterns that the scan statistics mark as
        /// skipped, or that this file's statistics mark as cut off, are passed over.
        /// </summary>
        public IEnumerable<PatternMatches> GetAllMatches(string buffer, PerFilePerPatternStat aPFPPStat, ScanStatistics stats)
        {
            foreach (AbstractTextPattern p in _patterns)
            {
                if(stats.GetSkip(p.DefinitionId))
                {
                    continue;
                }

                if(aPFPPStat.PPStat.ContainsKey(p.DefinitionId) && aPFPPStat.PPStat[p.DefinitionId].CutOff == true)
                {
                    continue;
                }

                List<PatternMatch> matches = null;
                try
                {
                    //measure pattern performance as it relates to this file
                    long tickStart = System.DateTime.Now.Ticks;
                    matches = p.Match(buffer, 0);
                    long ticks = (System.DateTime.Now.Ticks - tickStart);

                    if (aPFPPStat != null && ticks > 0)
                    {
                        if (aPFPPStat.PPStat.ContainsKey(p.DefinitionId))
                        {
                            aPFPPStat.PPStat[p.DefinitionId].TicksCount += ticks;
                        }
                        else
                        {
                            aPFPPStat.PPStat.Add(p.DefinitionId, new PPStatValue(){HitsCount = 0, PatternName = p.Name, TicksCount = ticks, NumMatches = p.NumMatches});
                        }
                    }
                }
                catch (Exception ex)
                {
                    // If Match throws, matches stays null and this pattern yields nothing for the
                    // buffer; the remaining patterns still run.
                    logger.Error("Error processing pattern: {0}, Exception: {1}", p.Name, ex);
                }

                // Only non-empty match lists are yielded, each paired with the pattern that
                // produced it.
                if (matches != null && matches.Count > 0)
                    yield return new PatternMatches() { Items = matches, Pattern = p };
            }
        }

        public List<AbstractTextPattern> Patterns
        {
            get { return _patterns; }
        }

        public List<SummaryPattern> Summaries
        {
            get { return _summaryPatterns; }
        }

        /// <summary>
        /// Null only when built from a pattern list or from null definitions; otherwise a root
        /// always exists, either defined or added by default.
        /// </summary>
        public RootPattern RootPattern { get { return _rootPattern; } }

        public SlowFilePattern SlowFilePattern { get { return _slowFilePatternDefinition; } }
        /// <summary>
        /// Each Update method adds one hit to its status pattern and does nothing when that pattern
        /// was not defined.
        /// </summary>
        public void UpdateSlowFilePattern()
        {
            if (_slowFilePatternDefinition != null)
                _slowFilePatternDefinition.TotalHitCount += 1;
        }

        public IncorrectExtensionPattern IncorrectExtensionPattern { get { return _incorrectExtensionPatternDefinition; } }
        public void UpdateIncorrectExtensionPattern()
        {
            if (_incorrectExtensionPatternDefinition != null)
                _incorrectExtensionPatternDefinition.TotalHitCount += 1;
        }

        public MaliciousArchivePattern MaliciousArchivePattern { get { return _maliciousArchivePatternDefinition; } }
        public void UpdateMaliciousArchivePattern()
        {
            if (_maliciousArchivePatternDefinition != null)
                _maliciousArchivePatternDefinition.TotalHitCount += 1;
        }

        public PasswordProtectedPattern PasswordProtectedPattern { get { return _passwordProtectedPatternDefinition; } }
        public void UpdatePasswordProtectedPattern()
        {
            if (_passwordProtectedPatternDefinition != null)
                _passwordProtectedPatternDefinition.TotalHitCount += 1;
        }

        /// <summary>
        /// Both properties return null when the script defined no "File cutoff" or "File skipped"
        /// pattern.
        /// </summary>
        public FileScanCutOffPattern FileScanCutOffPattern { get { return _fileScanCutOffPattern; } }
        public FileScanSkippedPattern FileScanSkippedPattern { get { return _fileScanSkippedPattern; } }

        public void UpdateFileScanCutOffPattern()
        {
            if (_fileScanCutOffPattern != null)
                _fileScanCutOffPattern.TotalHitCount += 1;
        }
        public void UpdateFileScanSkippedPattern()
        {
            if (_fileScanSkippedPattern != null)
                _fileScanSkippedPattern.TotalHitCount += 1;
        }

        /// <summary>
        /// Chooses why a file could not be read, in this order: the Encrypted attribute is set,
        /// then CheckAccess fails, then the not-a-document fallback. The chosen pattern's counter
        /// is incremented and the pattern returned, which is null when that pattern was not
        /// defined.
        /// </summary>
        [CLSCompliant(false)]
        public AbstractPattern GetMatchedException(ZlpFileInfo file, TextExtractorInitException textExtractorInitException)
        {
            // A bitwise test of the Encrypted flag within the file's attribute set; other
            // attributes do not affect it.
            if (((int)file.GetAttributes() & (int)System.IO.FileAttributes.Encrypted) == (int)System.IO.FileAttributes.Encrypted)
            {
                if (_encryptedPatternDefinition != null)
                    _encryptedPatternDefinition.TotalHitCount += 1;

                return _encryptedPatternDefinition;
            }

            //Otherwise we don't have permissions to read the file
            if (!file.CheckAccess())
            {
                if (_accessDeniedPatternDefinition != null)
                    _accessDeniedPatternDefinition.TotalHitCount += 1;

                return _accessDeniedPatternDefinition;
            }


            //Otherwise it is some unknown file type.  The default is that we can't read it and we don't know why.
            if (_notDocumentPatternDefinition != null)
                _notDocumentPatternDefinition.TotalHitCount += 1;

            return _notDocumentPatternDefinition;
        }
    }

    /// <summary>
    /// Pairs a text pattern with the non-empty match list it produced for one buffer.
    /// </summary>
    public class PatternMatches
    {
        public AbstractTextPattern Pattern { get; set; }
        public List<PatternMatch> Items { get; set; }
    }
}
