/*
 * Pattern subclass with a hit total; the constructor only sets its id and name.
 */
namespace DLPScanner.Patterns
{
    using System;

    public class FileScanCutOffPattern : PatternWithStatistics
    {
        public FileScanCutOffPattern(Guid definitionId, string name)
        {
            DefinitionId = definitionId;
            Name = name;
        }
    }
}
