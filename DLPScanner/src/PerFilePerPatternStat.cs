namespace DLPScanner
{
    using System;
    using System.Collections.Generic;
    using Patterns;

    /// <summary>
    /// Stores the data resulted during scanning of one file. Considers all patterns that were used to detect sensitive information
    /// </summary>
    [Serializable]
    public class PerFilePerPatternStat
    {
        public string FileName { get; set; }

        public long DomainId { get; set; }
        public long HostId { get; set; }
        public long ResourceId { get; set; }
        public long FolderId { get; set; }
        public long FileId { get; set; }

        public ulong MaxHitsForPattern { get; set; }

        /// <summary>
        /// Adds the hits count for a particular pattern. If there is no information about that pattern yet, creates a new instance of the PPStatValue object.
        /// </summary>
        /// <param name="p">Pattern</param>
        /// <param name="count">Hits count</param>
        /// <returns>Number of hits for the pattern</returns>
        public PPStatValue AddHitsCount(AbstractTextPattern p, long count)
        {
            PPStatValue value = null;
            // Keyed by DefinitionId, so two pattern objects that share an id pool their hits into
            // one entry.
            if (_perPatternStat.ContainsKey(p.DefinitionId))
            {
                // Existing entry: only HitsCount grows, e.g. 3 then 4 gives 7.
                value = _perPatternStat[p.DefinitionId];
                value.HitsCount += count;
            }
            else
            {
                // Name and NumMatches are copied from the first pattern seen for this id and are
                // not refreshed on later calls. TicksCount starts at zero.
                value = new PPStatValue { HitsCount = count, PatternName = p.Name, TicksCount = 0, NumMatches = p.NumMatches };
                _perPatternStat.Add(p.DefinitionId, value);
            }
            return value;
        }

        /// <summary>
        /// Get all per pattern statistics
        /// </summary>
        public Dictionary<Guid, PPStatValue> PPStat
        {
            get
            {
                return _perPatternStat;
            }
            set
            {
                _perPatternStat = value;
            }
        }

        /// <summary>
        /// Never null after construction unless the PPStat setter assigns null.
        /// </summary>
        private Dictionary<Guid, PPStatValue> _perPatternStat = new Dictionary<Guid, PPStatValue>();
    }
}
