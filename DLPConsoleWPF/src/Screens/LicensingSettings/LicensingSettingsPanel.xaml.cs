/*
 * Code-behind for the licensing settings view. It handles the licence's DescribeCredit event by
 * turning a credit count into a sentence about how much scan data can be unlocked. The sentence
 * goes back through the event arguments rather than a return value, and both the count and the
 * result are logged.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using DalsaNor.Common.Licensing;
using NLog;

namespace DLPConsoleWPF.Screens.LicensingSettings
{
    /// <summary>
    /// Interaction logic for LicensingSettingsPanel.xaml
    /// </summary>
    public partial class LicensingSettingsPanel : UserControl
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        public LicensingSettingsPanel()
        {
            InitializeComponent();
        }

        void LicenseInfo_DescribeCredit(object sender, LicenseInfo.DescribeCreditEventHandlerEventArgs e)
        {
            e.Handled = true;

            logger.Info("LicenseInfo_DescribeCredit => number of credits: {0}", e.Credits);

            // Zero credits returns early, so the closing description log line is skipped for that
            // case.
            if (e.Credits == 0)
            {
                e.Description = "You have insufficient credits to unlock any scan data.";
                return;
            }
            else
            {
                String units;
                // Credits are read as gigabytes: below 1000 they print as GB, below a million they
                // are divided by 1000 and printed as TB, and above that divided by a million as
                // PB, rounded to two decimals. For example, 2500 gives 2.5TB and 1234567 gives
                // 1.23PB.
                if (e.Credits < 1000)
                    units = e.Credits.ToString() + "GB";
                else if (e.Credits < 1000000)
                {
                    double tb = Math.Round(Math.Max((double)e.Credits / 1000, 1), 2);
                    units = tb.ToString() + "TB";
                }
                else
                    units = Math.Round(Math.Max(((double)e.Credits / 1000000), 1),2).ToString() + "PB";

                e.Description = String.Format("You have sufficient credits to unlock approximately {0} of scan data.", units);
            }


            logger.Info("LicenseInfo_DescribeCredit => description: {0}", e.Description);
        }
    }
}
