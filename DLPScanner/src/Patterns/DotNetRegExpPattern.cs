using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace DLPScanner.Patterns
{
    public class DotNetRegExpPattern : AbstractRegExpPattern
    {
        Regex _positiveRegex;
        Regex _negativeRegex;

        public DotNetRegExpPattern(RegExDefinition def, Guid id, long numMatches)
        {
            DefinitionId = id;

            // Compiled trades a slower construction for faster repeated matching over many
            // documents.
            RegexOptions options = RegexOptions.Compiled;

            if (def.IgnoreCase)
                options |= RegexOptions.IgnoreCase;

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
            var matches = _positiveRegex.Matches(buffer);
            foreach (Match m in matches)
            {
                // we do not pass pre-capture in case we are at the buffer beginning
                int preindex = m.Index - PreCaptureSize;
                // Clamp so the prefix starts at the buffer start when the match is near it, e.g.
                // index 3 with PreCaptureSize 10 gives a 3-char prefix.
                if (preindex < 0)
                    preindex = 0;

                // if the current match is filtered by a negative regexp, we just won't add it, otherwise we pack result into our PatternMatch class

                PatternMatch result;


                bool isNegatedMatch = false;
                if (_negativeRegex != null)
                {
                    // Despite the name, true means the match is kept: either no negative regex
                    // matched the matched text, or none is defined.
                    if (!_negativeRegex.IsMatch(m.Value))
                    {
                        isNegatedMatch = true;
                    }
                }
                else isNegatedMatch = true;

                if (isNegatedMatch)
                {
                    result = new PatternMatch() { PatternName = Name, PatternDefinitionId = DefinitionId, Prefix = buffer.Substring(preindex, m.Index - preindex), Match = m.Value };

                    // extract suffix
                    int sufflen = 0;
                    var postindex = m.Index + m.Value.Length;

                    // Suffix is cut short at the buffer end, e.g. buffer length 100, match ending
                    // at 95, PostCaptureSize 20 gives a 5-char suffix.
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
            }
            return outMatches;
        }

    }
}
