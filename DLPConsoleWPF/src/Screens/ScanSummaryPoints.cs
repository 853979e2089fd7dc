using System;
using System.Collections.Generic;
using System.ComponentModel;
using DLPConsoleWPF.Core;

namespace DLPConsoleWPF.Screens
{
    /// <summary>
    /// A share of the scan summary's grid: its hits, summed over the listed patterns that are not
    /// hidden, in the files at or above the hit filter's threshold, and its risk.
    /// </summary>
    public class DataGridPointByShares : INotifyPropertyChanged
    {
        private bool _isSelected;

        public DataGridPointByShares(Share share)
        {
            Share = share;
            Hits = new Dictionary<Guid, long>();
        }

        public Share Share { get; private set; }

        /// <summary>
        /// Each pattern's hits over the share's targets.
        /// </summary>
        public Dictionary<Guid, long> Hits { get; private set; }

        public string ShareName
        {
            get { return Share.UncPath; }
        }

        public long HitCount { get; set; }

        public string AccessRisk
        {
            get { return Share.AccessRisk.ToString(); }
        }

        public bool IsProfiled
        {
            get { return Share.SerializedProfile != null; }
        }

        public string RiskImage
        {
            get { return Share.Risk == 2 ? "/Resources/RiskHigh.png" : Share.Risk == 1 ? "/Resources/RiskMedium.png" : "/Resources/RiskLow.png"; }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                NotifyPropertyChanged("IsSelected");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(info));
        }
    }

    /// <summary>
    /// A pattern's hits in one run of the scan, for the history chart.
    /// </summary>
    public class LineChartPoint
    {
        public string Pattern { get; set; }
        public DateTime Key { get; set; }
        public long Value { get; set; }
    }
}
