/*
 * Pattern with a hit total; the constructor sets only id and name.
 */
namespace DLPScanner.Patterns
{
    using System;

    public class SlowFilePattern : PatternWithStatistics
    {
        public SlowFilePattern(Guid definitionId, string name)
        {
            DefinitionId = definitionId;
            Name = name;
        }
    }
}
