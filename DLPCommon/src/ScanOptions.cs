/*
 * Bundles the settings sent with a StartScanning request: the extensions to skip and the limits
 * held in ExtraScanOptions.
 */
using System;
using System.Collections.Specialized;

namespace DLPCommon
{
    [Serializable]
    public class ScanOptions
    {
        public StringCollection ExcludeExtensions { get; set; }
        public ExtraScanOptions PerScanExtraScanOptions { get; set; }
   }
}
