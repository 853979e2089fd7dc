/*
 * Base for keyword patterns: stores the keyword list by reference, the definition id and match
 * count, and the case and distinct flags that the keyword subclasses read while matching.
 */
using System;
using System.Collections.Generic;

namespace DLPScanner.Patterns
{
    public class AbstractKeywordPattern : AbstractTextPattern
    {
        [CLSCompliant(false)]
        protected readonly List<string> _keywords;
        [CLSCompliant(false)]
        protected bool _ignoreCase;
        [CLSCompliant(false)]
        public bool _distinct = false;

        public AbstractKeywordPattern(List<string> keywords, Guid id, long numMatches, bool ignoreCase, bool distinct)
        {
            DefinitionId = id;
            _keywords = keywords;
            NumMatches = numMatches;
            _ignoreCase = ignoreCase;
            _distinct = distinct;
        }
    }
}
