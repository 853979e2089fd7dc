/*
 * Picks the regex engine for a pattern definition by name. "pcre" and "re2" select those wrappers;
 * any other value, null included, falls back to .NET Regex.
 */
using System;

namespace DLPScanner.Patterns
{
    public class RegexPatternFactory
    {
        static public AbstractRegExpPattern CreateRegexPattern(RegExDefinition def, Guid id, long numMatches, string engine)
        {
            switch (engine)
            {
                case "pcre":
                    return new PcreRegexPattern(def, id, numMatches);
                case "re2":
                    return new Re2RegexPattern(def, id, numMatches);
                default:
                    return new DotNetRegExpPattern(def, id, numMatches);
                }           
        }
    }
}
