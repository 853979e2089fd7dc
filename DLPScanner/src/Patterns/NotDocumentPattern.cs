/*
 * Pattern with hit statistics that stores just the given id and name.
 */
namespace DLPScanner.Patterns
{
    using System;

    public class NotDocumentPattern : PatternWithStatistics
    {
        public NotDocumentPattern(Guid definitionId, string name)
        {
            DefinitionId = definitionId;
            Name = name;
        }
    }
}
