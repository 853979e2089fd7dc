/*
 * Loads help text pairs from helpLinks.lst in the working directory when the single, lazily
 * created instance is first requested. It then shows the text for a given key in a modal help
 * window owned by the caller's window. Load errors are only logged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NLog;
using System.Windows;

namespace DLPConsoleWPF
{
    class HelpLinksManager
    {
        private static HelpLinksManager _instance = null;
        private static Logger logger = LogManager.GetCurrentClassLogger();

        private Dictionary<string, string> helpLinks = new Dictionary<string, string>();

        private HelpLinksManager()
        {
            InitLinksDictionary();
        }

        public static HelpLinksManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new HelpLinksManager();
                }
                return _instance;
            }
        }

        private void InitLinksDictionary()
        {
            try
            {
                String[] lines = File.ReadAllLines("helpLinks.lst");
                foreach (String line in lines)
                {
                    // Splits only at the first "; ", so the text may contain more; "Users; See A;
                    // B" gives key "Users" and text "See A; B".
                    String[] par = line.Split(new String[] { "; " }, 2, StringSplitOptions.RemoveEmptyEntries);
                    if (par.Length == 2 && String.Empty != par[0] && String.Empty != par[1])
                    {
                        // A repeated key makes Add throw, which stops loading there but keeps
                        // earlier entries.
                        helpLinks.Add(par[0].Trim(), par[1].Trim());
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error("Error in InitLinksDictionary(): ", ex);
            }
        }

        public void InvokeLink(String key, DependencyObject sender)
        {
            // Unknown keys do nothing.
            if (helpLinks.ContainsKey(key))
            {
                Controls.HelpWindow hw = new Controls.HelpWindow();
                hw.Header = key;
                hw.SetContent(helpLinks[key]);
                hw.Owner = Window.GetWindow(sender);
                hw.ShowDialog();
            }
        }
    }
}
