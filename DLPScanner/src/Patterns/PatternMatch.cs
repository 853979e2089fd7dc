/*
 * Holds one match record: the pattern name and id, the matched text, and the text before and after
 * it. Every text setter replaces control whitespace with spaces, so stored text stays on one line.
 */
using System;

namespace DLPScanner.Patterns
{
    public class PatternMatch
    {
        public string PatternName { get; set; }
        public Guid PatternDefinitionId { get; set; }

        private string prefix;

        public string Prefix
        {
            get { return prefix; }
            set { prefix = stripstring(value); }
        }

        private string match;

        /// <summary>
        /// Replaces tab, carriage return, line feed, form feed and vertical tab one for one with a
        /// space, so the length is kept: "a\r\nb" becomes "a  b". Null or empty input is stored as
        /// "".
        /// </summary>
        private string stripstring(string StrIn)
        {
                string t;

                t = "";
                if (!String.IsNullOrEmpty(StrIn))
                {
                    t = StrIn.Replace("\u0009", " ");
                    t = t.Replace("\u000D", " ");
                    t = t.Replace("\u000A", " ");
                    t = t.Replace("\u000C", " ");
                    t = t.Replace("\u000B", " ");
                }
                
                return t;
        }

        public string Match
        {
            get { return match; }
            set { match = stripstring(value); }
        }
        private string suffix;

        public string Suffix
        {
            get { return suffix; }
            set { suffix = stripstring(value); }
        }
    }
}
