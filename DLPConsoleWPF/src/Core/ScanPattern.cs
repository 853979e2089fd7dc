using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace DLPConsoleWPF.Core
{
    /// <summary>
    /// Entity mapped to the "ScanPattern" table: a pattern selected for a scan.
    /// </summary>
    [Table("ScanPattern")]
    public class ScanPattern
    {
        /// <summary>
        /// The pattern kinds by their stored PatternDefinition.Type numbers.
        /// </summary>
        public enum PatternTypes
        {
            ptComposed = PatternDefinition.Types.Summary
        }

        public ScanPattern()
        {
        }

        public ScanPattern(Scan scan, PatternDefinition pattern)
        {
            Scan = scan;
            ScanId = scan.Id;
            PatternId = pattern.Id;
        }

        public Guid ScanId { get; set; }
        public Guid PatternId { get; set; }
        public virtual Scan Scan { get; set; }
    }
}
