/*
 * Serializable statistics for one pattern within one file: the pattern name, match and hit counts,
 * a cut-off flag, elapsed ticks and a list of distinct matched words.
 */
namespace DLPScanner
{
    using System;
    using System.Collections.Generic;
    using Patterns;
    using System.Linq;

    [Serializable]
    public class PPStatValue
    {
        public string PatternName { get; set; }
        public long NumMatches { get; set; }
        public long HitsCount { get; set; }

        private bool _cutOff = false;
        public bool CutOff
        {
            get { return _cutOff; }
            set { _cutOff = value; }
        }

        private List<string> distinctWords = new List<string>();

        public List<String> DistinctWords
        {
            get => distinctWords;
            set => distinctWords = value;
        }

        /// <summary>
        /// Uppercases each match and appends it only if absent, so case variants count once;
        /// returns the number added, e.g. "abc", "ABC", "x" on an empty list adds "ABC" and "X" and
        /// returns 2.
        /// </summary>
        public int AddDistinctWords(List<PatternMatch> matches)
        {
            int ret = 0;
            foreach (var pm in matches)
                if (DistinctWords.Contains(pm.Match.ToUpper()) == false)
                {
                    DistinctWords.Add(pm.Match.ToUpper()); ret++;
                }
            return ret;
        }

        public long TicksCount { get; set; }
    }
}
