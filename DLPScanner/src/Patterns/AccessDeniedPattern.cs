/*
 * Pattern with hit statistics; its constructor only stores the given id and name.
 */
namespace DLPScanner.Patterns
{
    using System;

    public class AccessDeniedPattern : PatternWithStatistics
    {
        public AccessDeniedPattern(Guid definitionId, string name)
        {
            DefinitionId = definitionId;
            Name = name;
        }
    }
}
