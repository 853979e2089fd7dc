/*
 * Turns the current License state into one status line. Cases are checked in a fixed order, so
 * zero MaxCredits wins over trial status, and trial status wins over the credit count.
 */
using NLog;
using DalsaNor.Common.Licensing;
using System;

namespace DLPConsoleWPF.Common
{
    internal static class Licensing
    {
        static readonly Logger logger = LogManager.GetCurrentClassLogger();

        public static string Description
        {
            get
            {
                if (License.MaxCredits == 0)
                    return "0 Credits Remaining";

                if (License.IsTrial)
                {
                    if (License.IsTrialExpired)
                        return "Expired trial license";
                    return String.Format("Trial license which expires on {0}", License.TrialExpirationDate.ToShortDateString());
                }
                // A credit count of uint.MaxValue is reported as an enterprise license instead of
                // a number.
                if (License.Credits == uint.MaxValue)
                    return "Enterprise license";

                return String.Format("License for {0} credits", License.Credits);
            }
        }
    }
}
