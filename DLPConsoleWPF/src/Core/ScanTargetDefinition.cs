using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace DLPConsoleWPF.Core
{
    /// <summary>
    /// What the user picked as a scan's target (a group, a host, shares of a kind, a share, a folder
    /// or a local drive), stored with its scan in the "ScanTargetDefinition" table, one row per
    /// definition with its kind in the Discriminator column. ToScanTargets turns it into the shares
    /// it means today.
    /// </summary>
    [Table("ScanTargetDefinition")]
    public abstract class ScanTargetDefinition
    {
        protected ScanTargetDefinition()
        {
            Id = Guid.NewGuid();
        }

        public Guid ScanId { get; set; }
        public Guid Id { get; set; }
        public string Value { get; set; }
        public string ParentValue { get; set; }

        public abstract List<ScanTarget> ToScanTargets(Scan scan);
    }
}
