/*
 * Finds whole-word occurrences of each keyword in a text chunk by plain substring search and
 * records each hit together with a window of surrounding text. Keywords are searched one after
 * another into one shared result list. Each hit that passes the word-boundary test must also pass
 * Validate before it is kept.
 */
using System;
using System.Collections.Generic;
using DLPCommon;

namespace DLPScanner.Patterns
{
    public class KeywordPattern : AbstractKeywordPattern
    {
        public KeywordPattern(List<string> keywords, Guid id, long numMatches, bool ignoreCase, bool distinct)
            : base(keywords, id, numMatches, ignoreCase, distinct)
        {}

        [CLSCompliant(false)]
        public override List<PatternMatch> Match(string chunk, ulong MaxCount)
        {
            List<PatternMatch> matches = new List<PatternMatch>();
            if (_keywords != null)
            {
                foreach (string tk in _keywords)
                {
                    string t;

                    string trimmed = tk.Trim();

                    // A keyword wrapped in matching double or single quotes is searched without
                    // them. For example, "\"acme corp\"" becomes acme corp. A lone quote character
                    // is shorter than two characters and is kept as is.
                    if (trimmed.Length > 1 && ((trimmed.StartsWith("\"") && trimmed.EndsWith("\"")) || (trimmed.StartsWith("\'") && trimmed.EndsWith("\'"))))
                    {
                        t = trimmed.Substring(1, trimmed.Length - 2);
                    }
                    else
                    {
                        t = trimmed;
                    }

                    // Keywords that are empty after trimming and unquoting are skipped, because
                    // searching for an empty string would match at every position.
                    if (!String.IsNullOrEmpty(t))
                    {
                        int lastIndex = 0;

                        while (lastIndex < chunk.Length)
                        {
                            int index;

                            if (_ignoreCase)
                                index = chunk.IndexOf(t, lastIndex, StringComparison.InvariantCultureIgnoreCase);
                            else
                                index = chunk.IndexOf(t, lastIndex, StringComparison.InvariantCulture);

                            if (index == -1)
                                break;

                            // The next search starts after this hit, so hits never overlap. This
                            // happens before the boundary test, so a rejected hit is skipped too.
                            lastIndex = index + t.Length;

                            bool fFoundWordBoundary = true;

                            // The hit must not touch a letter or digit on either side. For
                            // example, "card" in "cards" is rejected because of the 's', while
                            // "card" in "card." is accepted.
                            if (index > 0 && Char.IsLetterOrDigit(chunk[index - 1]))
                                fFoundWordBoundary = false;
                            else if (lastIndex < chunk.Length && Char.IsLetterOrDigit(chunk[lastIndex]))
                                fFoundWordBoundary = false;

                            if (fFoundWordBoundary)
                            {
                                PatternMatch match = new PatternMatch()
                                                         {
                                                             PatternDefinitionId = DefinitionId,
                                                             PatternName = Name,
                                                             Match = chunk.Substring(index, t.Length)
                                                         };

                                // capture some text before the match for record keeping purposes
                                int startIndex = index - PreCaptureSize;
                                // With index 5 and PreCaptureSize 20, startIndex would be -15, so
                                // it is clamped to 0 and the prefix is the first five characters.
                                if (startIndex < 0)
                                    startIndex = 0;
                                match.Prefix = chunk.Substring(startIndex, index - startIndex);

                                // capture some text after the match for record keeping purposes
                                int captureTextSize = 0;
                                startIndex = index + t.Length;
                                // The suffix window is cut at the end of the chunk. For example,
                                // with chunk length 30, a hit ending at 25 and PostCaptureSize 20,
                                // only five characters are taken.
                                if (startIndex + PostCaptureSize > chunk.Length)
                                    captureTextSize = chunk.Length - startIndex;
                                else
                                    captureTextSize = PostCaptureSize;
                                match.Suffix = chunk.Substring(startIndex, captureTextSize);

                                if (Validate(match))
                                    matches.Add(match);

                                // MaxCount 0 means no limit, and distinct patterns ignore the
                                // limit. Otherwise this keyword's search stops once the shared
                                // list holds MaxCount+1 matches, and the next keyword is then
                                // searched.
                                if(!_distinct && MaxCount != 0 && (ulong)matches.Count > MaxCount)
                                    break;
                            }
                        }
                    }
                }
            }

            return matches;
        }

    }
}
