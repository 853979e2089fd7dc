/*
 * Singleton that mirrors the Scans set of DLPDbContext.Instance and announces additions, removals,
 * updates and changes through events. Load replays every stored scan as OnScanAdded after
 * refreshing each target's last scan status. The mutating methods take
 * DLPDbContext.Instance.DbLock, so their event handlers run while that lock is held.
 */
using System.Collections.Generic;
using System.Linq;

namespace DLPConsoleWPF.Core
{
    public class DLPScansModel
    {
        private static readonly DLPScansModel _instance = new DLPScansModel();

        public delegate void OnScanAddedHandler(Scan scan);
        public event OnScanAddedHandler OnScanAdded;

        public delegate void OnScanRemovedHandler(Scan scan);
        public event OnScanRemovedHandler OnScanRemoved;

        public delegate void OnScanUpdatedHandler(Scan scan);
        public event OnScanUpdatedHandler OnScanUpdated;

        public delegate void OnScanChangedHandler(Scan scan);
        public event OnScanChangedHandler OnScanChanged;

        public static DLPScansModel Instance { get { return _instance; } }

        public void Load()
        {
            // Load does not take DbLock, unlike the mutating methods below.
            foreach (Scan scan in DLPDbContext.Instance.Scans)
            {
                foreach (ScanTarget target in scan.Targets)
                {
                    target.LoadLastScanStatus();
                }
                if (OnScanAdded != null)
                    OnScanAdded(scan);
            }
        }

        public void NotifyScanChanged(Scan scan)
        {
            if (OnScanChanged != null)
                OnScanChanged(scan);
        }

        public void AddOrUpdateScan(Scan scan)
        {
            lock (DLPDbContext.Instance.DbLock)
            {
                // Scans are matched by Id, not by reference, so a different object with the same
                // Id counts as already stored.
                Scan s = (from c in DLPDbContext.Instance.Scans where c.Id == scan.Id select c).FirstOrDefault();
                if (s != null)
                {
                    // For a known scan, handlers receive the stored instance s rather than the
                    // argument, and nothing is saved here; UpdateScan performs the save.
                    if (OnScanUpdated != null)
                        OnScanUpdated(s);
                }
                else
                {
                    DLPDbContext.Instance.Scans.Add(scan);
                    // OnScanAdded fires before SaveChanges, so if the save throws, listeners have
                    // already seen the scan.
                    if (OnScanAdded != null)
                        OnScanAdded(scan);
                    DLPDbContext.Instance.SaveChanges();
                }
            }
        }

        public void RemoveScan(Scan scan)
        {
            lock (DLPDbContext.Instance.DbLock)
            {
                Scan s = (from c in DLPDbContext.Instance.Scans where c.Id == scan.Id select c).FirstOrDefault();
                if (s != null)
                {
                    // Nothing happens when no stored scan has this Id.
                    DLPDbContext.Instance.Scans.Remove(s);
                    if (OnScanRemoved != null)
                        OnScanRemoved(s);
                    DLPDbContext.Instance.SaveChanges();
                }
            }
        }

        public void UpdateScan(Scan scan)
        {
            lock (DLPDbContext.Instance.DbLock)
            {
                // The argument is not used; SaveChanges persists every pending change tracked by
                // the context.
                DLPDbContext.Instance.SaveChanges();
            }
        }
    }
}
