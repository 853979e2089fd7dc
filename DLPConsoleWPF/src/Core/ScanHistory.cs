/*
 * Maps one history row of a scan to table ScanHistory, keyed by ScanId, which is also the foreign
 * key to Scan, together with ScanDateTime, in that column order.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace DLPConsoleWPF.Core
{
    [Table("ScanHistory")]
    public class ScanHistory
    {
        [ForeignKey("Scan")]
        [Key]
        [Column(Order = 1)]
        public Guid ScanId
        {
            get;
            // The private setter means outside code cannot assign ScanId directly.
            private set;
        }

        public Scan Scan
        {
            get;
            set;
        }
        
        [Key]
        [Column(Order = 2)]
        public DateTime ScanDateTime
        {
            get;
            set;
        }

        public string ScanHistoryStatus
        {
            get;
            set;
        }

        public Boolean Unlocked
        {
            get;
            set;
        }
    }
}
