/*
 * Statistics-carrying pattern whose constructor just records its definition id and name.
 */
namespace DLPScanner.Patterns
{
    using System;

    public class FileIsEncryptedPattern : PatternWithStatistics
    {
        public FileIsEncryptedPattern(Guid definitionId, string name)
        {
            DefinitionId = definitionId;
            Name = name;
        }
    }
}
