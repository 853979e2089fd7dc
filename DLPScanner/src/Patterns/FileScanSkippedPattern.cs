/*
 * Pattern with a total hit count, built from just a definition id and name.
 */
namespace DLPScanner.Patterns
{
    using System;

    public class FileScanSkippedPattern : PatternWithStatistics
    {
        public FileScanSkippedPattern(Guid definitionId, string name)
        {
            DefinitionId = definitionId;
            Name = name;
        }
    }
}
