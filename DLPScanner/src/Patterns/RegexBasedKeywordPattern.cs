/*
 * Finds keywords by joining them into one escaped, whole-word alternation regex and handing
 * matching to a regex pattern the factory builds for the given engine. That pattern gets this
 * object as its Validator, and Validate forwards to the base keyword checks.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using DLPCommon;

namespace DLPScanner.Patterns
{
    public class RegexBasedKeywordPattern : AbstractKeywordPattern, IPatternMatchValidator
    {
        private AbstractRegExpPattern _regexPattern;

        public RegexBasedKeywordPattern(List<string> keywords, Guid id, long numMatches, bool ignoreCase, bool distinct, string engine)
            : base(keywords, id, numMatches, ignoreCase, distinct)
        {
            _regexPattern = RegexPatternFactory.CreateRegexPattern(new RegExDefinition("", GenerateKeywordRegex(keywords), ignoreCase), id, numMatches, engine);
            _regexPattern.Validator = this;
        }

        [CLSCompliant(false)]
        public override List<PatternMatch> Match(string chunk, ulong MaxCount)
        {
            // When distinct is set, 0 replaces the caller's MaxCount; otherwise the caller's limit
            // is passed on unchanged.
            return _regexPattern.Match(chunk, _distinct?0:MaxCount);
        }

        /// <summary>
        /// Keywords are escaped before they are joined, so each one matches as plain text.
        /// </summary>
        private static string GenerateKeywordRegex(List<string> keywords)
        {
            StringBuilder sb = new StringBuilder();

            // Null and empty keywords are removed in place from the caller's list, because an
            // empty alternative would let the group match an empty string.
            keywords.RemoveAll((string k) => String.IsNullOrEmpty(k));

            sb.Append(@"\b(?:");
            // For keywords "a.b", "" and "c", the result is \b(?:a\.b|c)\b.
            sb.Append(String.Join("|", keywords.ConvertAll(Regex.Escape).ToArray()));
            sb.Append(@")\b");

            return sb.ToString();
        }

        public bool Validate(PatternMatch match)
        {
            return base.Validate(match);
        }
    }
}
