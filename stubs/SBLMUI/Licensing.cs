// Stand-in for the maker's licensing library (assembly SBLMUI, namespace DalsaNor.Common.Licensing),
// which is not available. It always refuses: no activation is accepted, there are no credits, no
// trial, and nothing can pass it.
using System;
using System.Windows;
using System.Windows.Controls;

namespace DalsaNor.Common.Licensing
{
    public static class License
    {
        private static Action<string> _logError;

        /// <summary>No key is ever accepted.</summary>
        public static bool Activate(string key, string name, int flags)
        {
            if (_logError != null)
                _logError(string.Format("License activation refused: {0}", name));
            return false;
        }

        public static void RegisterLogHandlers(Action<string> error, Action<string> info)
        {
            _logError = error;
        }

        public static uint MaxCredits { get { return 0; } }
        public static uint Credits { get { return 0; } }
        public static bool IsTrial { get { return false; } }
        public static bool IsTrialExpired { get { return true; } }
        public static DateTime TrialExpirationDate { get { return DateTime.MinValue; } }
    }

    public static class Configuration
    {
        /// <summary>Accepts the product's configuration; it unlocks nothing.</summary>
        public static void Set(string key, string data, string fileName, bool machineWide, bool readOnly)
        {
        }
    }

    public static class WebConfig
    {
        /// <summary>No licence server is contacted.</summary>
        public static void Set(string firstUrl, string subsequentUrl, Type connectionErrorControl, bool useProxy)
        {
        }
    }

    /// <summary>Shows the licence state: the host describes the (zero) credits through DescribeCredit.</summary>
    public class LicenseInfo : UserControl
    {
        public class DescribeCreditEventHandlerEventArgs : EventArgs
        {
            public bool Handled { get; set; }
            public uint Credits { get; set; }
            public string Description { get; set; }
        }

        public event EventHandler<DescribeCreditEventHandlerEventArgs> DescribeCredit;

        public LicenseInfo()
        {
            Loaded += delegate
            {
                var args = new DescribeCreditEventHandlerEventArgs { Credits = License.Credits, Description = "No license" };
                if (DescribeCredit != null)
                    DescribeCredit(this, args);
                Content = new TextBlock { Text = args.Description, TextWrapping = TextWrapping.Wrap };
            };
        }
    }
}
