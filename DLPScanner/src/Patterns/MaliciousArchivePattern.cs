/*
 * Pattern carrying a hit total; construction sets only its definition id and name.
 */
namespace DLPScanner.Patterns
{
    using System;

    public class MaliciousArchivePattern : PatternWithStatistics
    {
        public MaliciousArchivePattern(Guid definitionId, string name)
        {
            DefinitionId = definitionId;
            Name = name;
        }
    }
}
