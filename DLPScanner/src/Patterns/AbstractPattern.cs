/*
 * Serializable base pattern carrying only a name and definition Guid.
 */
namespace DLPScanner.Patterns
{
    using System;

    [Serializable]
    public class AbstractPattern
    {
        public string Name { get; set; }

        public Guid DefinitionId { get; set; }
    }
}
