/*
 * Statistics pattern whose constructor assigns only the supplied definition id and name.
 */
namespace DLPScanner.Patterns
{
    using System;

    public class IncorrectExtensionPattern : PatternWithStatistics
    {
        public IncorrectExtensionPattern(Guid definitionId, string name)
        {
            DefinitionId = definitionId;
            Name = name;
        }
    }
}
