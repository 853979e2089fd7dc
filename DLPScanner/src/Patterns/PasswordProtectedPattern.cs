/*
 * Statistics pattern; its constructor copies only the definition id and name supplied.
 */
namespace DLPScanner.Patterns
{
    using System;

    public class PasswordProtectedPattern : PatternWithStatistics
    {
        public PasswordProtectedPattern(Guid definitionId, string name)
        {
            DefinitionId = definitionId;
            Name = name;
        }
    }
}
