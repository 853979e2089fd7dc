using System;
using System.Collections.Generic;
using PCRECS;

namespace DLPScanner.Patterns
{
	public class PcreRegexPattern : AbstractRegExpPattern
	{
        PCRECS.Regex _positiveRegex;
        PCRECS.Regex _negativeRegex;
        
        public PcreRegexPattern(RegExDefinition def, Guid id, long numMatches)
        {
            DefinitionId = id;

            RegexOption options = RegexOption.None;

            if (def.IgnoreCase)
                options |= RegexOption.CaseLess;

            _positiveRegex = new PCRECS.Regex(def.RegExpression, options);

            if (!String.IsNullOrEmpty(def.NegateExpression))
            {
                _negativeRegex = new PCRECS.Regex(def.NegateExpression, options);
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
                // we do not pass pre-capture in case we are at the buffer beginning
                int preindex = m.Start - PreCaptureSize;
                if (preindex < 0)
                    preindex = 0;

                // if the current match is filtered by a negative regexp, we just won't add it, otherwise we pack result into our PatternMatch class

                bool skipped = false;

                if (_negativeRegex != null)
                {
                    var negativeMatch = _negativeRegex.Execute(m.Value);
                    // Here skipped is true when the match is kept: the negative regex did not
                    // match, or there is none.
                    if (!negativeMatch.Success)
                    {
                        skipped = true;
                    }
                }
                else skipped = true;

                if (skipped)
                {
                    var result = new PatternMatch() { PatternName = Name, PatternDefinitionId = DefinitionId, Prefix = buffer.Substring(preindex, m.Start - preindex), Match = m.Value };

                    // extract suffix
                    int sufflen = 0;
                    var postindex = m.Start + m.Value.Length;

                    // Suffix is cut short at the buffer end, e.g. length 50, match ending at 48,
                    // PostCaptureSize 10 gives 2 chars.
                    if (postindex + PostCaptureSize > buffer.Length)
                    {
                        sufflen = buffer.Length - postindex;
                    }
                    else sufflen = PostCaptureSize;

                    result.Suffix = buffer.Substring(postindex, sufflen);

                    // if the match is validated by another pattern processing, we add it to our list..

                    if (Validate(result))
                        outMatches.Add(result);

                    // ..and check if we have already fulfilled the maximum # of matches
                    if (MaxCount != 0 && (ulong)outMatches.Count >= MaxCount)
                        return outMatches;
                }
                match = match.NextMatch();
            }
            return outMatches;
        }
    }
}
