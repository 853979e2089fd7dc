/*
 * Matches a buffer with RE2 through the GRE2CS wrapper and drops any hit that the optional negate
 * expression also matches. Surviving hits become PatternMatch records whose prefix and suffix come
 * from the match group. Only hits passing Validate are kept, up to MaxCount.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Eventing.Reader;
using GRE2CS;

namespace DLPScanner.Patterns
{
    public class Re2RegexPattern : AbstractRegExpPattern
    {
        Regex _positiveRegex;
        Regex _negativeRegex;
        
        public Re2RegexPattern(RegExDefinition def, Guid id, long numMatches)
        {
            DefinitionId = id;

            // CASELESS is added only for case-insensitive definitions. The same options also apply
            // to the negate expression.
            var options = RegexOption.UTF8 | RegexOption.DOT_NL | RegexOption.LATIN1 | RegexOption.PERL_CLASSES;
            if (def.IgnoreCase)
                options |= RegexOption.CASELESS;
            _positiveRegex = new Regex(def.RegExpression, options);
            if (!String.IsNullOrEmpty(def.NegateExpression))
            {
                _negativeRegex = new Regex(def.NegateExpression, options);
            }
            NumMatches = numMatches;
        }

        [CLSCompliant(false)]
        public override List<PatternMatch> Match(string buffer, ulong MaxCount)
        {
            var outMatches = new List<PatternMatch>();
            // iterate through all positive matches
            var match = _positiveRegex.Execute(buffer);

            while (match.Success)
            {
                var m = match.Groups[0];
                bool skipped = false;
                if (_negativeRegex != null)
                {
                    // The negate expression is run on the matched text only, not on the
                    // surrounding buffer.
                    var negativeMatch = _negativeRegex.Execute(m.Value);
                    if (negativeMatch.Success)
                    {
                        skipped = true;
                    }
                }

                if (!skipped)
                {
                    // Prefix and Suffix are taken from the match group itself rather than computed
                    // from PreCaptureSize and PostCaptureSize.
                    var result = new PatternMatch() { PatternName = Name, PatternDefinitionId = DefinitionId, Prefix = m.Prefix, Match = m.Value, Suffix = m.Suffix };
                 
                    if (Validate(result))
                        outMatches.Add(result);

                    // MaxCount 0 means no limit. With MaxCount 2 the loop returns right after the
                    // second validated match.
                    if (MaxCount != 0 && (ulong)outMatches.Count >= MaxCount)
                        return outMatches;
                }

                match = match.NextMatch();
            }
            return outMatches;
        }
    }
}
