/*
 * Wraps one Share, and optionally its Host, as a share-level row whose risk display is driven by
 * the share's AccessRisk value. Share gives the share's name and Name gives the host's name.
 * NodeVisibility is always true. RiskIcon, RiskText and RiskIconVisibility each map the same
 * AccessRisk value independently, so a change to the levels must be made in all three.
 */
using System.Windows;
using DLPConsoleWPF.Core;

namespace DLPConsoleWPF.Dialogs
{
    /// <summary>
    /// This is the share view model.
    /// </summary>
    public class ShareViewModel : HostShareViewModel
    {
        private readonly Share _share;
        private readonly Host _host;

        /// <summary>
        /// The host may be omitted, in which case Name returns null.
        /// </summary>
        public ShareViewModel(Share share, Host host = null)
        {
            _share = share;
            _host = host;
        }

        #region Overrides of HostsPanelItemViewModel

        public override string Share
        {
            get { return _share.Name; }
        }

        public override bool NodeVisibility
        {
            get { return true; }
        }

        public override string Name
        {
            get
            {
                if (_host == null)
                {
                    return null;
                }
                return _host.Name;
            }
        }

        /// <summary>
        /// Get the risk icon for a share 
        /// </summary>
        public override string RiskIcon
        {
            get { 
                // AccessRisk 0 maps to the low icon and 1 to the medium icon; every other value,
                // including negatives, falls to the high icon.
                switch (_share.AccessRisk)
                {
                    case 0: return "/Resources/RiskLow.png";
                    case 1: return "/Resources/RiskMedium.png";
                    default: return "/Resources/RiskHigh.png";
                }
            }
        }

        /// <summary>
        /// Get the risk text for a share
        /// </summary>
        public override string RiskText
        {
            get
            {
                // For example, AccessRisk 1 shows "Medium" and 5 shows "High". Level 0 shows a
                // placeholder dash pair instead of a word.
                switch (_share.AccessRisk){
                    case 0: return "--";
                    case 1: return "Medium";
                    default: return "High";
                } 
            }
        }

        public override Visibility RiskIconVisibility
        {
            get
            {
                // The icon is hidden only at risk level 0, which matches the "--" text for that
                // level.
                if (_share.AccessRisk == 0)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }
        #endregion
    }
}
