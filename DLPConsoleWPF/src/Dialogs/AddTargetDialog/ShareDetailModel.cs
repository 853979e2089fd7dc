/*
 * Presents one Share as a row and tree leaf in the add-target dialog. It exposes the share's name,
 * UNC path, size, risk values and a risk icon path. Besides the filter-match flag, the check flag
 * is its only stored state. Changing the check flag notifies both this row and its parent host
 * node, whose tri-state box is computed from its shares.
 */
using System;
using System.Linq;
using System.ComponentModel;
using DLPConsoleWPF.Core;
using System.Windows.Media;

namespace DLPConsoleWPF.Dialogs.AddTargetDialog
{
    /// <summary>
    /// This class is the model for the shares listed in dialog Result panel
    /// </summary>
    public class ShareDetailModel : INotifyPropertyChanged
    {
        #region fields
        private readonly Share _share;
        private bool _isChecked = false;
        #endregion fields

        #region Constructor
        public ShareDetailModel(Share share, HostDetailViewModel parent)
        {
            _share = share;
            this.ParentHostModel = parent;
        }
        #endregion Constructor

        public HostDetailViewModel ParentHostModel { get; set; }
        public Host OwnerHost { get { return _share.Host; } }
        public String OwnerName { get { return OwnerHost.Name; } }

        /// <summary>
        /// Read by TextColor. It starts false, so the row is drawn greyed until something sets it
        /// to true.
        /// </summary>
        public bool isFilterMatched { get; set; }

        #region HighLightings
        public Brush TextColor
        {
            get
            {
                Color normal = new Color { A = 255, R = 51, G = 51, B = 51 };
                Color greyed = new Color { A = 255, R = 180, G = 180, B = 180 };
                // A new brush is built on every read: dark grey (51,51,51) for matched shares and
                // light grey (180,180,180) otherwise.
                if (!isFilterMatched) return new SolidColorBrush(greyed);
                else return new SolidColorBrush(normal);
            }
        }
        #endregion
        #region Properties
        public Boolean IsProfiled
        {
            get { return (_share.SerializedProfile != null); }
        }

        public Boolean IsAdministrative
        {
            get { return _share.IsAdministrative; }
        }

        public String UNCPath
        {
            get { return _share.UncPath; }
        }

        public String Name
        {
            get { return _share.Name; }
        }

        public UInt64 Size
        {
            // Sums DocumentsSize over every profiling result of the share's profile and casts the
            // total to UInt64.
            get { return (UInt64)_share.Profile.ProfilingResults.Sum(doc => doc.DocumentsSize); }
        }

        public Int32 AccessRisk
        {
            get { return (Int32)_share.AccessRisk; }
        }

        public Int32 Risk
        {
            get { return (Int32)_share.Risk; }
        }

        public Boolean IsChecked
        {
            get { return _isChecked; }
            set
            {
                _isChecked = value;
                NotifyPropertyChanged("IsChecked");
                // ParentHostModel must be set before this setter runs, because it is called
                // without a null check. Notifying it makes the host recompute its derived
                // IsChecked.
                ParentHostModel.NotifyPropertyChanged("IsChecked");
            }
        }

        public String RiskImage
        {
            get
            {
                // Maps the integer risk to an icon path: 1 gives medium, 2 gives high, and any
                // other value, such as 0 or 3, gives low.
                switch (this.Risk)
                {
                    case 1:
                        return "/Resources/RiskMedium.png";
                    case 2:
                        return "/Resources/RiskHigh.png";
                    default:
                        return "/Resources/RiskLow.png";
                }
            }
        }
        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }

}
