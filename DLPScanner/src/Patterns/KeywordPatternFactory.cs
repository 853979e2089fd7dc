/*
 * Picks the keyword matcher: the regex-based one when useRegex is set, with an empty or null
 * engine replaced by the program-wide keyword default, and the substring-based one otherwise.
 */
using System;
using System.Collections.Generic;

namespace DLPScanner.Patterns
{
    public class KeywordPatternFactory
    {
        public static AbstractKeywordPattern CreateKeywordPattern(List<string> keywords, Guid id, long numMatches, bool ignoreCase, bool distinct, bool useRegex = false, string regexEngine = null)
        {
            if (useRegex)
                return new RegexBasedKeywordPattern(keywords, id, numMatches, ignoreCase, distinct, String.IsNullOrEmpty(regexEngine) ? ProgramOptions.Instance.DefaultRegexEngineForKeywords : regexEngine);
            else
                return new KeywordPattern(keywords, id, numMatches, ignoreCase, distinct);
        }
    }
}
